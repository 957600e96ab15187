/*
 * Maintains the revision rows of one revision series: it lists the series' rows in a tree, appends
 * new ones and deletes the newest. The constructor receives the series id and name, the shared
 * Tools helper and the minor-series flag. Load then fills the tree from REV_SERIES_DTL_MSTR into
 * the shared DataSet oDs. Add checks the entered numbers, asks the database for the next internal
 * number, inserts a row and appends the same row to oDs so the tree updates without a reload.
 * Delete runs only when the series has no ORDER_MASTER rows and the selected row holds the highest
 * internal number; it then removes the row from both the database and oDs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Shared;
using System.Reflection;

namespace RevisionManagement
{
	public class frmRevisionSeriesMaster : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnExit;
		private DevExpress.XtraTreeList.TreeList xtlRSM2;
		private DevExpress.XtraTreeList.Columns.TreeListColumn xclRevSeriesId;
		private DevExpress.XtraTreeList.Columns.TreeListColumn xclInternalNo;
		private DevExpress.XtraTreeList.Columns.TreeListColumn xclExternalId;
		private System.Windows.Forms.GroupBox gboRev;
		private System.Windows.Forms.Label lblMajor;
		private System.Windows.Forms.TextBox txtMajor;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label lblHeader;
		private System.Windows.Forms.TextBox txtSeriesName;
		private System.Windows.Forms.Button btnClear;
		/// <summary>
		/// Holds the series rows that the tree is bound to. FillTreelist loads it, and the insert
		/// and delete methods edit its first table to mirror each successful SQL statement.
		/// </summary>
		private DataSet						oDs				= new DataSet();

		private Tools						oTools;
		/// <summary>
		/// Series id used in every query this form builds; it is set once in the constructor.
		/// </summary>
		private int							iRevisionSeriesID;
		private string						sRevisionSeriesName;
		private DevExpress.XtraTreeList.Columns.TreeListColumn xclExternalRevisionMinor;
		private System.Windows.Forms.Label lblMinor;
		private System.Windows.Forms.TextBox txtMinor;
		/// <summary>
		/// When this is 1, Load shows the minor label, text box and column, and Add checks minor
		/// numbers for duplicates. Insertion uses txtMinor only when the value is not 0.
		/// </summary>
		private int iUseMinorSeries = 0;

		#region begin designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmRevisionSeriesMaster));
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.xtlRSM2 = new DevExpress.XtraTreeList.TreeList();
			this.xclRevSeriesId = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.xclInternalNo = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.xclExternalId = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.xclExternalRevisionMinor = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.gboRev = new System.Windows.Forms.GroupBox();
			this.txtMajor = new System.Windows.Forms.TextBox();
			this.lblMajor = new System.Windows.Forms.Label();
			this.txtMinor = new System.Windows.Forms.TextBox();
			this.lblMinor = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblHeader = new System.Windows.Forms.Label();
			this.txtSeriesName = new System.Windows.Forms.TextBox();
			this.btnClear = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.xtlRSM2)).BeginInit();
			this.gboRev.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnDelete
			// 
			resources.ApplyResources(this.btnDelete, "btnDelete");
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnExit
			// 
			resources.ApplyResources(this.btnExit, "btnExit");
			this.btnExit.Name = "btnExit";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// xtlRSM2
			// 
			this.xtlRSM2.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.xclRevSeriesId,
            this.xclInternalNo,
            this.xclExternalId,
            this.xclExternalRevisionMinor});
			resources.ApplyResources(this.xtlRSM2, "xtlRSM2");
			this.xtlRSM2.Name = "xtlRSM2";
			this.xtlRSM2.OptionsBehavior.Editable = false;
			this.xtlRSM2.OptionsMenu.EnableColumnMenu = false;
			this.xtlRSM2.OptionsMenu.EnableFooterMenu = false;
			this.xtlRSM2.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.xtlRSM2.OptionsSelection.MultiSelect = true;
			this.xtlRSM2.OptionsView.ShowFocusedFrame = false;
			this.xtlRSM2.OptionsView.ShowRoot = false;
			this.xtlRSM2.SelectionChanged += new System.EventHandler(this.xtlRSM2_SelectionChanged);
			this.xtlRSM2.Click += new System.EventHandler(this.xtlRSM2_Click);
			// 
			// xclRevSeriesId
			// 
			this.xclRevSeriesId.AppearanceCell.Options.UseTextOptions = true;
			this.xclRevSeriesId.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			resources.ApplyResources(this.xclRevSeriesId, "xclRevSeriesId");
			this.xclRevSeriesId.FieldName = "REV_SERIES_ID";
			this.xclRevSeriesId.Name = "xclRevSeriesId";
			this.xclRevSeriesId.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.xclRevSeriesId.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// xclInternalNo
			// 
			this.xclInternalNo.AppearanceCell.Options.UseTextOptions = true;
			this.xclInternalNo.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			resources.ApplyResources(this.xclInternalNo, "xclInternalNo");
			this.xclInternalNo.FieldName = "INTERNAL_REV_NO";
			this.xclInternalNo.Name = "xclInternalNo";
			this.xclInternalNo.OptionsColumn.AllowEdit = false;
			this.xclInternalNo.OptionsColumn.AllowFocus = false;
			this.xclInternalNo.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.xclInternalNo.OptionsColumn.ReadOnly = true;
			this.xclInternalNo.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// xclExternalId
			// 
			this.xclExternalId.AppearanceCell.Options.UseTextOptions = true;
			this.xclExternalId.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			resources.ApplyResources(this.xclExternalId, "xclExternalId");
			this.xclExternalId.FieldName = "EXTERNAL_REV_NO";
			this.xclExternalId.Name = "xclExternalId";
			this.xclExternalId.OptionsColumn.AllowEdit = false;
			this.xclExternalId.OptionsColumn.AllowFocus = false;
			this.xclExternalId.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.xclExternalId.OptionsColumn.ReadOnly = true;
			this.xclExternalId.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// xclExternalRevisionMinor
			// 
			this.xclExternalRevisionMinor.AppearanceCell.Options.UseTextOptions = true;
			this.xclExternalRevisionMinor.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			resources.ApplyResources(this.xclExternalRevisionMinor, "xclExternalRevisionMinor");
			this.xclExternalRevisionMinor.FieldName = "EXTERNAL_REV_NO_MINOR";
			this.xclExternalRevisionMinor.Name = "xclExternalRevisionMinor";
			this.xclExternalRevisionMinor.OptionsColumn.AllowEdit = false;
			this.xclExternalRevisionMinor.OptionsColumn.AllowFocus = false;
			this.xclExternalRevisionMinor.OptionsColumn.ReadOnly = true;
			this.xclExternalRevisionMinor.OptionsColumn.ShowInCustomizationForm = false;
			// 
			// gboRev
			// 
			this.gboRev.Controls.Add(this.txtMajor);
			this.gboRev.Controls.Add(this.lblMajor);
			resources.ApplyResources(this.gboRev, "gboRev");
			this.gboRev.Name = "gboRev";
			this.gboRev.TabStop = false;
			// 
			// txtMajor
			// 
			resources.ApplyResources(this.txtMajor, "txtMajor");
			this.txtMajor.Name = "txtMajor";
			// 
			// lblMajor
			// 
			resources.ApplyResources(this.lblMajor, "lblMajor");
			this.lblMajor.Name = "lblMajor";
			// 
			// txtMinor
			// 
			resources.ApplyResources(this.txtMinor, "txtMinor");
			this.txtMinor.Name = "txtMinor";
			// 
			// lblMinor
			// 
			resources.ApplyResources(this.lblMinor, "lblMinor");
			this.lblMinor.Name = "lblMinor";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lblHeader);
			this.groupBox1.Controls.Add(this.txtSeriesName);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
			// 
			// lblHeader
			// 
			resources.ApplyResources(this.lblHeader, "lblHeader");
			this.lblHeader.Name = "lblHeader";
			// 
			// txtSeriesName
			// 
			resources.ApplyResources(this.txtSeriesName, "txtSeriesName");
			this.txtSeriesName.Name = "txtSeriesName";
			this.txtSeriesName.ReadOnly = true;
			this.txtSeriesName.TabStop = false;
			// 
			// btnClear
			// 
			resources.ApplyResources(this.btnClear, "btnClear");
			this.btnClear.Name = "btnClear";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// frmRevisionSeriesMaster
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.txtMinor);
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.lblMinor);
			this.Controls.Add(this.gboRev);
			this.Controls.Add(this.xtlRSM2);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnDelete);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmRevisionSeriesMaster";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.frmRevisionSeriesMaster_Load);
			((System.ComponentModel.ISupportInitialize)(this.xtlRSM2)).EndInit();
			this.gboRev.ResumeLayout(false);
			this.gboRev.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The ref arguments are only read into fields. Nothing is written back through them, so
		/// the caller's variables do not change here.
		/// </summary>
		public frmRevisionSeriesMaster(ref Tools roTools, ref int riRevisionSeriesID, ref string rsRevisionSeriesName, int viUseMinorSeries)
		{
			InitializeComponent();
			oTools						= roTools;
			iRevisionSeriesID			= riRevisionSeriesID;
			sRevisionSeriesName			= rsRevisionSeriesName;
			this.iUseMinorSeries = viUseMinorSeries;
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region User Methods

		/// <summary>
		/// Returns the next internal revision number for the series, which is the stored maximum
		/// plus one. If the series has no rows, MAX yields DBNull and the result is 0. For example,
		/// stored numbers 0, 1 and 2 give 3. A failed query returns Tools' non-1 code, and an
		/// exception returns -1, each after a warning. Insertion treats any negative result as a
		/// failure.
		/// </summary>
		public int GetMaxValue()
		{
			int		iReturn   = -1;
			string	sMsg	  = "";
			string[] oQryInfo = new string[1];			
			DataSet oDsGlob		    = new DataSet();
			
			try
			{
				oQryInfo[0] = "*, Select max(INTERNAL_REV_NO) from REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID=" + this.iRevisionSeriesID;
				
				iReturn = oTools.GetData(oTools.Native, oQryInfo, ref oDsGlob, ref sMsg);
				if(iReturn != 1)
				{
					MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					// MAX over zero rows still returns one row holding DBNull, so this check is
					// what makes an empty series start at 0.
					if(oDsGlob.Tables[0].Rows[0][0]== System.DBNull.Value)
					{
						iReturn = 0;
					}
					else
					{
						iReturn = int.Parse(oDsGlob.Tables[0].Rows[0][0].ToString());
						iReturn = iReturn + 1;
					}
				}

			}
			catch(Exception err)
			{
				try
				{oTools.ErrorLog(err.ToString(), err.Message, "", this.Name, "RevisionManagement");}
				catch{}
				MessageBox.Show(err.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			return iReturn;
		}

		/// <summary>
		/// The parameter hides the field of the same name; Load passes this.xtlRSM2. On success it
		/// returns 1 and leaves the tree bound to the default view of oDs' first table, so rows
		/// later added to or removed from that table appear in the tree.
		/// </summary>
		public int FillTreelist(TreeList xtlRSM2)
		{
			int		iReturn   = -1;
			string	sMsg	  = "";
			string[] oQryInfo = new string[1];
			xtlRSM2.ClearNodes();
			try
			{

				// ORDER BY INTERNAL_REV_NO lets new rows, which always get max+1, be appended at
				// the end and still match this order. Insertion relies on that when it selects the
				// last node.
				oQryInfo[0] = "*,Select * from REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID=" + this.iRevisionSeriesID + " ORDER BY INTERNAL_REV_NO";
				
				iReturn = oTools.GetData(oTools.Native, oQryInfo, ref oDs, ref sMsg);
				if(iReturn != 1)
				{
					MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
                  	if (oDs == null || oDs.Tables.Count.Equals(0))
                    {
                        MessageBox.Show(WMsg.MsgManager.GetMessage("M_4083"), oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return iReturn;
                    }
                    xtlRSM2.KeyFieldName = "REV_SERIES_Id";
                    xtlRSM2.DataSource = this.oDs.Tables[0].DefaultView;
                    // The composite key lets fRevisionDetailsDeletion find the local row with
                    // Rows.Find and a two-value array. Without it, Find throws because the table
                    // has no primary key.
                    oDs.Tables[0].PrimaryKey = new DataColumn[]{oDs.Tables[0].Columns["REV_SERIES_ID"],
                                                oDs.Tables[0].Columns["INTERNAL_REV_NO"]};
                    // Binding may select a node by itself. Clearing the selection keeps the text
                    // boxes from being filled before the user picks a row.
                    if (xtlRSM2.Nodes.Count > 0)
                    {
                        xtlRSM2.Selection.Clear();
                    }
				}

			}
			catch(Exception err)
			{
				try
				{oTools.ErrorLog(err.ToString(), err.Message, "", this.Name, "RevisionManagement");}
				catch{}
				MessageBox.Show(err.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				iReturn = -1;
			}

			return iReturn;
		}

		/// <summary>
		/// Inserts one detail row and mirrors it into oDs. It returns 1 on success and -1 on any
		/// failure. The internal number always comes from GetMaxValue and never from user input.
		/// </summary>
		public int fRevisionSeriesDetailsInsertion()
		{
			int		iReturn   = -1;
			int     iMaxValue = 0; 
			
			string	sMsg	  = "";
			string[] sSql     = new string[1];
			string[] sSqlRes  = new string[1];

			try
			{ 
				iMaxValue = GetMaxValue();

				if(iMaxValue < 0) return iReturn;

									
				string value = string.Empty;
				
				// Without a minor series, the minor column still gets a value: the internal number
				// as text. For example, internal number 3 stores "3".
				if(this.iUseMinorSeries == 0)
					value = iMaxValue.ToString();
				else
					value = this.txtMinor.Text;

				// The text values pass through oTools.CompileSQL and Trim before they are placed
				// inside quotes. The locally added row below stores the major text trimmed only,
				// so it can differ from the database value if CompileSQL changes the text.
				sSql[0] = "INSERT INTO REV_SERIES_DTL_MSTR (REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO, EXTERNAL_REV_NO_MINOR) VALUES(" +
					this.iRevisionSeriesID + "," + iMaxValue + ",'" +
					oTools.CompileSQL(txtMajor.Text).Trim() + "', '" + oTools.CompileSQL(value).Trim() + "')";

				if(oTools.ExecuteSQL(oTools.Native, sSql, ref sSqlRes, ref sMsg) != 1)
				{
					MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}								
				else
				{
					// Adding the row to the bound table makes it appear as the tree's last node.
					// AcceptChanges marks it unchanged, since it is already in the database.
					DataRow oDr = oDs.Tables[0].NewRow();
					oDr["REV_SERIES_ID"]   = this.iRevisionSeriesID;
					oDr["INTERNAL_REV_NO"] = iMaxValue;
					oDr["EXTERNAL_REV_NO"] = this.txtMajor.Text.Trim();
                    oDr["EXTERNAL_REV_NO_MINOR"] = value;
					oDs.Tables[0].Rows.Add(oDr);
					oDs.AcceptChanges();
					if(xtlRSM2.Selection.Count > 0)
			        {
				        xtlRSM2.Selection.Clear();
			        }
					// This selection raises SelectionChanged, which copies the new row's values
					// back into the text boxes.
					xtlRSM2.Nodes.LastNode.Selected = true;
					xtlRSM2.MakeNodeVisible(xtlRSM2.Nodes.LastNode);		
				
					txtMajor.Focus();									
					iReturn = 1;
				}					
			}
			catch(Exception err)
			{
				try
				{oTools.ErrorLog(err.ToString(), err.Message, "", this.Name, "RevisionManagement");}
				catch{}
				MessageBox.Show(err.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			return iReturn;
		}
			
		/// <summary>
		/// Counts ORDER_MASTER rows for the whole series, not for one revision, and returns that
		/// count through iCount. It returns -1 after a warning when the query reports -1, and 1
		/// otherwise. On an exception it sets iCount to 1 and returns the query result. If the
		/// query had already returned 1, btnDelete_Click therefore reports the series as in use.
		/// </summary>
		private int CanDelete(int iRvid, ref int iCount)
		{
			string[] sQry = new string[1];
			int iReturn = -1;
			DataSet oDsCount = new DataSet();
			string sMsg = "";
			
			try
			{
                sQry[0] = "*,SELECT COUNT(*) AS ICOUNT FROM      ORDER_MASTER WHERE REV_SERIES_ID =" + iRvid;


                iReturn = oTools.GetData(oTools.Native, sQry, ref oDsCount, ref sMsg);
				if(iReturn == -1)
				{
					MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return iReturn;
				}

				if(iReturn == 1)
				{
                    iCount = Convert.ToInt32(oDsCount.Tables[0].Rows[0]["ICOUNT"].ToString());
				}
			}
			catch(Exception errMsg)
			{
				iCount = 1;
				try
				{oTools.ErrorLog(errMsg.ToString(), errMsg.Message, "", this.Name, "RevisionManagement");}
				catch{}
				return iReturn;
			}

			return 1;
		}
		
		/// <summary>
		/// Returns 1 only when the first selected row's internal number equals the series maximum,
		/// 0 with a warning when it does not, and a non-1 code when the query fails. For example,
		/// with rows 0, 1 and 2, selecting 1 is refused and selecting 2 passes. This keeps internal
		/// numbers contiguous, so GetMaxValue's max+1 never reuses a gap.
		/// </summary>
		public int fMax()
		{
			int		iReturn    = -1;
			int     iMaxValue  =  0; 
			int     iSelectedRevNo  =  0;
			string	sMsg	  = string.Empty;
			DataSet oDsMax		    = new DataSet();
			string[] oQryInfo = new string[1];

			try
			{
				// Only the first selected node is checked, even though the tree allows multiple
				// selection. Delete likewise acts on that node alone.
				iSelectedRevNo = System.Convert.ToInt32(this.xtlRSM2.Selection[0]["INTERNAL_REV_NO"].ToString());

				oQryInfo[0] = "*,SELECT MAX(INTERNAL_REV_NO) FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID=" + System.Convert.ToInt32(this.xtlRSM2.Selection[0]["REV_SERIES_ID"].ToString());

				iReturn = oTools.GetData(oTools.Native, oQryInfo, ref oDsMax, ref sMsg);
				if(iReturn != 1)
				{
					MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return iReturn;
				}
				else
				{	
					if(oDsMax.Tables[0].Rows.Count > 0)
					{
						iMaxValue = System.Convert.ToInt32(oDsMax.Tables[0].Rows[0][0].ToString());
					}
				
					if(iMaxValue!=iSelectedRevNo)
					{
						iReturn = 0;
						MessageBox.Show(WMsg.MsgManager.GetMessage("M_4636") + iSelectedRevNo + " is not the maximum", oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return iReturn;
					}
				}

			}
			catch(Exception err)
			{
				try
				{oTools.ErrorLog(err.ToString(), err.Message, "", this.Name, "RevisionManagement");}
				catch{}
				MessageBox.Show(err.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return iReturn;
			}

			iReturn = 1; 
		
			return iReturn;
		
		}

		/// <summary>
		/// Deletes the first selected row by its series id and internal number, then removes the
		/// matching row from oDs so the tree drops the node. It returns 1 on success, and the SQL
		/// result code or -1 on failure.
		/// </summary>
		public int fRevisionDetailsDeletion()
		{
			int		iReturn   = -1;
			
			string	sMsg	  = "";
			string[] sSqlRes  = new string[1];
			string[] sSql     = new string[1];
			object[] varsKey = new object[2];
			
			try
			{
				
				sSql[0] = "DELETE FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID=" + System.Convert.ToInt32(this.xtlRSM2.Selection[0]["REV_SERIES_ID"].ToString()) + " AND INTERNAL_REV_NO=" + System.Convert.ToInt32(this.xtlRSM2.Selection[0]["INTERNAL_REV_NO"].ToString());
				
				iReturn = oTools.ExecuteSQL(oTools.Native, sSql, ref sSqlRes, ref sMsg);

				if(iReturn != 1)
				{
					MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return iReturn;
				}
				else
				{
					// The key is read from the node before the row is removed. Find needs the
					// primary key set in FillTreelist.
					varsKey[0] = this.xtlRSM2.Selection[0].GetValue("REV_SERIES_ID");
					varsKey[1] = this.xtlRSM2.Selection[0].GetValue("INTERNAL_REV_NO");
					
					DataRow oDrV = oDs.Tables[0].Rows.Find(varsKey);
					oDs.Tables[0].Rows.Remove(oDrV);
					oDs.AcceptChanges();
				}	
			}
			catch(Exception err)
			{
				try
				{oTools.ErrorLog(err.ToString(), err.Message, "", this.Name, "RevisionManagement");}
				catch{}
				MessageBox.Show(err.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return iReturn;
			}

			iReturn = 1;
			return iReturn;
		}
		#endregion

		#region Event Methods

		/// <summary>
		/// Exceptions anywhere here are swallowed by the empty catch, so the form still opens. A
		/// failure part-way can leave the wait cursor or the status message in place.
		/// </summary>
		private void frmRevisionSeriesMaster_Load(object sender, System.EventArgs e)
		{
			try
			{
				oTools.Msg("Initilising...");
				Cursor.Current				= Cursors.WaitCursor;	
				WidowsXP.XPVisualize(this);
				this.txtSeriesName.Text = sRevisionSeriesName;
				this.txtMajor.Text = "";
				//enable or disable minor
				bool bUseMinor = this.iUseMinorSeries == 1;
				this.lblMinor.Visible = bUseMinor;
				this.txtMinor.Visible = bUseMinor;

				if(!bUseMinor)
				{
					this.lblMajor.Text = "External Revison Number: *";
					
					// A VisibleIndex of -1 hides the minor column without removing it, so the tree
					// can still read and bind the field.
					xclExternalRevisionMinor.VisibleIndex = -1;
					xclExternalId.Caption = "External Revision Series";
				}
				
				// ClearUI runs after the fill to blank the text boxes and drop any selection that
				// binding left in place.
				FillTreelist(this.xtlRSM2);
                ClearUI();
				oTools.Msg();
				Cursor.Current								= Cursors.Default;


				//Variable management setup
				Shared.CWEIManager oMan		= new Shared.CWEIManager(ref oTools);
				object oParent				= this;
				string sErrMsg				= string.Empty;
				// The result of Initialise is not acted on. A non-1 result leaves the form working
				// without that setup.
				if(oMan.Initialise(Assembly.GetExecutingAssembly().ManifestModule.Name, this.Name, ref oParent, ref sErrMsg) != 1)
				{
				}
			}
			catch
			{
			}
		}		

		/// <summary>
		/// Validates before inserting. The major number must not be empty after CompileSQL, and it
		/// must not exactly match an existing EXTERNAL_REV_NO. With a minor series, the minor text
		/// must not match an existing EXTERNAL_REV_NO_MINOR. The checks compare the untrimmed text
		/// with string.Equals, which is case-sensitive. Only the first duplicate found is reported.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			oTools.Msg("Saving class details...");
			Cursor.Current = Cursors.WaitCursor;

            if (this.oTools.CompileSQL(this.txtMajor.Text) == "")
            {
                MessageBox.Show(WMsg.MsgManager.GetMessage("M_2974"), oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.txtMajor.Focus();
                // check if major revision number is duplicated
            }
            else
            {
                try
                {
                    bool bDuplicate = false;
                    // Only top-level nodes are scanned. This covers every row because ShowRoot is
                    // off and the list has no hierarchy.
                    foreach (TreeListNode oNode in this.xtlRSM2.Nodes)
                    {
                        if (this.txtMajor.Text.Equals(oNode["EXTERNAL_REV_NO"].ToString()))
                        {
                            MessageBox.Show(WMsg.MsgManager.GetMessage("M_1107"), oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            this.txtMajor.Focus();
                            bDuplicate = true;
                            break;
                        }

                    }
                    if (!bDuplicate && iUseMinorSeries == 1)
                    {
                        foreach (TreeListNode oNode in this.xtlRSM2.Nodes)
                        {
                            if (this.txtMinor.Text.Equals(oNode["EXTERNAL_REV_NO_MINOR"].ToString()))
                            {
                                MessageBox.Show(WMsg.MsgManager.GetMessage("M_1106"), oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                this.txtMinor.Focus();
                                bDuplicate = true;
                                break;
                            }
                        }
                    }

                    if (!bDuplicate)
                    {
                        fRevisionSeriesDetailsInsertion();
                    }
                }
                catch(Exception err)
                {
                    try
                {oTools.ErrorLog(err.ToString(), err.Message, "", this.Name, "RevisionManagement");}
                catch{}
                    MessageBox.Show(err.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
			oTools.Msg();
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Copies the first selected row into the text boxes. A selection that becomes empty leaves
		/// the boxes unchanged; ClearUI handles blanking.
		/// </summary>
		private void xtlRSM2_SelectionChanged(object sender, System.EventArgs e)
		{
			try
			{		
				if(this.xtlRSM2.Selection.Count > 0)
				{
                    txtMajor.Text = this.xtlRSM2.Selection[0]["EXTERNAL_REV_NO"].ToString();
                    txtMinor.Text = this.xtlRSM2.Selection[0]["EXTERNAL_REV_NO_MINOR"].ToString();
				}
			}
			catch
			{
			}
		}

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			this.Close();		
		}		

		/// <summary>
		/// Each guard shows one message and stops. The order is: the tree is empty, nothing is
		/// selected, the user does not confirm (Cancel is the default button), the series has
		/// orders, and the row is not the maximum.
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			int iReturn = 0;
			int iCount = 0;

			oTools.Msg("deleting data...");
			Cursor.Current = Cursors.WaitCursor;
			
			if(xtlRSM2.Nodes.Count ==0)
			{
				MessageBox.Show(WMsg.MsgManager.GetMessage("M_3165"), oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else if(this.xtlRSM2.Selection.Count == 0)
			{
				MessageBox.Show(WMsg.MsgManager.GetMessage("M_7717"), oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
            else if (!this.xtlRSM2.Selection[0].Equals("")
                && MessageBox.Show(WMsg.MsgManager.GetMessage("M_273"), oTools.ApplicationName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK)
            {
				try
				{
					iReturn = CanDelete(System.Convert.ToInt32(this.xtlRSM2.Selection[0]["REV_SERIES_ID"].ToString()), ref iCount);
					// The deletion is blocked when the count is positive. That includes the case
					// where CanDelete hit an exception and forced iCount to 1.
					if(iReturn > 0 && iCount > 0)
					{
						MessageBox.Show(WMsg.MsgManager.GetMessage("M_7902"), oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					else if(iReturn > 0)
					{
						//To check that only the maximum internal revision can be deleted
						iReturn = fMax();
					
						if(iReturn == 1)
						{
							// The deletion result is not checked before clearing. The boxes and
							// selection are blanked either way.
							fRevisionDetailsDeletion();
							btnClear_Click(sender, e);
						}
					}
				}
				catch(Exception err)
				{
					try
					{oTools.ErrorLog(err.ToString(), err.Message, "", this.Name, "RevisionManagement");}
					catch{}
					MessageBox.Show(err.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
            }
			
			oTools.Msg();
			Cursor.Current = Cursors.Default;							
		}

		#endregion

		private void btnClear_Click(object sender, System.EventArgs e)
		{
			ClearUI();
		}

		/// <summary>
		/// Reuses the selection handler so a click refills the text boxes even when the selection
		/// itself does not change, such as after ClearUI blanked them.
		/// </summary>
		private void xtlRSM2_Click(object sender, System.EventArgs e)
		{
			
			xtlRSM2_SelectionChanged(sender,e);
		}

        /// <summary>
        /// Leaves oDs and the tree contents unchanged. Only the entry boxes and the selection are
        /// reset.
        /// </summary>
        private void ClearUI()
        {
            txtMajor.Text = string.Empty;
            txtMinor.Text = string.Empty;
            if (this.xtlRSM2.Selection.Count > 0)
            {
                xtlRSM2.Selection.Clear();
            }
        }

		private void groupBox1_Enter(object sender, System.EventArgs e)
		{
			
		}

	}
}
