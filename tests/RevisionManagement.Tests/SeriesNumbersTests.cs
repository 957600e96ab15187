/*
 * Opens the revision numbers dialog the way a user does, by picking a series in the header dialog
 * and clicking its Series button, and then acts on that nested dialog. Run drives the two dialogs
 * one inside the other and keeps only the message box texts of the inner one, because Ui files
 * each box under the innermost dialog being driven. Numbers reads a series' REV_SERIES_DTL_MSTR
 * rows back as strings such as "0:A.1", which the tests compare after each action.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using WMsg;
using Xunit;

namespace RevisionManagement.Tests
{
    // The revision numbers of one series, as the series master's Series button opens them.
    public class SeriesNumbersTests
    {
        Shared.Tools tools = Db.Tools();

        /// <summary>
        /// The outer Drive's own texts are dropped; texts gets the inner dialog's boxes, and the
        /// header is closed after the inner dialog returns.
        /// </summary>
        List<string> Run(string series, System.Action<frmRevisionSeriesMaster> act)
        {
            List<string> texts = null;
            Ui.Drive<frmRevisionSeriesHeader>(() => new frmRevisionSeriesHeader(ref tools).ShowDialog(), header =>
            {
                Ui.Pick(Ui.Get<TreeList>(header, "xtlRSM1"), "DESCR", series);
                // T is inferred from act as frmRevisionSeriesMaster, so act runs only on the
                // numbers dialog that btnSeries opens.
                texts = Ui.Drive(() => Ui.Click(header, "btnSeries"), act);
            });
            return texts;
        }

        static void Add(frmRevisionSeriesMaster form, string major, string minor = "")
        {
            Ui.Get<TextBox>(form, "txtMajor").Text = major;
            Ui.Get<TextBox>(form, "txtMinor").Text = minor;
            Ui.Click(form, "btnAdd");
        }

        static object[] Numbers(int series)
        {
            // Each row is joined in SQL as internal:major.minor, so "1:B.2" is internal number 1,
            // major B and minor 2, ordered by internal number.
            return Db.Column("SELECT INTERNAL_REV_NO || ':' || EXTERNAL_REV_NO || '.' || EXTERNAL_REV_NO_MINOR FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID = "
                + series + " ORDER BY INTERNAL_REV_NO");
        }

        [Fact]
        public void ListsAddsAndDeletesNumbers()
        {
            Db.Fresh(Db.Series);
            List<string> texts = Run("Alpha", form =>
            {
                TreeList tree = Ui.Get<TreeList>(form, "xtlRSM2");
                Assert.Equal(new[] { "A", "B" }, Ui.Values(tree, "EXTERNAL_REV_NO"));
                Add(form, "C", "3");
                Add(form, "D", "4");
                Ui.Pick(tree, "EXTERNAL_REV_NO", "D");
                Ui.Click(form, "btnDelete");
                Assert.Equal(new[] { "A", "B", "C" }, Ui.Values(tree, "EXTERNAL_REV_NO"));
            });
            // The two adds raise no box; the single M_273 comes from deleting D.
            Assert.Equal(new[] { MsgManager.GetMessage("M_273") }, texts);
            // C took internal number 2 after 0 and 1, and D, with 3, was deleted as the highest.
            Assert.Equal(new object[] { "0:A.1", "1:B.2", "2:C.3" }, Numbers(1));
        }

        [Fact]
        public void EmptyMajorIsRefused()
        {
            Db.Fresh(Db.Series);
            List<string> texts = Run("Alpha", form => Add(form, "", "3"));
            Assert.Equal(new[] { MsgManager.GetMessage("M_2974") }, texts);
            Assert.Equal(2, Numbers(1).Length);
        }

        [Fact]
        public void DuplicateMajorAndMinorAreRefused()
        {
            Db.Fresh(Db.Series);
            List<string> texts = Run("Alpha", form =>
            {
                // Major B already exists, which gives M_1107; minor 2 is already used by B, which
                // gives M_1106. Neither row is added.
                Add(form, "B", "3");
                Add(form, "C", "2");
            });
            Assert.Equal(new[] { MsgManager.GetMessage("M_1107"), MsgManager.GetMessage("M_1106") }, texts);
            Assert.Equal(2, Numbers(1).Length);
        }

        [Fact]
        public void OnlyTheHighestInternalNumberIsDeleted()
        {
            Db.Fresh(Db.Series);
            List<string> texts = Run("Alpha", form =>
            {
                Ui.Pick(Ui.Get<TreeList>(form, "xtlRSM2"), "EXTERNAL_REV_NO", "A");
                Ui.Click(form, "btnDelete");
            });
            // A has internal number 0 while 1 exists, so after the M_273 box the delete is refused
            // with M_4636 followed by "0 is not the maximum".
            Assert.Equal(new[] { MsgManager.GetMessage("M_273"), MsgManager.GetMessage("M_4636") + "0 is not the maximum" }, texts);
            Assert.Equal(2, Numbers(1).Length);
        }

        [Fact]
        public void NothingIsDeletedFromASeriesUsedByAProject()
        {
            // Order 10 uses series 1, so even B, the highest number, cannot be deleted.
            Db.Fresh(Db.Series + "INSERT INTO ORDER_MASTER (ORDER_ID, REV_SERIES_ID) VALUES (10, 1);");
            List<string> texts = Run("Alpha", form =>
            {
                Ui.Pick(Ui.Get<TreeList>(form, "xtlRSM2"), "EXTERNAL_REV_NO", "B");
                Ui.Click(form, "btnDelete");
            });
            Assert.Equal(new[] { MsgManager.GetMessage("M_273"), MsgManager.GetMessage("M_7902") }, texts);
            Assert.Equal(2, Numbers(1).Length);
        }

        [Fact]
        public void FirstNumberOfANewSeriesHasInternalNumberZero()
        {
            // Gamma starts with no numbers; with the minor left empty, X gets internal number 0
            // and minor 0, and Y gets 1 and 1.
            Db.Fresh("INSERT INTO REV_SERIES_HDR_MST (REV_SERIES_ID, DESCR) VALUES (3, 'Gamma');");
            Run("Gamma", form =>
            {
                Add(form, "X");
                Add(form, "Y");
            });
            Assert.Equal(new object[] { "0:X.0", "1:Y.1" }, Numbers(3));
        }
    }
}
