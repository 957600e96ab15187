/*
 * Shows a dialog where the user picks the next revision number for one order, from that order's
 * revision series. On load it fetches the series id, name, minor-use flags and a mapping DataSet
 * through RevisionManagement.Get_RevisionSeriesMapping. It binds copies of the first mapping table
 * to the major and minor combo boxes and enables one or both of them according to UseMinor,
 * UseMinorOnlyForFirstApproval and IsWIPDocument. Each time a combo selection changes,
 * GenerateRevisionNumber recomputes the public Selected* fields and the read-only preview. OK,
 * Cancel and a user close only hide the form, so the instance and its public results stay readable
 * afterwards.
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
	/// <summary>
	/// Summary description for frmGetRevision.
	/// </summary>
    public class frmGetRevisionNo : System.Windows.Forms.Form
    {
        #region Global Declarations
        /// <summary>
        /// Tools object handed in by reference from the caller; used for status-bar messages, error
        /// logging and the application name in message boxes.
        /// </summary>
        private Shared.Tools oTools;

        /// <summary>
        /// The order id drives the series lookup in Load; the order number in sOrderNo is only
        /// displayed.
        /// </summary>
        private int iOrderID;
        private string sOrderNo;

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnShowSeries;
        private System.Windows.Forms.TextBox txtRevisionSeries;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtProjectID;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chkAllowMinorForFirstApproval;
        private System.Windows.Forms.CheckBox chkAllowMinor;
        private System.Windows.Forms.Label lblMinorSeries;
        private System.Windows.Forms.Label lblMajorSeries;
        private System.Windows.Forms.ComboBox cboMinor;
        private System.Windows.Forms.ComboBox cboMajor;
        private System.Windows.Forms.TextBox txtGeneratedRevNo;
        private System.Windows.Forms.Label label7;

        /// <summary>
        /// Filled through ref parameters by Get_RevisionSeriesMapping during Load;
        /// GenerateRevisionNumber and btnShowSeries_Click read them afterwards.
        /// </summary>
        private string SeriesName = string.Empty;
        private bool UseMinor = false;
        private bool UseMinorOnlyForFirstApproval = false;
        /// <summary>
        /// Set from the constructor; together with the two minor flags it decides which combo boxes
        /// are active.
        /// </summary>
        private bool IsWIPDocument = true;
        private int SeriesID = 0;
        /// <summary>
        /// Tables[0] must carry the INTERNAL_REV_NO, EXTERNAL_REV_NO and EXTERNAL_REV_NO_MINOR
        /// columns that the combo boxes bind to.
        /// </summary>
        private DataSet oDsRevisionSeriesMapping = new DataSet();
        /// <summary>
        /// Results for the caller: IsActionTaken turns true only through OK, and the -1 values mean
        /// GenerateRevisionNumber has not yet stored a selection.
        /// </summary>
        public bool IsActionTaken = false;
        public int SelectedMinorNumber = -1;
        public int SelectedMajorNumber = -1;
        public string SelectedUserRevNumber = string.Empty;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        #endregion

        #region Form Designer
        /// <summary>
        /// 
        /// </summary>
        /// <param name="roTools"></param>
        public frmGetRevisionNo(ref Shared.Tools roTools, int OrderID, string OrderNo, bool bIsWIPDocument)
        {
            InitializeComponent();
            oTools = roTools;
            iOrderID = OrderID;
            sOrderNo = OrderNo;
            IsWIPDocument = bIsWIPDocument;
        }
        #endregion

        #region Private Events

        private void frmGetRevisionNo_Load(object sender, System.EventArgs e)
        {
            try
            {
                string[] sSQL = new string[1];
                string sErrMsg = string.Empty;
                DataSet oDS = new DataSet();

                oTools.Msg("Initilising...");
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                RevisionManagement oRevisionManagement = new RevisionManagement(ref oTools);

                // Any return other than 1 counts as failure, with the reason in sErrMsg; the catch
                // below then reports it and disposes the form.
                if (oRevisionManagement.Get_RevisionSeriesMapping(iOrderID, ref SeriesID, ref SeriesName, ref UseMinor, ref UseMinorOnlyForFirstApproval, ref oDsRevisionSeriesMapping, ref sErrMsg) != 1)
                    throw new Exception(sErrMsg);

                txtProjectID.Tag = iOrderID;
                txtProjectID.Text = sOrderNo;

                // The series id goes into Tag because btnShowSeries_Click later reads it back from
                // there.
                txtRevisionSeries.Tag = SeriesID;
                txtRevisionSeries.Text = SeriesName;
                chkAllowMinor.Checked = UseMinor;
                chkAllowMinorForFirstApproval.Checked = UseMinorOnlyForFirstApproval;

                #region Calculate Next Revision
                // Each combo gets its own copy, because two combos bound to one shared view would
                // follow a single currency position and always move together.
                DataTable oDtMajor = oDsRevisionSeriesMapping.Tables[0].Copy();

                // Minor same as normal rev format
                DataTable oMinor = oDsRevisionSeriesMapping.Tables[0].Copy();

                cboMajor.DataSource = oDtMajor.DefaultView;
                cboMajor.ValueMember = "INTERNAL_REV_NO";               // ValueField Rev No as Internal Value
                cboMajor.DisplayMember = "EXTERNAL_REV_NO";                 // Major Rev Format

                cboMinor.DataSource = oMinor.DefaultView;
                cboMinor.ValueMember = "INTERNAL_REV_NO";           // ValueField 
                cboMinor.DisplayMember = "EXTERNAL_REV_NO_MINOR";   // Minor Rev Format

                // Setting SelectedIndex raises SelectedIndexChanged, which recomputes the
                // revision; a series with no rows stops loading with an error instead.
                if (cboMajor.Items.Count > 0) { cboMajor.SelectedIndex = 0; cboMinor.SelectedIndex = 0; }
                else { throw new Exception("Revision series selected for the corresponding project is not yet populated"); }

                // These branches must stay in step with GenerateRevisionNumber. Example: UseMinor
                // true, a WIP document and minor-only-for-first-approval true leaves only the
                // minor combo active, while any non-WIP document with UseMinor true leaves only
                // the major combo active.
                if (!UseMinor)
                {
                    lblMinorSeries.Enabled = false;
                    cboMinor.Enabled = false;
                }
                else if (IsWIPDocument && UseMinorOnlyForFirstApproval) // WIP -> Minor Only
                {
                    lblMajorSeries.Enabled = false;
                    cboMajor.Enabled = false;
                }
                else if (!IsWIPDocument && !UseMinorOnlyForFirstApproval) // DRA -> Major Only
                {
                    lblMinorSeries.Enabled = false;
                    cboMinor.Enabled = false;
                }
                else if (IsWIPDocument && !UseMinorOnlyForFirstApproval) // WIP -> Major & Minor
                {

                }
                else if (!IsWIPDocument && UseMinorOnlyForFirstApproval) // DRA -> Major Only
                {
                    lblMinorSeries.Enabled = false;
                    cboMinor.Enabled = false;
                }
                // Recomputed once more after the enable state is settled, so the output fields and
                // the preview match the final selection.
                GenerateRevisionNumber();
                #endregion

                #region CWEIConnections
                // ************************* CWEIConnections ******************************
                Shared.CWEIManager roCWEIManager = null;
                object oMenuSender = null;
                roCWEIManager = new Shared.CWEIManager(ref oTools);
                oMenuSender = this;
                string sErrorMsg = string.Empty;
                if (roCWEIManager.Initialise(Assembly.GetExecutingAssembly().ManifestModule.Name, this.Name, ref oMenuSender, ref sErrorMsg) != 1)
                {
                }
                // ************************ CWEIConnections *******************************
                #endregion
            }
            catch (Exception ex)
            {
                // Logging sits in its own try so that a failing logger still lets the message box
                // appear.
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, "RevisionManagement");
                }
                catch
                {
                }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // A form whose load failed is disposed.
                this.Dispose();
            }
            finally
            {
                // Runs on both the success and the failure path, clearing the status message and
                // restoring the cursor.
                oTools.Msg();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Opens the series viewer modally for the series id stored in txtRevisionSeries.Tag,
        /// passing UseMinor as 1 or 0.
        /// </summary>
        private void btnShowSeries_Click(object sender, System.EventArgs e)
        {
            try
            {
                oTools.Msg("Initilising...");
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                int iUseMinor = UseMinor ? 1 : 0;
                frmShowRevisionSeries oFrm = new frmShowRevisionSeries(System.Convert.ToInt32(txtRevisionSeries.Tag.ToString()), iUseMinor, ref oTools);
                oFrm.StartPosition = FormStartPosition.CenterScreen;
                oFrm.ShowDialog();
                oFrm.Dispose();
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

        /// <summary>
        /// Hides instead of closing, so the caller can still read IsActionTaken and the Selected*
        /// fields.
        /// </summary>
        private void btnOk_Click(object sender, System.EventArgs e)
        {
            try
            {
                IsActionTaken = true;
                this.Hide();
            }
            catch { }
        }

        /// <summary>
        /// Cancel leaves IsActionTaken false, which lets the caller tell it apart from OK.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            try { this.Hide(); }
            catch { }
        }

        /// <summary>
        /// Only a user close (the title-bar button) is cancelled and turned into a hide; other
        /// reasons, such as application shutdown, let the close go ahead.
        /// </summary>
        private void frmGetRevisionNo_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (e.CloseReason != CloseReason.UserClosing) return;
                e.Cancel = true;
                this.Hide();
            }
            catch { }
        }
        #endregion

        private void cboMajor_SelectedIndexChanged(object sender, EventArgs e)
        {
            GenerateRevisionNumber();
        }

        private void cboMinor_SelectedIndexChanged(object sender, EventArgs e)
        {
            GenerateRevisionNumber();
        }
        /// <summary>
        /// Maps the active combo boxes to the outputs: the internal numbers come from SelectedValue
        /// and the user-facing text from the display text. Example: for a WIP document with both
        /// combos active, major text "A" and minor text "1", it stores "A.1"; in the major-only
        /// cases the minor number is 0 and the text is the major text alone. Any exception is
        /// swallowed, which leaves the previous values and the preview unchanged.
        /// </summary>
        private void GenerateRevisionNumber()
        {
            try
            {
                if (!UseMinor)
                {
                    SelectedMajorNumber = Convert.ToInt32(cboMajor.SelectedValue);
                    SelectedMinorNumber = 0;
                    SelectedUserRevNumber = cboMajor.Text;
                }
                else if (IsWIPDocument && UseMinorOnlyForFirstApproval) // WIP -> Minor Only
                {
                    SelectedMajorNumber = 0;
                    SelectedMinorNumber = Convert.ToInt32(cboMinor.SelectedValue);
                    SelectedUserRevNumber = cboMinor.Text;
                }
                else if (!IsWIPDocument && !UseMinorOnlyForFirstApproval) // DRA -> Major Only
                {
                    SelectedMajorNumber = Convert.ToInt32(cboMajor.SelectedValue);
                    SelectedMinorNumber = 0;
                    SelectedUserRevNumber = cboMajor.Text;
                }
                else if (IsWIPDocument && !UseMinorOnlyForFirstApproval) // WIP -> Major & Minor
                {
                    SelectedMajorNumber = Convert.ToInt32(cboMajor.SelectedValue);
                    SelectedMinorNumber = Convert.ToInt32(cboMinor.SelectedValue);
                    SelectedUserRevNumber = cboMajor.Text + "." + cboMinor.Text;
                }
                else if (!IsWIPDocument && UseMinorOnlyForFirstApproval) // DRA -> Major Only
                {
                    SelectedMajorNumber = Convert.ToInt32(cboMajor.SelectedValue);
                    SelectedMinorNumber = 0;
                    SelectedUserRevNumber = cboMajor.Text;
                }
                txtGeneratedRevNo.Text = SelectedUserRevNumber;
            }
            catch { }
        }
        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
            // Releases the designer components container before the base form disposes.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmGetRevisionNo));
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtGeneratedRevNo = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cboMinor = new System.Windows.Forms.ComboBox();
            this.cboMajor = new System.Windows.Forms.ComboBox();
            this.lblMinorSeries = new System.Windows.Forms.Label();
            this.lblMajorSeries = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.chkAllowMinorForFirstApproval = new System.Windows.Forms.CheckBox();
            this.chkAllowMinor = new System.Windows.Forms.CheckBox();
            this.btnShowSeries = new System.Windows.Forms.Button();
            this.txtRevisionSeries = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtProjectID = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtGeneratedRevNo);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.cboMinor);
            this.groupBox1.Controls.Add(this.cboMajor);
            this.groupBox1.Controls.Add(this.lblMinorSeries);
            this.groupBox1.Controls.Add(this.lblMajorSeries);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // txtGeneratedRevNo
            // 
            resources.ApplyResources(this.txtGeneratedRevNo, "txtGeneratedRevNo");
            this.txtGeneratedRevNo.Name = "txtGeneratedRevNo";
            this.txtGeneratedRevNo.ReadOnly = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // cboMinor
            // 
            this.cboMinor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMinor.FormattingEnabled = true;
            resources.ApplyResources(this.cboMinor, "cboMinor");
            this.cboMinor.Name = "cboMinor";
            this.cboMinor.SelectedIndexChanged += new System.EventHandler(this.cboMinor_SelectedIndexChanged);
            // 
            // cboMajor
            // 
            this.cboMajor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMajor.FormattingEnabled = true;
            resources.ApplyResources(this.cboMajor, "cboMajor");
            this.cboMajor.Name = "cboMajor";
            this.cboMajor.SelectedIndexChanged += new System.EventHandler(this.cboMajor_SelectedIndexChanged);
            // 
            // lblMinorSeries
            // 
            resources.ApplyResources(this.lblMinorSeries, "lblMinorSeries");
            this.lblMinorSeries.Name = "lblMinorSeries";
            // 
            // lblMajorSeries
            // 
            resources.ApplyResources(this.lblMajorSeries, "lblMajorSeries");
            this.lblMajorSeries.Name = "lblMajorSeries";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.chkAllowMinorForFirstApproval);
            this.groupBox2.Controls.Add(this.chkAllowMinor);
            this.groupBox2.Controls.Add(this.btnShowSeries);
            this.groupBox2.Controls.Add(this.txtRevisionSeries);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.txtProjectID);
            this.groupBox2.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // chkAllowMinorForFirstApproval
            // 
            resources.ApplyResources(this.chkAllowMinorForFirstApproval, "chkAllowMinorForFirstApproval");
            this.chkAllowMinorForFirstApproval.Name = "chkAllowMinorForFirstApproval";
            this.chkAllowMinorForFirstApproval.TabStop = false;
            this.chkAllowMinorForFirstApproval.UseVisualStyleBackColor = true;
            // 
            // chkAllowMinor
            // 
            resources.ApplyResources(this.chkAllowMinor, "chkAllowMinor");
            this.chkAllowMinor.Name = "chkAllowMinor";
            this.chkAllowMinor.TabStop = false;
            this.chkAllowMinor.UseVisualStyleBackColor = true;
            // 
            // btnShowSeries
            // 
            resources.ApplyResources(this.btnShowSeries, "btnShowSeries");
            this.btnShowSeries.Name = "btnShowSeries";
            this.btnShowSeries.UseVisualStyleBackColor = true;
            this.btnShowSeries.Click += new System.EventHandler(this.btnShowSeries_Click);
            // 
            // txtRevisionSeries
            // 
            resources.ApplyResources(this.txtRevisionSeries, "txtRevisionSeries");
            this.txtRevisionSeries.Name = "txtRevisionSeries";
            this.txtRevisionSeries.ReadOnly = true;
            this.txtRevisionSeries.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txtProjectID
            // 
            resources.ApplyResources(this.txtProjectID, "txtProjectID");
            this.txtProjectID.Name = "txtProjectID";
            this.txtProjectID.ReadOnly = true;
            this.txtProjectID.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // frmGetRevisionNo
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmGetRevisionNo";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmGetRevisionNo_FormClosing);
            this.Load += new System.EventHandler(this.frmGetRevisionNo_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
    }
}
