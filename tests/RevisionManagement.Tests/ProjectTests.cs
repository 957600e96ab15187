/*
 * Tests the project settings dialog and the revision number chooser for order 10. Each test seeds
 * Db.Series plus an ORDER_MASTER row, opens the form, and reads or sets its controls while it is
 * open. It then checks the controls, the saved mapping, or the form's Selected properties after it
 * closes.
 */
using System.Data;
using System.Windows.Forms;
using Xunit;

namespace RevisionManagement.Tests
{
    // Project-wise customisation; the revision number for a document of a project.
    public class ProjectTests
    {
        Shared.Tools tools = Db.Tools();

        [Fact]
        public void ProjectSettingIsSavedForTheProjectsSeries()
        {
            Db.Fresh(Db.Series + "INSERT INTO ORDER_MASTER (ORDER_ID, REV_SERIES_ID) VALUES (10, 1);");
            string err = "";
            // Alpha is the default series and uses minor numbers, so both boxes load ticked.
            Ui.Drive<frmProjectSettings>(() => Assert.Equal(1, Db.Api(tools).Show_ProjectWiseCustomization(10, 1, ref err)), form =>
            {
                Assert.Equal("Alpha", Ui.Get<TextBox>(form, "txtRevisionSeries").Text);
                Assert.True(Ui.Get<CheckBox>(form, "chkDefaultSeries").Checked);
                Assert.True(Ui.Get<CheckBox>(form, "chkUseMinorSeries").Checked);
                Ui.Get<CheckBox>(form, "chkUseMinorForFirstRevOnly").Checked = true;
                // Ok saves the ticked first-approval setting on order 10, which the mapping call
                // then reads back as true.
                Ui.Click(form, "btnOk");
            });
            int id = 0;
            string name = "";
            bool useMinor = false, firstApproval = false;
            DataSet mapping = new DataSet();
            Assert.Equal(1, Db.Api(tools).Get_RevisionSeriesMapping(10, ref id, ref name, ref useMinor, ref firstApproval, ref mapping, ref err));
            Assert.True(firstApproval);
        }

        /// <summary>
        /// In (0,1) the system does not let an order change its revision, with Alpha; in (1,2) it
        /// does, but Numeric has no minor numbers. Ok is disabled in both.
        /// </summary>
        [Theory]
        [InlineData(0, 1)]
        [InlineData(1, 2)]
        public void OkIsDisabledWithoutProjectWiseMappingOrMinorNumbers(int canChange, int series)
        {
            Db.Fresh(Db.Series + "INSERT INTO ORDER_MASTER (ORDER_ID, REV_SERIES_ID) VALUES (10, " + series + ");"
                + "UPDATE SYS_CONFIG SET CAN_CHANGE_REV_IN_ORDER = " + canChange);
            string err = "";
            Ui.Drive<frmProjectSettings>(() => Db.Api(tools).Show_ProjectWiseCustomization(10, series, ref err),
                form => Assert.False(Ui.Get<Button>(form, "btnOk").Enabled));
        }

        /// <summary>
        /// Opens the chooser for order 10, numbered P-10, and returns the form so its results can
        /// be read after it closes.
        /// </summary>
        frmGetRevisionNo Choose(bool wip, System.Action<frmGetRevisionNo> act)
        {
            frmGetRevisionNo form = new frmGetRevisionNo(ref tools, 10, "P-10", wip);
            Ui.Drive<frmGetRevisionNo>(() => form.ShowDialog(), act);
            return form;
        }

        [Fact]
        public void ChoosesMajorAndMinorForAWorkInProgressDocument()
        {
            Db.Fresh(Db.Series + "INSERT INTO ORDER_MASTER (ORDER_ID, REV_SERIES_ID) VALUES (10, 1);");
            frmGetRevisionNo form = Choose(true, f =>
            {
                // Major index 1 is Alpha's B and minor index 0 is its minor 1; the form reports
                // major 1, minor 0 and the text B.1.
                Ui.Get<ComboBox>(f, "cboMajor").SelectedIndex = 1;
                Ui.Get<ComboBox>(f, "cboMinor").SelectedIndex = 0;
                Ui.Click(f, "btnOk");
            });
            Assert.True(form.IsActionTaken);
            Assert.Equal(new object[] { 1, 0, "B.1" }, new object[] { form.SelectedMajorNumber, form.SelectedMinorNumber, form.SelectedUserRevNumber });
        }

        [Theory]
        [InlineData(true, 1, 1, "1")]     // work in progress, minor till first approval: minor alone
        [InlineData(false, 0, 1, "A")]    // approved: major alone
        [InlineData(false, 1, 1, "A")]    // approved, minor till first approval: major alone
        [InlineData(true, 0, 2, "10")]    // a series without minor numbers: major alone
        public void EachRuleGivesItsOwnNumber(bool wip, int firstApproval, int series, string expected)
        {
            Db.Fresh(Db.Series + "INSERT INTO ORDER_MASTER (ORDER_ID, REV_SERIES_ID, USE_MINOR_FIRST_APPROVAL_ONLY) VALUES (10, " + series + ", " + firstApproval + ");");
            // Cancelling leaves IsActionTaken false, yet SelectedUserRevNumber already holds the
            // number its rule gives, as the notes on the cases list.
            frmGetRevisionNo form = Choose(wip, f => Ui.Click(f, "btnCancel"));
            Assert.False(form.IsActionTaken);
            Assert.Equal(expected, form.SelectedUserRevNumber);
        }
    }
}
