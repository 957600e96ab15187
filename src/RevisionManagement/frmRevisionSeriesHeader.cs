/*
 * Maintains the revision series header table REV_SERIES_HDR_MST through a form with a DevExpress
 * tree list, a description box and two flags (default series, use minor). On load the form checks
 * admin access, reads every header row into the shared DataSet oDs and binds the tree to that
 * table's DefaultView. Add, update and delete each run SQL through oTools and then make the same
 * change to the rows in oDs, so the tree shows the result without reading the table again. When
 * the default flag is saved as checked, a second statement clears IS_DEFAULT on every other row,
 * and the cached rows are cleared to match. Selecting a node copies its values into the edit
 * controls and turns on the row-specific buttons; delete is refused while orders still use the
 * series.
 */
#region NameSpaces
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

using Shared;
using WMsg;
using WSecurity;
using System.Collections.Generic;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
#endregion

namespace RevisionManagement
{
    /// <summary>
    /// The form holds no business state apart from oDs and iEditable; the rest is read from the
    /// tree selection and the edit controls when a button is clicked.
    /// </summary>
    public class frmRevisionSeriesHeader : System.Windows.Forms.Form
    {
        #region PrivateVariables
        // for common use
        Shared.Tools oTools;
        /// <summary>
        /// Filled by FillTreelist and bound to the tree, then changed in place by the insert,
        /// update and delete methods. GetMaxValue and CanDelete declare local DataSets with the
        /// same name, which hide this field inside those methods.
        /// </summary>
        private System.Data.DataSet oDs = new System.Data.DataSet();
        private DevExpress.XtraTreeList.TreeList xtlRSM1;
        private DevExpress.XtraTreeList.Columns.TreeListColumn xclRevId;
        private DevExpress.XtraTreeList.Columns.TreeListColumn xclRevDesc;
        private GroupBox gboRev;
        private Label lblrevision;
        private TextBox txtCode;
        private Button btnExit;
        private Button btnAdd;
        private Button btnUpdate;
        private Button btnDelete;
        private Button btnSeries;
        /// <summary>
        /// Starts at 1. Load sets it to 0 when the admin access check fails, and
        /// xtlRSM1_SelectionChanged reads it before it turns Update, Delete and Series back on.
        /// </summary>
        private int iEditable = 1;
        private Button btnClear;
        private CheckBox chkDefaultRevisionSeries;
        private DevExpress.XtraTreeList.Columns.TreeListColumn xclIsDefault;
        private CheckBox chkUseMinorRevisionSeries;
        private DevExpress.XtraTreeList.Columns.TreeListColumn xclUserMinor;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit richkIsDefault;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit richkUseMinor;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Constructors
        /// <summary>
        /// The ref parameter is only read: its current reference is copied into oTools, so
        /// reassigning the caller's variable later does not reach this form.
        /// </summary>
        public frmRevisionSeriesHeader(ref Shared.Tools roTools)
        {
            InitializeComponent();


            oTools = roTools;
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Returns the server date as text from oTools.GetDate. If GetDate returns anything but 1,
        /// or throws, a warning is shown and the literal "Error" is returned in place of a date.
        /// </summary>
        public string fGetDate()
        {
            int iRetVal = -1;
            string sSrvDat = "";
            string sMsg = "";
            string sError = "Error";

            try
            {
                // to get server date
                iRetVal = oTools.GetDate(ref sSrvDat, ref sMsg);
                if (!(iRetVal == 1))
                {
                    MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return sError;
                }
            }
            catch (Exception ex)
            {
                // The logging call has its own empty catch so that a failure while logging does
                // not stop the warning below from being shown.
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement"); }
                catch { }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return sError;
            }
            return sSrvDat;
        }

        #region FillTreeList
        /// <summary>
        /// The parameter hides the field of the same name, so the form's own tree is only affected
        /// when the caller passes it in, as Load does. Returns the GetData code, or -1 after an
        /// exception.
        /// </summary>
        public int FillTreelist(DevExpress.XtraTreeList.TreeList xtlRSM1)
        {
            int iRetVal = -1;
            string sMsg = "";
            string[] sQry = new string[1];

            // Clears the existing nodes before the query runs, so a failed read leaves the tree
            // empty rather than stale.
            xtlRSM1.ClearNodes();
            try
            {
                // Every query passed to GetData in this form starts with "*,"; the text after it
                // is the SQL.
                sQry[0] = "*,Select * from REV_SERIES_HDR_MST ORDER BY DESCR";
                iRetVal = oTools.GetData(oTools.Native, sQry, ref oDs, ref sMsg);

                if (iRetVal != 1)
                {
                    MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return iRetVal;
                }
                // If the read succeeds but returns no table, message M_4083 is shown and the
                // method still returns 1, because iRetVal holds the GetData result at this point.
                if ((oDs == null) || (oDs.Tables.Count.Equals(0)))
                {
                    MessageBox.Show(MsgManager.GetMessage("M_4083"), oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return iRetVal;
                }
                else
                {
                    // The key field is set before the DataSource so that the nodes are keyed by
                    // REV_SERIES_ID when they are built.
                    xtlRSM1.KeyFieldName = "REV_SERIES_ID";
                    xtlRSM1.DataSource = oDs.Tables[0].DefaultView;
                    // The primary key lets Rows.Find locate a row by id. fRevisionUpdation and
                    // fRevisionDeletion depend on it, so it must be set before either of them
                    // runs.
                    oDs.Tables[0].PrimaryKey = new DataColumn[] { oDs.Tables[0].Columns["REV_SERIES_ID"] };

                    if (xtlRSM1.Nodes.Count > 0)
                    {
                        // Clears any selection made while the data was bound. Load then selects
                        // the first node itself.
                        xtlRSM1.Selection.Clear();
                    }

                }

            }
            catch (Exception ex)
            {
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement"); }
                catch { }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                iRetVal = -1;
            }
            return iRetVal;
        }
        #endregion

        #region Revision Number

        /// <summary>
        /// Computes the next series id as the current maximum plus one. For ids 3 and 7 the query
        /// returns 7 and the method returns 8; ISNULL turns an empty table into 0, so the first id
        /// is 1.
        /// </summary>
        public int GetMaxValue()
        {

            int iRetVal = -1;
            string sMsg = "";
            string[] sQry = new string[1];
            DataSet oDs = new DataSet();
            try
            {
                sQry[0] = "*, Select ISNULL(max(REV_SERIES_ID),0) from REV_SERIES_HDR_MST";
                iRetVal = oTools.GetData(oTools.Native, sQry, ref oDs, ref sMsg);

                // A failed read returns the GetData code, which insertion then tests with iMax >
                // 0.
                if (iRetVal != 1)
                {
                    MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return iRetVal;
                }

                // A DBNull result also gives 1, the same id as an empty table.
                if (oDs.Tables[0].Rows[0][0] == System.DBNull.Value)
                {
                    iRetVal = 1;
                }
                else
                {
                    iRetVal = int.Parse(oDs.Tables[0].Rows[0][0].ToString());
                    iRetVal++;
                }

            }
            catch (Exception ex)
            {
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement"); }
                catch { }
                // After an exception iRetVal keeps its last value: -1 if GetData had not yet
                // returned, or 1 if it had.
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return iRetVal;
        }


        #endregion

        #region RevisionSeriesInsertion
        /// <summary>
        /// Adds one header row and returns the ExecuteSQL code, or -1 when nothing was run. It
        /// needs oDs already filled by FillTreelist, because the new row is added to oDs.Tables[0].
        /// </summary>
        public int fRevisionSeriesInsertion()
        {
            int iRetVal = -1;
            string sMsg = "";
            string[] sQry;
            string[] sNoOfRows = new string[1];
            string sSrvDate;
            int iSrvId;
            string sLogName;
            int iMax = 0;

            try
            {
                // The id comes from a separate read made before the insert; the insert does not
                // generate it.
                iMax = GetMaxValue();

                iSrvId = oTools.ServerID;
                sLogName = oTools.LoginName;
                sSrvDate = fGetDate();
                // A zero or negative iMax means the id lookup failed, so nothing is inserted and
                // -1 is returned.
                if (iMax > 0)
                {
                    int iIsDefault = chkDefaultRevisionSeries.Checked ? 1 : 0;
                    int iUserMinor = chkUseMinorRevisionSeries.Checked ? 1 : 0;
                    // Text values pass through CompileSQL before they are put into the statement;
                    // numbers and the two 0/1 flags go in as they are. The server date from
                    // fGetDate is quoted into LAST_EDITED_ON.
                    string sIsDefaultQry = "INSERT INTO REV_SERIES_HDR_MST (REV_SERIES_ID, DESCR, SRV_ID, LAST_EDITED_BY, LAST_EDITED_ON, IS_DEFAULT, USE_MINOR)VALUES("
                                           + iMax + ",'" + oTools.CompileSQL(txtCode.Text).Trim() + "', " + iSrvId + ",'" + oTools.CompileSQL(sLogName) + "','" + sSrvDate + "', " + iIsDefault + ", " + iUserMinor + ")";

                    // With the default flag checked, the insert runs first and the update then
                    // resets IS_DEFAULT on every row except the new id. Both statements are sent
                    // in one ExecuteSQL call.
                    if (chkDefaultRevisionSeries.Checked)
                    {
                        sQry = new string[2] { sIsDefaultQry, "UPDATE REV_SERIES_HDR_MST SET IS_DEFAULT = 0 WHERE REV_SERIES_ID <> " + iMax };
                    }
                    else
                    {
                        sQry = new string[1] { sIsDefaultQry };
                    }

                    iRetVal = oTools.ExecuteSQL(oTools.Native, sQry, ref sNoOfRows, ref sMsg);

                    if (iRetVal != 1)
                    {
                        MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return iRetVal;
                    }

                    // Makes the same reset in the cache. Every row, including earlier defaults, is
                    // set to 0 before the new row is added with its own flag.
                    if (chkDefaultRevisionSeries.Checked)
                    {
                        foreach (DataRow oTmp in oDs.Tables[0].Rows)
                        {
                            oTmp["IS_DEFAULT"] = 0;
                        }
                    }

                    // The cached row gets only the id, description and both flags. SRV_ID and the
                    // LAST_EDITED columns stay empty in memory until the list is read again.
                    DataRow oDr = oDs.Tables[0].NewRow();
                    oDr["REV_SERIES_ID"] = iMax;
                    oDr["DESCR"] = txtCode.Text.Trim();
                    oDr["IS_DEFAULT"] = chkDefaultRevisionSeries.Checked ? 1 : 0;
                    oDr["USE_MINOR"] = chkUseMinorRevisionSeries.Checked ? 1 : 0;
                    oDs.Tables[0].Rows.Add(oDr);
                    // Marks the edited and new rows as unchanged, so the DataSet holds no pending
                    // changes of its own.
                    oDs.AcceptChanges();

                    #region Common Actions
                    // The new row is appended at the end of the table, not placed in DESCR order,
                    // so it is taken to be the last node, which is selected and scrolled into
                    // view.
                    if (xtlRSM1.Selection.Count > 0)
                    {
                        xtlRSM1.Selection.Clear();
                    }

                    // set selection to the last node
                    xtlRSM1.Nodes.LastNode.Selected = true;
                    xtlRSM1.MakeNodeVisible(xtlRSM1.Nodes.LastNode);

                    #endregion
                }
            }
            catch (Exception ex)
            {
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement"); }
                catch { }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return iRetVal;
        }
        #endregion

        #region RevisionUpdation
        /// <summary>
        /// Saves the description and both flags to the selected series and returns 1, or -1 after
        /// any error. The caller must make sure a node is selected, since Selection[0] is read
        /// without checking the count.
        /// </summary>
        public int fRevisionUpdation()
        {
            string sMsg = "";

            try
            {
                int iSrvId = oTools.ServerID;
                string sLogName = oTools.LoginName;
                string sSrvDate = fGetDate();
                string[] sQry, sNoOfRows;
                int iIsDefault = chkDefaultRevisionSeries.Checked ? 1 : 0;
                int iUserMinor = chkUseMinorRevisionSeries.Checked ? 1 : 0;

                // CompileSQL is applied to the description and the login name; the id is taken
                // from the selected node.
                string sUpdateQry = "UPDATE REV_SERIES_HDR_MST SET DESCR = '" + oTools.CompileSQL(txtCode.Text).Trim() + "', " +
                                    "SRV_ID = " + iSrvId + ", IS_DEFAULT = " + iIsDefault + ", USE_MINOR = " + iUserMinor + ", LAST_EDITED_BY = '" + oTools.CompileSQL(sLogName) +
                                    "',LAST_EDITED_ON='" + sSrvDate + "'Where REV_SERIES_ID = " + xtlRSM1.Selection[0]["REV_SERIES_ID"];

                // sNoOfRows is sized to match sQry: two statements when the default flag is set
                // (update this row, then clear IS_DEFAULT on every other row), otherwise one.
                if (chkDefaultRevisionSeries.Checked)
                {
                    sQry = new string[2];
                    sNoOfRows = new string[2];
                    sQry[0] = sUpdateQry;
                    sQry[1] = "UPDATE REV_SERIES_HDR_MST SET IS_DEFAULT = 0 WHERE REV_SERIES_ID <> " + xtlRSM1.Selection[0]["REV_SERIES_ID"];
                }
                else
                {
                    sQry = new string[1];
                    sNoOfRows = new string[1];
                    sQry[0] = sUpdateQry;
                }

                // A failed execution is turned into an exception so that the shared catch below
                // logs it, shows it and returns -1.
                if (oTools.ExecuteSQL(oTools.Native, sQry, ref sNoOfRows, ref sMsg) != 1)
                {
                    throw new Exception(sMsg);
                }

                // Keeps the node so that it can be selected again after the bound rows are changed
                // below.
                TreeListNode oNode = xtlRSM1.Selection[0];
                // Clears IS_DEFAULT on every top-level node except the selected one by comparing
                // ids as integers. Writing through the node indexer changes the bound DataRow.
                if (chkDefaultRevisionSeries.Checked)
                {
                    foreach (TreeListNode oTmpNode in xtlRSM1.Nodes)
                    {
                        if (Convert.ToInt32(xtlRSM1.Selection[0]["REV_SERIES_ID"].ToString().Trim()) != Convert.ToInt32(oTmpNode["REV_SERIES_ID"].ToString().Trim()))
                            oTmpNode["IS_DEFAULT"] = 0;
                    }
                }

                // Finds the cached row through the primary key set in FillTreelist. The tree and
                // the table share that row, so the edits here show up in the tree.
                DataRow oDr = oDs.Tables[0].Rows.Find(xtlRSM1.Selection[0].GetValue("REV_SERIES_ID"));
                oDr["DESCR"] = txtCode.Text.Trim();
                oDr["IS_DEFAULT"] = chkDefaultRevisionSeries.Checked ? 1 : 0;
                oDr["USE_MINOR"] = chkUseMinorRevisionSeries.Checked ? 1 : 0;
                oDs.AcceptChanges();
                oNode.Selected = true;
                return 1;
            }
            catch (Exception ex)
            {
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement"); }
                catch { }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return -1;
            }
        }
        #endregion

        #region CanDelete
        /// <summary>
        /// Counts the orders in ORDER_MASTER that use series iRvid and returns it in iCount. It
        /// returns 1 when the count was read, and also for any GetData code other than -1, in which
        /// case iCount is left as the caller set it.
        /// </summary>
        private int CanDelete(int iRvid, ref int iCount)
        {
            string[] sQry = new string[1];
            int iRetVal = -1;
            DataSet oDs = new DataSet();
            string sMsg = "";

            try
            {
                sQry[0] = "*,SELECT COUNT(*) AS ICOUNT FROM      ORDER_MASTER WHERE REV_SERIES_ID =" + iRvid;
                iRetVal = oTools.GetData(oTools.Native, sQry, ref oDs, ref sMsg);

                // Only -1 is handled as a read failure here; the caller then does not delete.
                if (iRetVal == -1)
                {
                    MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return iRetVal;
                }
                if (iRetVal == 1)
                {
                    iCount = System.Convert.ToInt32(oDs.Tables[0].Rows[0]["ICOUNT"].ToString());
                }
            }
            catch (Exception)
            {
                // On an exception iCount is set to 1, so a caller that gets back a positive code
                // still refuses the delete. The code returned is whatever GetData had produced, or
                // -1 if it had not returned.
                iCount = 1;
                return iRetVal;

            }
            iRetVal = 1;
            return iRetVal;
        }
        #endregion

        #region Revision Deletion
        /// <summary>
        /// Deletes the selected series by id and removes its cached row. It returns 1 on success,
        /// the ExecuteSQL code on failure, or that code after an exception.
        /// </summary>
        public int fRevisionDeletion()
        {
            int iRetVal = -1;
            string sMsg = "";
            string[] sNoOfRows = new string[1];
            string[] sQry = new string[1];

            try
            {
                #region Query
                // The id is converted to an integer before it is put into the statement, so only a
                // number goes into the WHERE clause.
                sQry[0] = " DELETE FROM REV_SERIES_HDR_MST WHERE REV_SERIES_ID=" + System.Convert.ToInt32(xtlRSM1.Selection[0]["REV_SERIES_ID"].ToString());
                iRetVal = oTools.ExecuteSQL(oTools.Native, sQry, ref sNoOfRows, ref sMsg);

                if (iRetVal != 1)
                {
                    MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return iRetVal;
                }
                else
                {
                    // Removes the cached row through the primary-key lookup, which makes the node
                    // disappear from the bound tree.
                    DataRow oDr = oDs.Tables[0].Rows.Find(xtlRSM1.Selection[0].GetValue("REV_SERIES_ID"));
                    oDs.Tables[0].Rows.Remove(oDr);
                    oDs.AcceptChanges();
                }
                #endregion
            }
            catch (Exception ex)
            {
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement"); }
                catch { }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return iRetVal;
            }
            return 1;
        }
        #endregion

        /// <summary>
        /// To check if [Allow project wise internal revision number mapping] is enabled 
        /// </summary>
        /// <returns>Returns true if disabled, Otherwise returns false</returns>
        public bool IsAllowProjectWiseRevisionMapSettingDisabled()
        {
            // Reads CAN_CHANGE_REV_IN_ORDER from the first SYS_CONFIG row; 0 returns true. A
            // failed read, an empty result or a value that does not convert all end up in the
            // catch and return false, so the guards in update and delete let the action go ahead.
            try
            {
                string strErrorMsg = string.Empty;
                string[] strQuery = new string[1];
                DataSet dsResult = new DataSet();

                strQuery[0] = "*, SELECT CAN_CHANGE_REV_IN_ORDER FROM SYS_CONFIG";
                if (oTools.GetData(oTools.Native, strQuery, ref dsResult, ref strErrorMsg) < 1)
                    throw new Exception(strErrorMsg);

                if (dsResult == null || dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
                    throw new Exception("Failed to get control settings.");

                if (Convert.ToInt32(dsResult.Tables[0].Rows[0]["CAN_CHANGE_REV_IN_ORDER"].ToString()) == 0)
                    return true;

                return false;
            }
            catch
            {
                //Catch to ignore the error and act as a normal
                return false;
            }
        }

        #region Form Events
        /// <summary>
        /// Sets up the form. The permission check runs first, then the tree is filled and the
        /// inputs are reset. The row buttons start off and are turned on by
        /// xtlRSM1_SelectionChanged, but only while iEditable is 1.
        /// </summary>
        private void frmRevisionSeriesHeader_Load(object sender, EventArgs e)
        {
            oTools.Msg("Initilising...");
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            Shared.WidowsXP.XPVisualize(this);

            int iRet = -1;
            string sMsg = "";
            try
            {
                WSecurity.Tools oWSecurityTools = new WSecurity.Tools(ref oTools);
                iRet = oWSecurityTools.GetAdminAccess(oTools.LoginName, ref sMsg);
                // Either 0 or -1 from GetAdminAccess makes the form read-only: the edit buttons
                // are turned off and iEditable is set to 0. Any other value leaves editing on.
                if (iRet == 0 || iRet == -1)
                {
                    btnAdd.Enabled = false;
                    btnUpdate.Enabled = false;
                    btnDelete.Enabled = false;
                    btnSeries.Enabled = false;
                    iEditable = 0;
                }
                FillTreelist(xtlRSM1);
                txtCode.Text = string.Empty;
                chkDefaultRevisionSeries.Checked = false;
                chkUseMinorRevisionSeries.Checked = false;
                // Disabled for every user because no row is selected yet; Add stays as the
                // permission check left it.
                btnUpdate.Enabled = false;
                btnDelete.Enabled = false;
                btnSeries.Enabled = false;
                if (xtlRSM1.Nodes.Count > 0)
                    xtlRSM1.Nodes.FirstNode.Selected = true;

                #region Allow All CWEI's
                // Passes the assembly's module name, the form name and the form itself to
                // CWEIManager.Initialise. A result other than 1 has no effect here.
                CWEIManager oCWEIManager = null;

                object olstWindowControls = null;
                string strErrorMessage = string.Empty;

                oCWEIManager = new CWEIManager(ref oTools);
                olstWindowControls = this;
                strErrorMessage = string.Empty;

                if (oCWEIManager.Initialise(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.Name, this.Name,
                    ref olstWindowControls, ref strErrorMessage) != 1)
                {
                }
                #endregion
            }
            catch (Exception ex)
            {
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement"); }
                catch { }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Runs after both success and failure, so the status text and the wait cursor are
            // always cleared.
            oTools.Msg();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

        }
        /// <summary>
        /// Each time the form is activated it is moved back to the top-left corner and reset to 572
        /// by 475.
        /// </summary>
        private void frmRevisionSeriesHeader_Activated(object sender, EventArgs e)
        {
            try
            {
                this.Top = 0;
                this.Left = 0;
                this.Width = 572;
                this.Height = 475;
            }
            catch { }

        }
        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// A description that is empty after Trim and CompileSQL is refused with M_2989. Otherwise
        /// the insert runs; it reports its own errors, and its return code is not used here.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            oTools.Msg("Saving class details...");
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            if (oTools.CompileSQL(txtCode.Text.Trim()) == "")
            {
                System.Windows.Forms.MessageBox.Show(MsgManager.GetMessage("M_2989"), oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                txtCode.Focus();
            }
            else
            {
                try
                {
                    fRevisionSeriesInsertion();
                }
                catch (Exception ex)
                {
                    try { oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement"); }
                    catch { }
                    System.Windows.Forms.MessageBox.Show(ex.Message, oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
            oTools.Msg();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Checks in this order: the description is not empty, the tree has nodes, a node is
        /// selected, the default flag is not being removed against the setting, and the user
        /// confirms with M_309. Each early exit jumps to PROC_END, which clears the status and
        /// cursor.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            oTools.Msg("Saving data...");
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            if (oTools.CompileSQL(txtCode.Text.Trim()) == "")
            {
                System.Windows.Forms.MessageBox.Show(MsgManager.GetMessage("M_2989"), oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                txtCode.Focus();
            }
            else
            {
                if (xtlRSM1.Nodes.Count == 0)
                {
                    goto PROC_END;
                }
                if (xtlRSM1.Selection.Count == 0)
                {
                    System.Windows.Forms.MessageBox.Show(MsgManager.GetMessage("M_2628"), oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                else if (xtlRSM1.Selection[0].Equals(""))
                {
                    goto PROC_END;
                }
                else
                {
                    try
                    {

                        // Turning the default flag off for a row that is currently default is
                        // blocked when IsAllowProjectWiseRevisionMapSettingDisabled returns true.
                        // The thrown message reaches the user through the catch below.
                        if ((Convert.ToInt32(xtlRSM1.Selection[0]["IS_DEFAULT"].ToString()) == 1 && !chkDefaultRevisionSeries.Checked) &&
                            IsAllowProjectWiseRevisionMapSettingDisabled())
                            throw new Exception("The setting “Allow project wise internal revision number mapping” is disabled . Hence default settings on the selected revision series cannot be removed.");
                        if (MessageBox.Show(MsgManager.GetMessage("M_309"), oTools.ApplicationName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question)
                            == DialogResult.OK)
                        {
                            fRevisionUpdation();
                        }
                        else
                        {
                            goto PROC_END;
                        }


                    }
                    catch (Exception ex)
                    {
                        try { oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement"); }
                        catch { }
                        System.Windows.Forms.MessageBox.Show(ex.Message, oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
            }
        PROC_END:
            oTools.Msg();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Deletes in this order: the default-row guard, a confirmation (M_271) whose default
        /// button is Cancel, the usage count from CanDelete, then the delete itself. Every exit
        /// passes through PROC_END.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            int iCount = 0;
            int iRetVal = -1;

            oTools.Msg("deleting data...");
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            if (xtlRSM1.Nodes.Count == 0)
            {
                goto PROC_END;
            }

            if (xtlRSM1.Selection.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(MsgManager.GetMessage("M_2628"), oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            else if (xtlRSM1.Selection[0].Equals(""))
            {
                goto PROC_END;
            }
            else
            {
                try
                {
                    // A row flagged as default cannot be deleted while the project-wise revision
                    // setting reads as disabled.
                    if (Convert.ToInt32(xtlRSM1.Selection[0]["IS_DEFAULT"].ToString()) == 1 && IsAllowProjectWiseRevisionMapSettingDisabled())
                        throw new Exception("The setting “Allow project wise internal revision number mapping” is disabled. Hence default settings on the selected revision series cannot be removed.");
                    if (MessageBox.Show(MsgManager.GetMessage("M_271"), oTools.ApplicationName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.OK)
                    {
                        goto PROC_END;
                    }
                    iRetVal = CanDelete(System.Convert.ToInt32(xtlRSM1.Selection[0]["REV_SERIES_ID"].ToString()), ref iCount);
                    // Any usage count above 0 shows M_7902 and keeps the row. A non-positive
                    // result from CanDelete stops the delete without another message.
                    if (iRetVal > 0)
                    {
                        if (iCount > 0)
                        {
                            System.Windows.Forms.MessageBox.Show(MsgManager.GetMessage("M_7902"), oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                            goto PROC_END;
                        }
                    }
                    else
                    {
                        goto PROC_END;
                    }
                    fRevisionDeletion();
                    // Clears the inputs and the selection after the delete is attempted, whatever
                    // fRevisionDeletion returned.
                    btnClear_Click(sender, e);
                }
                catch (Exception ex)
                {
                    try { oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement"); }
                    catch { }
                    System.Windows.Forms.MessageBox.Show(ex.Message, oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    goto PROC_END;
                }
            }

        PROC_END:
            oTools.Msg();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Copies the selected row into the edit controls and turns on Update, Delete and Series
        /// when editing is allowed. All failures are swallowed.
        /// </summary>
        private void xtlRSM1_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                if (xtlRSM1.Nodes.Count <= 0) return;
                // Selection[0] is read before the count test below; an exception here goes to the
                // outer catch and skips the rest of the handler.
                if (xtlRSM1.Selection[0] != null) xtlRSM1.MakeNodeVisible(xtlRSM1.Selection[0]);

                if (xtlRSM1.Selection.Count > 0)
                {
                    txtCode.Text = xtlRSM1.Selection[0]["DESCR"].ToString();
                    // If IS_DEFAULT or USE_MINOR does not convert, the checkboxes keep their
                    // previous state while the description is still updated.
                    try
                    {
                        chkDefaultRevisionSeries.Checked = Convert.ToInt32(xtlRSM1.Selection[0]["IS_DEFAULT"].ToString().Trim()) == 1;
                        chkUseMinorRevisionSeries.Checked = Convert.ToInt32(xtlRSM1.Selection[0]["USE_MINOR"].ToString().Trim()) == 1;
                    }
                    catch { }
                }
                if (iEditable == 1)
                {
                    btnUpdate.Enabled = true;
                    btnDelete.Enabled = true;
                    btnSeries.Enabled = true;
                }
            }
            catch { }
        }
        /// <summary>
        /// Opens frmRevisionSeriesMaster as a modal dialog for the selected series, passing its id,
        /// description and USE_MINOR value, and disposes it after it closes.
        /// </summary>
        private void btnSeries_Click(object sender, EventArgs e)
        {
            try
            {
                int iSeriesId = 0;
                int iUseMinor = 0;
                string sDesc = string.Empty;

                if (xtlRSM1.Selection.Count == 0)
                {
                    System.Windows.Forms.MessageBox.Show(MsgManager.GetMessage("M_2629"), oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    goto PROC_END;
                }
                if (xtlRSM1.Selection.Count > 0)
                {
                    iSeriesId = int.Parse(xtlRSM1.Selection[0]["REV_SERIES_ID"].ToString());
                    iUseMinor = int.Parse(xtlRSM1.Selection[0]["USE_MINOR"].ToString());
                    sDesc = xtlRSM1.Selection[0]["DESCR"].ToString();
                    frmRevisionSeriesMaster oFrmRevisionSeriesMaster = new frmRevisionSeriesMaster(ref oTools, ref iSeriesId, ref sDesc, iUseMinor);
                    oFrmRevisionSeriesMaster.ShowDialog();
                    oFrmRevisionSeriesMaster.Dispose();
                }
            }
            catch (Exception ex)
            {
                try { oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement"); }
                catch { }
                System.Windows.Forms.MessageBox.Show(ex.Message, oTools.ApplicationName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
        PROC_END:
            oTools.Msg();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Resets the edit controls and the selection and turns off the row buttons; Add is left as
        /// it was. btnDelete_Click also calls it after a delete.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            txtCode.Text = "";

            if (xtlRSM1.Selection.Count > 0)
            {
                xtlRSM1.Selection.Clear();
            }
            btnUpdate.Enabled = false;
            btnDelete.Enabled = false;
            btnSeries.Enabled = false;
            chkDefaultRevisionSeries.Checked = false;
            chkUseMinorRevisionSeries.Checked = false;
        }
        /// <summary>
        /// Runs the selection handler on every click, so clicking a node that is already selected
        /// reloads its values and drops any unsaved edits.
        /// </summary>
        private void xtlRSM1_Click(object sender, EventArgs e)
        {
            xtlRSM1_SelectionChanged(sender, e);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmRevisionSeriesHeader));
            this.xtlRSM1 = new DevExpress.XtraTreeList.TreeList();
            this.xclRevId = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.xclRevDesc = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.xclIsDefault = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.richkIsDefault = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.xclUserMinor = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.richkUseMinor = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.gboRev = new System.Windows.Forms.GroupBox();
            this.chkUseMinorRevisionSeries = new System.Windows.Forms.CheckBox();
            this.chkDefaultRevisionSeries = new System.Windows.Forms.CheckBox();
            this.lblrevision = new System.Windows.Forms.Label();
            this.txtCode = new System.Windows.Forms.TextBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnSeries = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.xtlRSM1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.richkIsDefault)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.richkUseMinor)).BeginInit();
            this.gboRev.SuspendLayout();
            this.SuspendLayout();
            // 
            // xtlRSM1
            // 
            this.xtlRSM1.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.xclRevId,
            this.xclRevDesc,
            this.xclIsDefault,
            this.xclUserMinor});
            resources.ApplyResources(this.xtlRSM1, "xtlRSM1");
            this.xtlRSM1.Name = "xtlRSM1";
            this.xtlRSM1.OptionsBehavior.Editable = false;
            this.xtlRSM1.OptionsMenu.EnableColumnMenu = false;
            this.xtlRSM1.OptionsMenu.EnableFooterMenu = false;
            this.xtlRSM1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.xtlRSM1.OptionsSelection.MultiSelect = true;
            this.xtlRSM1.OptionsView.ShowFocusedFrame = false;
            this.xtlRSM1.OptionsView.ShowRoot = false;
            this.xtlRSM1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.richkIsDefault,
            this.richkUseMinor});
            this.xtlRSM1.SelectionChanged += new System.EventHandler(this.xtlRSM1_SelectionChanged);
            this.xtlRSM1.Click += new System.EventHandler(this.xtlRSM1_Click);
            // 
            // xclRevId
            // 
            resources.ApplyResources(this.xclRevId, "xclRevId");
            this.xclRevId.FieldName = "REV_SERIES_ID";
            this.xclRevId.Name = "xclRevId";
            this.xclRevId.OptionsColumn.AllowEdit = false;
            this.xclRevId.OptionsColumn.AllowFocus = false;
            this.xclRevId.OptionsColumn.AllowMove = false;
            this.xclRevId.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.xclRevId.OptionsColumn.ReadOnly = true;
            this.xclRevId.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // xclRevDesc
            // 
            resources.ApplyResources(this.xclRevDesc, "xclRevDesc");
            this.xclRevDesc.FieldName = "DESCR";
            this.xclRevDesc.Name = "xclRevDesc";
            this.xclRevDesc.OptionsColumn.AllowEdit = false;
            this.xclRevDesc.OptionsColumn.AllowFocus = false;
            this.xclRevDesc.OptionsColumn.AllowMove = false;
            this.xclRevDesc.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.xclRevDesc.OptionsColumn.ReadOnly = true;
            this.xclRevDesc.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // xclIsDefault
            // 
            resources.ApplyResources(this.xclIsDefault, "xclIsDefault");
            this.xclIsDefault.ColumnEdit = this.richkIsDefault;
            this.xclIsDefault.FieldName = "IS_DEFAULT";
            this.xclIsDefault.Name = "xclIsDefault";
            this.xclIsDefault.OptionsColumn.AllowEdit = false;
            this.xclIsDefault.OptionsColumn.AllowFocus = false;
            this.xclIsDefault.OptionsColumn.AllowMove = false;
            this.xclIsDefault.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.xclIsDefault.OptionsColumn.ReadOnly = true;
            this.xclIsDefault.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // richkIsDefault
            // 
            resources.ApplyResources(this.richkIsDefault, "richkIsDefault");
            this.richkIsDefault.Name = "richkIsDefault";
            this.richkIsDefault.ReadOnly = true;
            this.richkIsDefault.ValueChecked = 1;
            this.richkIsDefault.ValueUnchecked = 0;
            // 
            // xclUserMinor
            // 
            resources.ApplyResources(this.xclUserMinor, "xclUserMinor");
            this.xclUserMinor.ColumnEdit = this.richkUseMinor;
            this.xclUserMinor.FieldName = "USE_MINOR";
            this.xclUserMinor.Name = "xclUserMinor";
            this.xclUserMinor.OptionsColumn.AllowEdit = false;
            this.xclUserMinor.OptionsColumn.AllowFocus = false;
            this.xclUserMinor.OptionsColumn.AllowMove = false;
            this.xclUserMinor.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.xclUserMinor.OptionsColumn.ReadOnly = true;
            this.xclUserMinor.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // richkUseMinor
            // 
            resources.ApplyResources(this.richkUseMinor, "richkUseMinor");
            this.richkUseMinor.Name = "richkUseMinor";
            this.richkUseMinor.ReadOnly = true;
            this.richkUseMinor.ValueChecked = 1;
            this.richkUseMinor.ValueUnchecked = 0;
            // 
            // gboRev
            // 
            this.gboRev.Controls.Add(this.chkUseMinorRevisionSeries);
            this.gboRev.Controls.Add(this.chkDefaultRevisionSeries);
            this.gboRev.Controls.Add(this.lblrevision);
            this.gboRev.Controls.Add(this.txtCode);
            resources.ApplyResources(this.gboRev, "gboRev");
            this.gboRev.Name = "gboRev";
            this.gboRev.TabStop = false;
            // 
            // chkUseMinorRevisionSeries
            // 
            resources.ApplyResources(this.chkUseMinorRevisionSeries, "chkUseMinorRevisionSeries");
            this.chkUseMinorRevisionSeries.Name = "chkUseMinorRevisionSeries";
            this.chkUseMinorRevisionSeries.UseVisualStyleBackColor = true;
            // 
            // chkDefaultRevisionSeries
            // 
            resources.ApplyResources(this.chkDefaultRevisionSeries, "chkDefaultRevisionSeries");
            this.chkDefaultRevisionSeries.Name = "chkDefaultRevisionSeries";
            this.chkDefaultRevisionSeries.UseVisualStyleBackColor = true;
            // 
            // lblrevision
            // 
            resources.ApplyResources(this.lblrevision, "lblrevision");
            this.lblrevision.Name = "lblrevision";
            // 
            // txtCode
            // 
            resources.ApplyResources(this.txtCode, "txtCode");
            this.txtCode.Name = "txtCode";
            // 
            // btnExit
            // 
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.Name = "btnExit";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnUpdate
            // 
            resources.ApplyResources(this.btnUpdate, "btnUpdate");
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnSeries
            // 
            resources.ApplyResources(this.btnSeries, "btnSeries");
            this.btnSeries.Name = "btnSeries";
            this.btnSeries.Click += new System.EventHandler(this.btnSeries_Click);
            // 
            // btnClear
            // 
            resources.ApplyResources(this.btnClear, "btnClear");
            this.btnClear.Name = "btnClear";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // frmRevisionSeriesHeader
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnSeries);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.gboRev);
            this.Controls.Add(this.xtlRSM1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmRevisionSeriesHeader";
            this.ShowInTaskbar = false;
            this.Activated += new System.EventHandler(this.frmRevisionSeriesHeader_Activated);
            this.Load += new System.EventHandler(this.frmRevisionSeriesHeader_Load);
            ((System.ComponentModel.ISupportInitialize)(this.xtlRSM1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.richkIsDefault)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.richkUseMinor)).EndInit();
            this.gboRev.ResumeLayout(false);
            this.gboRev.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
