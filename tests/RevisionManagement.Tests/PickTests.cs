/*
 * Drives the series picker and the series numbers dialog against seeded rows. Each test opens a
 * form through an API call or a constructor and acts on its xtlRevSeries or xtlExtRev tree and its
 * buttons while the form is open. It then checks the DataSet the form gave back or what the tree
 * showed.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

namespace RevisionManagement.Tests
{
    // Pick revision series; show a series' numbers.
    public class PickTests
    {
        Shared.Tools tools = Db.Tools();

        [Fact]
        public void PicksDocumentSeries()
        {
            Db.Fresh(Db.Series);
            DataSet ds = null;
            string err = "";
            int rc = 0;
            // rc and ds are written by the API call inside the first lambda, so they are read only
            // after the form has closed.
            Ui.Drive<frmSelectRevSeries>(() => rc = Db.Api(tools).Get_RevisionSeries(ref ds, ref err), form =>
            {
                Ui.Pick(Ui.Get<TreeList>(form, "xtlRevSeries"), "DESCR", "Numeric");
                Ui.Click(form, "btnSelect");
            });
            Assert.Equal(1, rc);
            // Single fails unless exactly one row comes back, so ds holds only the picked series,
            // not the whole list.
            Assert.Equal("Numeric", ds.Tables[0].Rows.Cast<DataRow>().Single()["DESCR"]);
        }

        [Fact]
        public void EachKindListsOnlyItsOwnSeriesThatHaveNumbers()
        {
            // Each series has one kind flag. Series 4 is a document series with no numbers, so it
            // must not appear in the document list.
            Db.Fresh("INSERT INTO REV_SERIES_HDR_MST (REV_SERIES_ID, DESCR, IS_DOC_SERIES, IS_BOM_SERIES, IS_PROJECT_SERIES) VALUES"
                + " (1, 'Doc', 1, 0, 0), (2, 'Bom', 0, 1, 0), (3, 'Project', 0, 0, 1), (4, 'Empty doc', 1, 0, 0);"
                + " INSERT INTO REV_SERIES_DTL_MSTR VALUES (1, 0, 'A', '0'), (2, 0, 'A', '0'), (3, 0, 'A', '0');");
            DataSet ds = null;
            string err = "";
            // Runs the given call and returns the DESCR values the open picker's tree listed,
            // comma-joined, so "Doc" means exactly that one series was shown.
            System.Func<System.Action, string> listed = show =>
            {
                string names = null;
                Ui.Drive<frmSelectRevSeries>(show, form => names = string.Join(",", Ui.Values(Ui.Get<TreeList>(form, "xtlRevSeries"), "DESCR")));
                return names;
            };
            // The overload without a kind lists document series.
            Assert.Equal("Doc", listed(() => Db.Api(tools).Get_RevisionSeries(ref ds, ref err)));
            Assert.Equal("Bom", listed(() => Db.Api(tools).Get_RevisionSeries(WBizLogics.CEnum.RevisionSeries.BOMSeries, ref ds, ref err)));
            Assert.Equal("Project", listed(() => Db.Api(tools).Get_RevisionSeries(WBizLogics.CEnum.RevisionSeries.ProjectSeries, ref ds, ref err)));
            // the kind the class was made with
            Assert.Equal("Bom", listed(() => new RevisionManagement(ref tools, WBizLogics.CEnum.RevisionSeries.BOMSeries).Get_RevisionSeries(ref ds, ref err)));
        }

        [Fact]
        public void LinkShowsTheChosenSeriesNumbers()
        {
            Db.Fresh(Db.Series);
            DataSet ds = null;
            string err = "";
            Ui.Drive<frmSelectRevSeries>(() => Db.Api(tools).Get_RevisionSeries(ref ds, ref err), form =>
            {
                Ui.Pick(Ui.Get<TreeList>(form, "xtlRevSeries"), "DESCR", "Alpha");
                LinkLabel link = Ui.Get<LinkLabel>(form, "llblSeriesDefinition");
                // Clicking the series-definition link opens frmShowRevisionSeries for the picked
                // Alpha. Its tree must list A.1 before B.2, since this assertion does not sort.
                Ui.Drive<frmShowRevisionSeries>(() => Ui.Raise(link, typeof(LinkLabel), "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0])), show =>
                {
                    TreeList tree = Ui.Get<TreeList>(show, "xtlExtRev");
                    Assert.Equal(new[] { "A.1", "B.2" }, tree.Nodes.Select(n => n["EXTERNAL_REV_NO"] + "." + n["EXTERNAL_REV_NO_MINOR"]));
                });
            });
        }

        [Fact]
        public void ReportModeTicksTheGivenNumbersAndReturnsTheTickedRows()
        {
            Db.Fresh(Db.Series + "INSERT INTO ORDER_MASTER (ORDER_ID, REV_SERIES_ID) VALUES (10, 1);");
            // In report mode the selected text is a list of quoted external numbers and the fourth
            // argument holds the project ids; here only A starts ticked.
            string selected = "'A'";
            frmShowRevisionSeries form = new frmShowRevisionSeries(ref tools, ref selected, true, "10", false);
            Ui.Drive<frmShowRevisionSeries>(() => form.ShowDialog(), f =>
            {
                TreeList tree = Ui.Get<TreeList>(f, "xtlExtRev");
                // ICHK is 1 for a ticked row; the values are sorted, so row order is not checked
                // here.
                Assert.Equal(new[] { "A:1", "B:0" }, tree.Nodes.Select(n => n["EXTERNAL_REV_NO"] + ":" + n["ICHK"]).OrderBy(s => s));
                TreeListNode a = tree.Nodes.First(n => n["EXTERNAL_REV_NO"].Equals("A"));
                TreeListNode b = tree.Nodes.First(n => n["EXTERNAL_REV_NO"].Equals("B"));
                // Clicking the first cell of each row flips the ticks, so A ends unticked and B
                // ticked, and only B comes back.
                Ui.ClickCell(tree, a.Id, 0);
                Ui.ClickCell(tree, b.Id, 0);
                Ui.Click(f, "btnSelect");
            });
            Assert.Equal("B", form.oDsRev.Tables[0].Rows.Cast<DataRow>().Single()["EXTERNAL_REV_NO"]);
        }

        [Fact]
        public void SingleModeReturnsThePickedRow()
        {
            Db.Fresh(Db.Series + "INSERT INTO ORDER_MASTER (ORDER_ID, REV_SERIES_ID) VALUES (10, 1);");
            string selected = "";
            // Single mode: the report flag is false and the single flag true, with no
            // preselection.
            frmShowRevisionSeries form = new frmShowRevisionSeries(ref tools, ref selected, false, "10", true);
            Ui.Drive<frmShowRevisionSeries>(() => form.ShowDialog(), f =>
            {
                Ui.Pick(Ui.Get<TreeList>(f, "xtlExtRev"), "EXTERNAL_REV_NO", "B");
                Ui.Click(f, "btnSelect");
            });
            DataRow row = form.oDsRev.Tables[0].Rows.Cast<DataRow>().Single();
            // B is Alpha's internal number 1.
            Assert.Equal(new object[] { 1, "B" }, new[] { row["INTERNAL_REV_NO"], row["EXTERNAL_REV_NO"] });
        }
    }
}
