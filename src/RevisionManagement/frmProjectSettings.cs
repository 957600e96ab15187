/*
 * Shows one revision series (description, default flag, minor use) and edits one order's
 * minor-for-first-approval setting. The caller sets the public RevisionSeriesID and OrderID before
 * the form loads, because GetRevisionSeriesDetails builds its three queries from them in Load. The
 * editable checkbox and OK are enabled only when the system configuration allows changing
 * revisions and the series uses minor numbers. An Indeterminate checkbox means no stored or
 * applicable value, and OK then closes without writing. Otherwise OK inserts or updates the
 * ORDER_MASTER row, depending on whether load found one.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection; 
using System.Data; 
using Microsoft.Win32;
using System.Data.OleDb; 
using System.Data.SqlClient;
namespace RevisionManagement
{
    public class frmProjectSettings : System.Windows.Forms.Form
    {
        #region Global Declarations
        /// <summary>
        /// Tools object passed by reference from the caller; used for data access, logging, status
        /// messages and the application name.
        /// </summary>
        private Shared.Tools oTools;

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.CheckBox chkUseMinorForFirstRevOnly;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtRevisionSeries;
        private System.Windows.Forms.Button btnShowSeriesMapping;
        private System.Windows.Forms.CheckBox chkUseMinorSeries;
        private System.Windows.Forms.CheckBox chkDefaultSeries;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;

        // General Configurations
        private bool CanChangeRevisionInOrder = false;
        /// <summary>
        /// Both values come from the series header query in GetRevisionSeriesDetails and are shown
        /// in the read-only series group.
        /// </summary>
        private bool UseMinor = false;
        private bool IsDefault = false;

        // Project Wise Configurations
        private bool IsProjectWiseSettingsApplied = false;

        /// <summary>
        /// Must be set before Show: both values are concatenated straight into the queries in
        /// GetRevisionSeriesDetails and btnOk_Click, and the default 0 would query id 0.
        /// </summary>
        public int RevisionSeriesID = 0;
        public int OrderID = 0;

        private System.ComponentModel.IContainer components = null;
        #endregion
        /// <summary>
        /// 
        /// </summary>
        /// <param name="roTools"></param>
        public frmProjectSettings(ref Shared.Tools roTools)
        {
            InitializeComponent();
            oTools = roTools;
        }
        private void frmProjectSettings_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Populate Project Wise Members Member Variables
                GetRevisionSeriesDetails();

                // CWEI Manager Configurations
                Shared.CWEIManager roCWEIManager = null;
                object oMenuSender = null;
                roCWEIManager = new Shared.CWEIManager(ref oTools);
                oMenuSender = this;
                string sErrorMsg = string.Empty;
                // Unlike the failure path in frmGetRevisionNo, a failure here is shown to the
                // user.
                if (roCWEIManager.Initialise(Assembly.GetExecutingAssembly().ManifestModule.Name, this.Name, ref oMenuSender, ref sErrorMsg) != 1)
                {
                    MessageBox.Show(sErrorMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement");
                }
                catch
                {
                }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // Any load failure, including missing series rows, is logged, reported and ends
                // with the form disposed.
                this.Dispose();
            }
        }
        /// <summary>
        /// Runs three queries in one GetData call; the result tables come back in order: system
        /// configuration, this order's row, and the series header.
        /// </summary>
        private void GetRevisionSeriesDetails()
        {
            string[] SQL = new string[3];
            string sErrMsg = string.Empty;
            DataSet oDsRevisionSeriesDetails = new DataSet();
            SQL[0] = "*, SELECT USE_MINOR_FIRST_APPROVAL_ONLY, CAN_CHANGE_REV_IN_ORDER FROM SYS_CONFIG";
            SQL[1] = "*, SELECT USE_MINOR_FIRST_APPROVAL_ONLY FROM ORDER_MASTER WHERE ORDER_ID = " + OrderID;
            // IS_DEFAULT is 1 when the left join finds a CONFIG_DOC row for the series and 0
            // otherwise; only the first returned row is read below.
            SQL[2] = "*, SELECT DESCR,CASE WHEN CD.REV_SERIES_ID IS  NULL THEN 0 ELSE 1 END IS_DEFAULT, USE_MINOR " +
                     " FROM REV_SERIES_HDR_MST RHM LEFT OUTER JOIN CONFIG_DOC CD " +
                     " ON RHM.REV_SERIES_ID= CD.REV_SERIES_ID WHERE  RHM.REV_SERIES_ID= " + RevisionSeriesID;

            if (oTools.GetData(oTools.Native, SQL, ref oDsRevisionSeriesDetails, ref sErrMsg) != 1)
                throw new Exception(sErrMsg);
            // Tables 0 and 2 must have rows; table 1 may be empty because an order starts without
            // a row of its own.
            if (oDsRevisionSeriesDetails == null ||
                    oDsRevisionSeriesDetails.Tables.Count == 0 ||
                     oDsRevisionSeriesDetails.Tables[0].Rows.Count == 0 ||
                      oDsRevisionSeriesDetails.Tables[2].Rows.Count == 0) throw new Exception("Failed to read revision series details");

            // General Configurations
            CanChangeRevisionInOrder = Convert.ToInt32(oDsRevisionSeriesDetails.Tables[0].Rows[0]["CAN_CHANGE_REV_IN_ORDER"].ToString().Trim()) == 1;
            // A NULL column becomes an empty string, Convert.ToInt32 then throws, and Load reports
            // the error.
            UseMinor = Convert.ToInt32(oDsRevisionSeriesDetails.Tables[2].Rows[0]["USE_MINOR"].ToString().Trim()) == 1;
            IsDefault = Convert.ToInt32(oDsRevisionSeriesDetails.Tables[2].Rows[0]["IS_DEFAULT"].ToString().Trim()) == 1;

            // Project Wise Configurations
            IsProjectWiseSettingsApplied = false;

            chkDefaultSeries.Checked = IsDefault;
            chkUseMinorSeries.Checked = UseMinor;
            txtRevisionSeries.Text = oDsRevisionSeriesDetails.Tables[2].Rows[0]["DESCR"].ToString().Trim();

            // Example: CAN_CHANGE_REV_IN_ORDER 1 with USE_MINOR 0 disables both the checkbox and
            // OK, so only Cancel closes the dialog.
            if (!CanChangeRevisionInOrder || !UseMinor)
            {
                chkUseMinorForFirstRevOnly.Enabled = false;
                btnOk.Enabled = false;
            }
            else
            {
                chkUseMinorForFirstRevOnly.Enabled = true;
                btnOk.Enabled = true;
            }

            // A row in table 1 means this order already has its own setting, which switches
            // btnOk_Click from INSERT to UPDATE.
            if (oDsRevisionSeriesDetails.Tables[1].Rows.Count > 0) IsProjectWiseSettingsApplied = true;
            if (IsProjectWiseSettingsApplied) chkUseMinorForFirstRevOnly.Checked = oDsRevisionSeriesDetails.Tables[1].Rows[0]["USE_MINOR_FIRST_APPROVAL_ONLY"].ToString().Equals("1");
            else chkUseMinorForFirstRevOnly.CheckState = CheckState.Indeterminate;

            // A series without minor numbers always shows Indeterminate, whatever value is stored.
            if (!UseMinor) chkUseMinorForFirstRevOnly.CheckState = CheckState.Indeterminate;
        }
        /// <summary>
        /// Takes the minor flag from the checkbox rather than the UseMinor field; the two differ
        /// only if the user has toggled chkUseMinorSeries.
        /// </summary>
        private void btnShowSeriesMapping_Click(object sender, System.EventArgs e)
        {
            try
            {
                oTools.Msg("Initilizing...");
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                int iUseMinor = chkUseMinorSeries.Checked ? 1 : 0;
                frmShowRevisionSeries oFrm = new frmShowRevisionSeries(RevisionSeriesID, iUseMinor, ref oTools);
                oFrm.StartPosition = FormStartPosition.CenterScreen;
                oFrm.ShowDialog();
            }
            catch (Exception ex)
            {
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement");
                }
                catch
                {
                }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                oTools.Msg();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Indeterminate means there is nothing to save, so the dialog closes without
                // touching the database.
                if (chkUseMinorForFirstRevOnly.CheckState == CheckState.Indeterminate)
                {
                    Close();
                    return;
                }

                string sErrMsg = string.Empty;
                string[] SQL = new string[1], RtnSQL = new string[1];
                DataSet oDsRevSeriesMapping = new DataSet();
                
                // Example: OrderID 42, checked, and no row at load gives INSERT INTO ORDER_MASTER
                // (ORDER_ID, USE_MINOR_FIRST_APPROVAL_ONLY) VALUES (42, 1).
                if (!IsProjectWiseSettingsApplied)
                     SQL[0] = "INSERT INTO ORDER_MASTER (ORDER_ID, USE_MINOR_FIRST_APPROVAL_ONLY) VALUES (" + OrderID + ", " + (chkUseMinorForFirstRevOnly.Checked ? 1 : 0) + ")";
                else SQL[0] = "UPDATE ORDER_MASTER SET USE_MINOR_FIRST_APPROVAL_ONLY = " + (chkUseMinorForFirstRevOnly.Checked ? 1 : 0) + " WHERE ORDER_ID = " + OrderID;
                // On failure the exception is reported and the dialog stays open.
                if (oTools.ExecuteSQL(oTools.Native, SQL, ref RtnSQL, ref sErrMsg) != 1) throw new Exception(sErrMsg);

                Close();
            }
            catch (Exception ex)
            {
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement");
                }
                catch
                {
                }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// The same handler runs for the Escape key, because btnCancel is also the form's
        /// CancelButton.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            try
            {
                Close();
            }
            catch
            {
            }
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }
        
        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmProjectSettings));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.chkUseMinorSeries = new System.Windows.Forms.CheckBox();
            this.chkDefaultSeries = new System.Windows.Forms.CheckBox();
            this.txtRevisionSeries = new System.Windows.Forms.TextBox();
            this.btnShowSeriesMapping = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.chkUseMinorForFirstRevOnly = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.chkUseMinorSeries);
            this.groupBox1.Controls.Add(this.chkDefaultSeries);
            this.groupBox1.Controls.Add(this.txtRevisionSeries);
            this.groupBox1.Controls.Add(this.btnShowSeriesMapping);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // chkUseMinorSeries
            // 
            resources.ApplyResources(this.chkUseMinorSeries, "chkUseMinorSeries");
            this.chkUseMinorSeries.Name = "chkUseMinorSeries";
            this.chkUseMinorSeries.UseVisualStyleBackColor = true;
            // 
            // chkDefaultSeries
            // 
            resources.ApplyResources(this.chkDefaultSeries, "chkDefaultSeries");
            this.chkDefaultSeries.Name = "chkDefaultSeries";
            this.chkDefaultSeries.UseVisualStyleBackColor = true;
            // 
            // txtRevisionSeries
            // 
            resources.ApplyResources(this.txtRevisionSeries, "txtRevisionSeries");
            this.txtRevisionSeries.Name = "txtRevisionSeries";
            this.txtRevisionSeries.ReadOnly = true;
            this.txtRevisionSeries.TabStop = false;
            // 
            // btnShowSeriesMapping
            // 
            resources.ApplyResources(this.btnShowSeriesMapping, "btnShowSeriesMapping");
            this.btnShowSeriesMapping.Name = "btnShowSeriesMapping";
            this.btnShowSeriesMapping.UseVisualStyleBackColor = true;
            this.btnShowSeriesMapping.Click += new System.EventHandler(this.btnShowSeriesMapping_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // chkUseMinorForFirstRevOnly
            // 
            resources.ApplyResources(this.chkUseMinorForFirstRevOnly, "chkUseMinorForFirstRevOnly");
            this.chkUseMinorForFirstRevOnly.Checked = true;
            this.chkUseMinorForFirstRevOnly.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUseMinorForFirstRevOnly.Name = "chkUseMinorForFirstRevOnly";
            this.chkUseMinorForFirstRevOnly.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.chkUseMinorForFirstRevOnly);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // frmProjectSettings
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.groupBox1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmProjectSettings";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmProjectSettings_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
