/*
 * Checks the RevisionManagement API against the seeded test database. Each test resets the tables
 * with Db.Fresh, adds rows that refer to Db.Series's two series (Alpha with minor numbers, Numeric
 * without), calls API methods through a new object from Db.Api, and asserts both the return code
 * and the ref values. The helpers Mapping, Next and First wrap calls that several tests repeat and
 * assert what every use of them expects. Ref arguments are often reused across calls, so a stale
 * value left by the first call would fail the second assertion.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace RevisionManagement.Tests
{
    // The RevisionManagement class's answers.
    public class ApiTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so these fields start fresh in every test;
        /// err keeps the last error across the calls within one test.
        /// </summary>
        Shared.Tools tools = Db.Tools();
        string err = "";

        [Fact]
        public void DefaultSeriesComesWithItsNumbers()
        {
            Db.Fresh(Db.Series);
            DataSet ds = null;
            Assert.Equal(1, Db.Api(tools).Get_DefaultRevisionSeries(ref ds, ref err));
            Assert.Equal("Alpha", ds.Tables[0].Rows[0]["DESCR"]);
            // Table 0 holds the default series' header and table 1 its numbers. The numbers are
            // sorted before comparing, so the row order from the database does not matter.
            Assert.Equal(new object[] { "A", "B" }, ds.Tables[1].Rows.Cast<DataRow>().Select(r => r["EXTERNAL_REV_NO"]).OrderBy(v => v));
        }

        [Fact]
        public void NoDefaultSeriesIsAnError()
        {
            // With no series marked default, the call returns -1 and puts this exact text in err.
            Db.Fresh(Db.Series + "UPDATE REV_SERIES_HDR_MST SET IS_DEFAULT = 0;");
            DataSet ds = null;
            Assert.Equal(-1, Db.Api(tools).Get_DefaultRevisionSeries(ref ds, ref err));
            Assert.Equal("Default revision series is not yet defined", err);
        }

        /// <summary>
        /// Asserts that the call succeeds, that order 10 maps to Alpha with minor numbers, and that
        /// any other order maps to Numeric without them, so callers must seed orders that way.
        /// Returns the series id.
        /// </summary>
        int Mapping(int order, ref bool firstApproval, DataSet mapping)
        {
            int id = 0;
            string name = "";
            bool useMinor = false;
            Assert.Equal(1, Db.Api(tools).Get_RevisionSeriesMapping(order, ref id, ref name, ref useMinor, ref firstApproval, ref mapping, ref err));
            Assert.Equal(order == 10 ? "Alpha" : "Numeric", name);
            Assert.Equal(order == 10, useMinor);
            return id;
        }

        [Fact]
        public void ProjectSeriesComesWithItsMapping()
        {
            Db.Fresh(Db.Series + "INSERT INTO ORDER_MASTER (ORDER_ID, REV_SERIES_ID) VALUES (10, 1);");
            // Starting at true shows that the call writes false rather than leaving the value as
            // it was.
            bool firstApproval = true;
            DataSet mapping = new DataSet();
            Assert.Equal(1, Mapping(10, ref firstApproval, mapping));
            Assert.False(firstApproval);
            // Each row pairs the internal index with the external major and minor: index 0 with A
            // and 1 gives "0:A.1".
            Assert.Equal(new object[] { "0:A.1", "1:B.2" }, mapping.Tables[0].Rows.Cast<DataRow>()
                .Select(r => r["INTERNAL_REV_NO"] + ":" + r["EXTERNAL_MAJOR_MINOR"]).OrderBy(v => v));
        }

        [Fact]
        public void ProjectsOwnMinorSettingOverridesTheSystemOne()
        {
            // Order 10's NULL takes the system setting 1, while order 20's own 0 wins over it.
            Db.Fresh(Db.Series + "UPDATE SYS_CONFIG SET USE_MINOR_FIRST_APPROVAL_ONLY = 1;"
                + " INSERT INTO ORDER_MASTER (ORDER_ID, REV_SERIES_ID, USE_MINOR_FIRST_APPROVAL_ONLY) VALUES (10, 1, NULL), (20, 2, 0);");
            bool firstApproval = false;
            Mapping(10, ref firstApproval, new DataSet());
            Assert.True(firstApproval);
            // The variable comes in true from the first call, so a call that did not write it
            // would fail here.
            Mapping(20, ref firstApproval, new DataSet());
            Assert.False(firstApproval);
        }

        [Fact]
        public void TellsWhetherASeriesIsAttached()
        {
            // An order or a genealogy row counts as attached when its series column is set; the
            // NULL rows give false.
            Db.Fresh(Db.Series + "INSERT INTO ORDER_MASTER (ORDER_ID, DOC_REV_SERIES_ID) VALUES (10, 1), (20, NULL);"
                + " INSERT INTO DP_LEVEL_DOC VALUES (100, 1), (200, NULL);");
            bool attached = false;
            Assert.Equal(1, Db.Api(tools).IsRevisionSeriesAttachedWithOrder(10, ref attached, ref err));
            Assert.True(attached);
            // attached is still true from the call before, so this checks that the call resets it.
            Db.Api(tools).IsRevisionSeriesAttachedWithOrder(20, ref attached, ref err);
            Assert.False(attached);
            Assert.Equal(1, Db.Api(tools).IsRevisionSeriesAttachedWithGenealogy(100, ref attached, ref err));
            Assert.True(attached);
            Db.Api(tools).IsRevisionSeriesAttachedWithGenealogy(200, ref attached, ref err);
            Assert.False(attached);
        }

        // Document 1000 stands at Alpha's first number, 2000 at its last.
        const string Documents = "INSERT INTO DOC_INFO (IDOC_ID, REV_SERIES_ID, REV_NO_INDEX) VALUES (1000, 1, 0), (2000, 1, 1);";

        /// <summary>
        /// Expects 1 for document 1000 and -1 for any other, which here is 2000 at the series' end.
        /// Returns the new internal number.
        /// </summary>
        int Next(int doc, Shared.Enumerators.Document.ReviseSource source, ref string userRevNo)
        {
            int major = 0, minor = 0, newRevNo = 0;
            Assert.Equal(doc == 1000 ? 1 : -1, Db.Api(tools).Get_NextRevisionDetails(doc, source, ref major, ref minor, ref userRevNo, ref newRevNo, ref err));
            return newRevNo;
        }

        [Fact]
        public void SaveAsNewVersionGivesTheNextNumber()
        {
            Db.Fresh(Db.Series + Documents);
            string userRevNo = "";
            // Document 1000 is at index 0, so the next number is index 1, whose external number is
            // B.
            Assert.Equal(1, Next(1000, Shared.Enumerators.Document.ReviseSource.SaveAsNewVersion, ref userRevNo));
            Assert.Equal("B", userRevNo);
        }

        [Fact]
        public void ReviseGivesTheNextNumberAndEachSourceHasItsErrorWithoutOne()
        {
            Db.Fresh(Db.Series + Documents);
            string userRevNo = "";
            Assert.Equal(1, Next(1000, 0, ref userRevNo));
            Assert.Equal("B", userRevNo);
            // Document 2000 already has the last index, so each source fails with its own message;
            // the revise one begins with a no-break space.
            Next(2000, Shared.Enumerators.Document.ReviseSource.SaveAsNewVersion, ref userRevNo);
            Assert.Equal("Next internal revision number in the series 'Alpha' is not defined in the masters. Please contact Administrator", err);
            Next(2000, 0, ref userRevNo);
            Assert.Equal("\u00A0Revision series is empty.", err);
        }

        [Fact]
        public void ApprovalCodeIsTheDocumentsExternalMajor()
        {
            Db.Fresh(Db.Series + Documents);
            string code = "";
            // Document 2000's index 1 maps to external major B.
            Assert.Equal(1, Db.Api(tools).Get_MajorRevisionNumberMappForApproval(2000, ref code, ref err));
            Assert.Equal("B", code);
        }

        /// <summary>
        /// Asserts success and the series id the order resolves to, and returns the user revision
        /// number.
        /// </summary>
        string First(int order, int expectedSeries)
        {
            string userRevNo = "";
            int series = 0;
            Assert.Equal(1, Db.Api(tools).Get_FirstUserRevisionNumber(order, ref userRevNo, ref series, ref err));
            Assert.Equal(expectedSeries, series);
            return userRevNo;
        }

        [Fact]
        public void FirstNumberOfAProjectIsMajorDotMinor()
        {
            Db.Fresh(Db.Series + "INSERT INTO ORDER_MASTER (ORDER_ID, REV_SERIES_ID) VALUES (10, 1);");
            // Alpha's first number is major A with minor 1, joined with a dot.
            Assert.Equal("A.1", First(10, 1));
        }

        [Fact]
        public void FirstNumberIsMinorAloneTillFirstApprovalAndMajorAloneWithoutMinor()
        {
            Db.Fresh(Db.Series + "UPDATE SYS_CONFIG SET USE_MINOR_FIRST_APPROVAL_ONLY = 1;"
                + " INSERT INTO ORDER_MASTER (ORDER_ID, REV_SERIES_ID) VALUES (10, 1), (20, 2);");
            // With the system setting on, Alpha's first number is its minor 1 alone. Numeric,
            // which has no minor numbers, gives its major 10.
            Assert.Equal("1", First(10, 1));
            Assert.Equal("10", First(20, 2));
        }

        [Fact]
        public void FirstNumberOfAGenealogyFallsBackToTheDefaultSeries()
        {
            Db.Fresh(Db.Series + "INSERT INTO DP_LEVEL_DOC VALUES (100, 2), (200, NULL);");
            string userRevNo = "";
            int series = 0;
            Assert.Equal(1, Db.Api(tools).Get_FirstUserRevisionNumber_Genealogy(100, ref userRevNo, ref series, ref err));
            Assert.Equal(new object[] { "10", 2 }, new object[] { userRevNo, series });
            Assert.Equal(1, Db.Api(tools).Get_FirstUserRevisionNumber_Genealogy(200, ref userRevNo, ref series, ref err));
            // Genealogy 200 has no series, so the default series Alpha (id 1) is used. Its first
            // number comes back as the major alone.
            Assert.Equal(new object[] { "A", 1 }, new object[] { userRevNo, series });
        }
    }
}
