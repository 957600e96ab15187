using System.Data;
using Xunit;

namespace RevisionManagement.Tests
{
    public class ApiTests
    {
        const string Series = "INSERT INTO REV_SERIES_HDR_MST (REV_SERIES_ID, DESCR, IS_DEFAULT, USE_MINOR) VALUES (1, 'Alpha', 1, 1), (2, 'Numeric', 0, 0);"
            + " INSERT INTO REV_SERIES_DTL_MSTR VALUES (1, 0, 'A', '1'), (1, 1, 'B', '2'), (2, 0, '1', '0');";

        Shared.Tools tools = Db.Tools();

        RevisionManagement Api()
        {
            return new RevisionManagement(ref tools);
        }

        [Fact]
        public void DefaultSeriesComesWithItsNumbers()
        {
            Db.Fresh(Series);
            DataSet ds = null;
            string err = "";
            Assert.Equal(1, Api().Get_DefaultRevisionSeries(ref ds, ref err));
            Assert.Equal("Alpha", ds.Tables[0].Rows[0]["DESCR"]);
            Assert.Equal(new[] { "A", "B" }, new[] { ds.Tables[1].Rows[0]["EXTERNAL_REV_NO"], ds.Tables[1].Rows[1]["EXTERNAL_REV_NO"] });
        }
    }
}
