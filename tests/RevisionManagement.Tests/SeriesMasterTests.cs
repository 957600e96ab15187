/*
 * Drives the revision series header dialog with the Ui helper and checks its message boxes and the
 * REV_SERIES_HDR_MST rows it leaves behind. Each test first resets the database with Db.Fresh,
 * then uses Run to open the dialog modally and act on its controls, and then checks the rows with
 * direct queries. Run returns the texts of the message boxes shown while the act runs, in order.
 * The tools field is the login state the form is built from, so a test must change it before
 * calling Run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using WMsg;
using Xunit;

namespace RevisionManagement.Tests
{
    // The revision series master.
    public class SeriesMasterTests
    {
        Shared.Tools tools = Db.Tools();

        /// <summary>
        /// Shows the header dialog modally, runs act once it is visible, closes the dialog if act
        /// left it open, and returns the texts of every message box, each answered OK.
        /// </summary>
        List<string> Run(System.Action<frmRevisionSeriesHeader> act)
        {
            return Ui.Drive(() => new frmRevisionSeriesHeader(ref tools).ShowDialog(), act);
        }

        static void Name(frmRevisionSeriesHeader form, string name)
        {
            Ui.Get<TextBox>(form, "txtCode").Text = name;
        }

        static DataTable Series()
        {
            // Rows come ordered by id, so a row index is stable: the seed's Alpha is id 1 and
            // Numeric is id 2.
            return Db.Rows("SELECT REV_SERIES_ID, DESCR, IS_DEFAULT, USE_MINOR FROM REV_SERIES_HDR_MST ORDER BY REV_SERIES_ID");
        }

        [Fact]
        public void ListsAddsUpdatesAndDeletesSeries()
        {
            Db.Fresh(Db.Series);
            List<string> texts = Run(form =>
            {
                TreeList tree = Ui.Get<TreeList>(form, "xtlRSM1");
                Assert.Equal(new[] { "Alpha", "Numeric" }, Ui.Values(tree, "DESCR"));
                // Clearing first makes Add create a new row rather than act on a selection.
                Ui.Click(form, "btnClear");
                Name(form, "Gamma");
                Ui.Get<CheckBox>(form, "chkUseMinorRevisionSeries").Checked = true;
                Ui.Click(form, "btnAdd");
                // The tree is reloaded after Add, so Gamma shows up third.
                Assert.Equal("Gamma", Ui.Values(tree, "DESCR")[2]);
                Ui.Pick(tree, "DESCR", "Numeric");
                Name(form, "Numbers");
                Ui.Click(form, "btnUpdate");
                Ui.Pick(tree, "DESCR", "Alpha");
                Ui.Click(form, "btnDelete");
            });
            // The three actions raise only two boxes, in this order.
            Assert.Equal(new[] { MsgManager.GetMessage("M_309"), MsgManager.GetMessage("M_271") }, texts);
            DataTable rows = Series();
            Assert.Equal(2, rows.Rows.Count);
            // Alpha (id 1) was deleted and Numeric (id 2) was renamed; Gamma got the next id, 3,
            // and kept its use-minor tick as 1 while its default flag stayed 0.
            Assert.Equal(new object[] { 2, "Numbers", 0, 0 }, rows.Rows[0].ItemArray);
            Assert.Equal(new object[] { 3, "Gamma", 0, 1 }, rows.Rows[1].ItemArray);
        }

        [Fact]
        public void DefaultSeriesTakesTheFlagFromTheOthers()
        {
            Db.Fresh(Db.Series);
            Run(form =>
            {
                Ui.Click(form, "btnClear");
                Name(form, "Gamma");
                Ui.Get<CheckBox>(form, "chkDefaultRevisionSeries").Checked = true;
                Ui.Click(form, "btnAdd");
            });
            // Adding Gamma as the default clears the seeded flag on Alpha, so only one row holds
            // 1.
            Assert.Equal(new object[] { 0, 0, 1 }, Db.Column("SELECT IS_DEFAULT FROM REV_SERIES_HDR_MST ORDER BY REV_SERIES_ID"));
            // A second Run builds a fresh dialog, which loads the rows just written.
            List<string> texts = Run(form =>
            {
                Ui.Pick(Ui.Get<TreeList>(form, "xtlRSM1"), "DESCR", "Numeric");
                Ui.Get<CheckBox>(form, "chkDefaultRevisionSeries").Checked = true;
                Ui.Click(form, "btnUpdate");
            });
            Assert.Equal(new[] { MsgManager.GetMessage("M_309") }, texts);
            // Moving the flag to Numeric clears it on Gamma, which leaves 0, 1, 0.
            Assert.Equal(new object[] { 0, 1, 0 }, Db.Column("SELECT IS_DEFAULT FROM REV_SERIES_HDR_MST ORDER BY REV_SERIES_ID"));
        }

        [Fact]
        public void EmptyNameIsRefused()
        {
            Db.Fresh(Db.Series);
            List<string> texts = Run(form =>
            {
                Ui.Click(form, "btnClear");
                // A name of only spaces is refused in the same way as an empty one, and both give
                // M_2989.
                Name(form, "  ");
                Ui.Click(form, "btnAdd");
                Ui.Pick(Ui.Get<TreeList>(form, "xtlRSM1"), "DESCR", "Numeric");
                Name(form, "");
                Ui.Click(form, "btnUpdate");
            });
            Assert.Equal(new[] { MsgManager.GetMessage("M_2989"), MsgManager.GetMessage("M_2989") }, texts);
            Assert.Equal(new object[] { "Alpha", "Numeric" }, Db.Column("SELECT DESCR FROM REV_SERIES_HDR_MST ORDER BY REV_SERIES_ID"));
        }

        [Fact]
        public void DefaultFlagStaysWhenProjectWiseMappingIsOff()
        {
            // With CAN_CHANGE_REV_IN_ORDER set to 0, unticking the default on Alpha and deleting
            // Alpha each raise the same refusal, and Alpha's row stays as seeded.
            Db.Fresh(Db.Series + "UPDATE SYS_CONFIG SET CAN_CHANGE_REV_IN_ORDER = 0;");
            List<string> texts = Run(form =>
            {
                Ui.Pick(Ui.Get<TreeList>(form, "xtlRSM1"), "DESCR", "Alpha");
                Ui.Get<CheckBox>(form, "chkDefaultRevisionSeries").Checked = false;
                Ui.Click(form, "btnUpdate");
                Ui.Click(form, "btnDelete");
            });
            Assert.Equal(2, texts.Count);
            Assert.All(texts, t => Assert.Contains("default settings on the selected revision series cannot be removed", t));
            Assert.Equal(new object[] { 1, "Alpha", 1, 1 }, Series().Rows[0].ItemArray);
        }

        [Fact]
        public void SeriesUsedByAProjectIsNotDeleted()
        {
            // Order 10 refers to series 2 (Numeric), so the usage check finds it.
            Db.Fresh(Db.Series + "INSERT INTO ORDER_MASTER (ORDER_ID, REV_SERIES_ID) VALUES (10, 2);");
            List<string> texts = Run(form =>
            {
                Ui.Pick(Ui.Get<TreeList>(form, "xtlRSM1"), "DESCR", "Numeric");
                Ui.Click(form, "btnDelete");
            });
            // The M_271 box comes first and is answered OK, and then M_7902 blocks the delete.
            Assert.Equal(new[] { MsgManager.GetMessage("M_271"), MsgManager.GetMessage("M_7902") }, texts);
            Assert.Equal(2, Series().Rows.Count);

            // a usage check that fails keeps the series as well
            Db.Exec(Db.ConnectionString, "REVOKE SELECT ON ORDER_MASTER FROM CURRENT_USER");
            // The revoke makes the usage query fail, and the finally restores the grant even if
            // Run throws, so that later tests still read ORDER_MASTER.
            try
            {
                texts = Run(form =>
                {
                    Ui.Pick(Ui.Get<TreeList>(form, "xtlRSM1"), "DESCR", "Numeric");
                    Ui.Click(form, "btnDelete");
                });
            }
            finally { Db.Exec(Db.ConnectionString, "GRANT SELECT ON ORDER_MASTER TO CURRENT_USER"); }
            Assert.Equal(2, texts.Count);
            // The second box carries the database error text, and the series count stays at 2.
            Assert.Contains("permission denied", texts[1]);
            Assert.Equal(2, Series().Rows.Count);
        }

        [Fact]
        public void LoginThatIsNotAnAdminCannotEdit()
        {
            Db.Fresh(Db.Series);
            // This is set before Run builds the form from tools; with a row picked, all four
            // editing buttons are still disabled.
            tools.LoginName = "guest";
            Run(form =>
            {
                Ui.Pick(Ui.Get<TreeList>(form, "xtlRSM1"), "DESCR", "Numeric");
                foreach (string button in new[] { "btnAdd", "btnUpdate", "btnDelete", "btnSeries" })
                    Assert.False(Ui.Get<Button>(form, button).Enabled, button);
            });
        }
    }
}
