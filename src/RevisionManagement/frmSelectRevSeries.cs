/*
 * Shows revision series header rows of one series type in a read-only tree list and copies the
 * rows the user picks into the public DataSet coDs before hiding the form. The Load handler runs
 * GetRevSeries, which fills oDsRevSeries through Shared.Tools and sets REV_SERIES_ID as the
 * table's primary key. SelectRevSeries and the mouse-up handler depend on that key to find the row
 * for each selected node. The Select button and a double-click in the list both go through
 * SelectRevSeries. The link label opens the series detail for the first selected row. Because the
 * form hides instead of closing, the caller can still read coDs afterwards.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using WMsg;

namespace RevisionManagement
{
	// ---------------------------------------------------------
	/// <summary>
	/// CLASS	: frmSelectRevSeries
	/// </summary>
	// ---------------------------------------------------------
	public class frmSelectRevSeries : System.Windows.Forms.Form 
	{
		#region Declaration

        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.LinkLabel llblSeriesDefinition;

        /// <summary>
        /// Shared tools object passed in by the caller; it is used for data access, status
        /// messages, error logging and the application name.
        /// </summary>
        private Shared.Tools oTools;		
		/// <summary>
		/// Last mouse-down arguments; xtlRevSeries_MouseUp reads its position and click count
		/// instead of its own arguments.
		/// </summary>
		private System.Windows.Forms.MouseEventArgs oMEA;
        private DevExpress.XtraTreeList.TreeList xtlRevSeries;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcRevSeries;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcRevDes;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcUserMinor;
        private DevExpress.XtraTreeList.Columns.TreeListColumn BOm_rev_series;
        private DevExpress.XtraTreeList.Columns.TreeListColumn DOC_REV_SERIES;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ricIsMinor;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ripIsPart_BOM;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ricDoc;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcPrjctRevSeries;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ricPrjct;
        /// <summary>
        /// Chooses the filter in GetRevSeries: BOMSeries, ProjectSeries, or any other value, which
        /// loads document series.
        /// </summary>
        private WBizLogics.CEnum.RevisionSeries eRevSeriesType;
        /// <summary>
        /// Result for the caller: a copy of oDsRevSeries's schema that holds only the selected
        /// rows. It is assigned only when a selection is confirmed.
        /// </summary>
        public DataSet coDs;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Source data filled by GetRevSeries; its first table is both the tree's data source and
        /// the lookup table for selection.
        /// </summary>
        private DataSet oDsRevSeries = null;

		#endregion


		#region Constructor and Destructor
		// ---------------------------------------------------------
		/// <summary>
		/// FUNCTION	: frmSelectRevSeries
		/// 
		/// PURPOSE		: Constructor 
		/// </summary>
		// --------------------------------------------------------- 
		public frmSelectRevSeries()
		{
			InitializeComponent();
		}
        /// <summary>
        /// The caller's Tools instance is kept for every data and message call; eRevSeriesType
        /// keeps its default value here.
        /// </summary>
        public frmSelectRevSeries(ref Shared.Tools roTools)
        {
            InitializeComponent();
            oTools = roTools;
        }
        public frmSelectRevSeries(ref Shared.Tools roTools,WBizLogics.CEnum.RevisionSeries eRevSeries)
        {
            InitializeComponent();
            oTools = roTools;
            eRevSeriesType = eRevSeries;
        }
        #endregion


        #region Initialize Component
        /// <summary>
        /// The tree columns bind by FieldName to the query's REV_SERIES_ID, DESCR, USE_MINOR,
        /// IS_BOM_SERIES, IS_DOC_SERIES and IS_PROJECT_SERIES columns. Each check editor maps 1 to
        /// checked and 0 to unchecked, so those flags show as ticks.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSelectRevSeries));
            this.btnExit = new System.Windows.Forms.Button();
            this.btnSelect = new System.Windows.Forms.Button();
            this.llblSeriesDefinition = new System.Windows.Forms.LinkLabel();
            this.xtlRevSeries = new DevExpress.XtraTreeList.TreeList();
            this.tlcRevSeries = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcRevDes = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcUserMinor = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.ricIsMinor = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.BOm_rev_series = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.ripIsPart_BOM = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.DOC_REV_SERIES = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.ricDoc = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.tlcPrjctRevSeries = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.ricPrjct = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.xtlRevSeries)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ricIsMinor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ripIsPart_BOM)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ricDoc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ricPrjct)).BeginInit();
            this.SuspendLayout();
            // 
            // btnExit
            // 
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.Name = "btnExit";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnSelect
            // 
            resources.ApplyResources(this.btnSelect, "btnSelect");
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // llblSeriesDefinition
            // 
            resources.ApplyResources(this.llblSeriesDefinition, "llblSeriesDefinition");
            this.llblSeriesDefinition.Name = "llblSeriesDefinition";
            this.llblSeriesDefinition.TabStop = true;
            this.llblSeriesDefinition.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llblSeriesDefinition_LinkClicked);
            // 
            // xtlRevSeries
            // 
            this.xtlRevSeries.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcRevSeries,
            this.tlcRevDes,
            this.tlcUserMinor,
            this.BOm_rev_series,
            this.DOC_REV_SERIES,
            this.tlcPrjctRevSeries});
            resources.ApplyResources(this.xtlRevSeries, "xtlRevSeries");
            this.xtlRevSeries.Name = "xtlRevSeries";
            this.xtlRevSeries.OptionsBehavior.Editable = false;
            this.xtlRevSeries.OptionsMenu.EnableColumnMenu = false;
            this.xtlRevSeries.OptionsMenu.EnableFooterMenu = false;
            this.xtlRevSeries.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.xtlRevSeries.OptionsView.ShowRoot = false;
            this.xtlRevSeries.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.ricIsMinor,
            this.ripIsPart_BOM,
            this.ricDoc,
            this.ricPrjct});
            this.xtlRevSeries.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.xtlRevSeries_MouseDoubleClick);
            // 
            // tlcRevSeries
            // 
            resources.ApplyResources(this.tlcRevSeries, "tlcRevSeries");
            this.tlcRevSeries.FieldName = "REV_SERIES_ID";
            this.tlcRevSeries.Name = "tlcRevSeries";
            this.tlcRevSeries.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcRevSeries.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // tlcRevDes
            // 
            resources.ApplyResources(this.tlcRevDes, "tlcRevDes");
            this.tlcRevDes.FieldName = "DESCR";
            this.tlcRevDes.Name = "tlcRevDes";
            this.tlcRevDes.OptionsColumn.AllowEdit = false;
            this.tlcRevDes.OptionsColumn.AllowFocus = false;
            this.tlcRevDes.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcRevDes.OptionsColumn.ReadOnly = true;
            this.tlcRevDes.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // tlcUserMinor
            // 
            resources.ApplyResources(this.tlcUserMinor, "tlcUserMinor");
            this.tlcUserMinor.ColumnEdit = this.ricIsMinor;
            this.tlcUserMinor.FieldName = "USE_MINOR";
            this.tlcUserMinor.Name = "tlcUserMinor";
            this.tlcUserMinor.OptionsColumn.AllowEdit = false;
            this.tlcUserMinor.OptionsColumn.AllowFocus = false;
            this.tlcUserMinor.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcUserMinor.OptionsColumn.ReadOnly = true;
            this.tlcUserMinor.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // ricIsMinor
            // 
            resources.ApplyResources(this.ricIsMinor, "ricIsMinor");
            this.ricIsMinor.Name = "ricIsMinor";
            this.ricIsMinor.ValueChecked = 1;
            this.ricIsMinor.ValueUnchecked = 0;
            // 
            // BOm_rev_series
            // 
            resources.ApplyResources(this.BOm_rev_series, "BOm_rev_series");
            this.BOm_rev_series.ColumnEdit = this.ripIsPart_BOM;
            this.BOm_rev_series.FieldName = "IS_BOM_SERIES";
            this.BOm_rev_series.Name = "BOm_rev_series";
            this.BOm_rev_series.OptionsColumn.AllowEdit = false;
            this.BOm_rev_series.OptionsColumn.AllowFocus = false;
            this.BOm_rev_series.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.BOm_rev_series.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // ripIsPart_BOM
            // 
            resources.ApplyResources(this.ripIsPart_BOM, "ripIsPart_BOM");
            this.ripIsPart_BOM.Name = "ripIsPart_BOM";
            this.ripIsPart_BOM.ValueChecked = 1;
            this.ripIsPart_BOM.ValueUnchecked = 0;
            // 
            // DOC_REV_SERIES
            // 
            resources.ApplyResources(this.DOC_REV_SERIES, "DOC_REV_SERIES");
            this.DOC_REV_SERIES.ColumnEdit = this.ricDoc;
            this.DOC_REV_SERIES.FieldName = "IS_DOC_SERIES";
            this.DOC_REV_SERIES.Name = "DOC_REV_SERIES";
            this.DOC_REV_SERIES.OptionsColumn.AllowEdit = false;
            this.DOC_REV_SERIES.OptionsColumn.AllowFocus = false;
            this.DOC_REV_SERIES.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.DOC_REV_SERIES.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // ricDoc
            // 
            resources.ApplyResources(this.ricDoc, "ricDoc");
            this.ricDoc.Name = "ricDoc";
            this.ricDoc.ValueChecked = 1;
            this.ricDoc.ValueUnchecked = 0;
            // 
            // tlcPrjctRevSeries
            // 
            resources.ApplyResources(this.tlcPrjctRevSeries, "tlcPrjctRevSeries");
            this.tlcPrjctRevSeries.ColumnEdit = this.ricPrjct;
            this.tlcPrjctRevSeries.FieldName = "IS_PROJECT_SERIES";
            this.tlcPrjctRevSeries.Name = "tlcPrjctRevSeries";
            this.tlcPrjctRevSeries.OptionsColumn.AllowEdit = false;
            // 
            // ricPrjct
            // 
            resources.ApplyResources(this.ricPrjct, "ricPrjct");
            this.ricPrjct.Name = "ricPrjct";
            this.ricPrjct.ValueChecked = 1;
            this.ricPrjct.ValueUnchecked = 0;
            // 
            // frmSelectRevSeries
            // 
            this.AcceptButton = this.btnSelect;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnExit;
            this.Controls.Add(this.llblSeriesDefinition);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.xtlRevSeries);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSelectRevSeries";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmSelectRevSeries_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmSelectRevSeries_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.xtlRevSeries)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ricIsMinor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ripIsPart_BOM)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ricDoc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ricPrjct)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

		#region Methods


        // ---------------------------------------------------------
        /// <summary>
        /// FUNCTION	: GetRevSeries
        /// 
        /// PURPOSE		: Get Revision Series Data
        /// </summary>
        // ---------------------------------------------------------
        private void GetRevSeries()
        {
            // GetData reports success as 1; any other value is treated as failure, and sMsg holds
            // the text to show.
            int iRetVal = -1;
            string sMsg = "";
            string[] sQuery = new string[1];            

            // The status text and wait cursor are reset after the try/catch, so they are restored
            // on both the success and the error path.
            oTools.Msg("Searching...");
            Cursor.Current = Cursors.WaitCursor;
            
            try
            {               
                

                // A VisibleIndex of -1 hides the BOM column. It is hidden when either
                // IntegratePart or IntegrateBOM is 0.
                if (oTools.IntegratePart == 0)
                    BOm_rev_series.VisibleIndex = -1;


                if (oTools.IntegrateBOM == 0)
                    BOm_rev_series.VisibleIndex = -1;

               //Search only for BOM Series
                if (eRevSeriesType == WBizLogics.CEnum.RevisionSeries.BOMSeries)
                {
                     // Every branch keeps only headers that have at least one row in
                     // REV_SERIES_DTL_MSTR and orders them by DESCR. The branches differ only in
                     // which IS_*_SERIES flag must equal 1.
                     sQuery[0] = "*, SELECT * FROM REV_SERIES_HDR_MST " +
                                    "  WHERE REV_SERIES_ID IN (" +
                                    "   SELECT DISTINCT REV_SERIES_ID FROM REV_SERIES_DTL_MSTR)" +
                                    "  AND IS_BOM_SERIES = 1 " +
                                    " ORDER BY DESCR ";
                }
                else if (eRevSeriesType == WBizLogics.CEnum.RevisionSeries.ProjectSeries)
                {
                    sQuery[0] = "*, SELECT * FROM REV_SERIES_HDR_MST" +
                        " Where IS_PROJECT_SERIES=1 " +
                         " and REV_SERIES_ID IN " +
                        "( SELECT DISTINCT REV_SERIES_ID FROM REV_SERIES_DTL_MSTR) " +
                        " ORDER BY DESCR";

                }
               else
                {
                    sQuery[0] = "*, SELECT * FROM REV_SERIES_HDR_MST" +
                        " Where IS_DOC_SERIES=1 " +
                        " and REV_SERIES_ID IN " +
                        "( SELECT DISTINCT REV_SERIES_ID FROM REV_SERIES_DTL_MSTR) " +
                        " ORDER BY DESCR";
                }
                // oDsRevSeries is passed by ref, so GetData supplies the dataset that the tree is
                // then bound to.
                iRetVal = oTools.GetData(oTools.Native, sQuery, ref oDsRevSeries, ref sMsg);
             
             
               
                
                if (iRetVal != 1)
                {
                    MessageBox.Show(sMsg, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    this.xtlRevSeries.DataSource = oDsRevSeries.Tables[0];
                    this.xtlRevSeries.KeyFieldName = "REV_SERIES_ID";
                    // The primary key lets Rows.Find locate a row by REV_SERIES_ID;
                    // DataRowCollection.Find throws when the table has no primary key.
                    oDsRevSeries.Tables[0].PrimaryKey = new DataColumn[] { oDsRevSeries.Tables[0].Columns["REV_SERIES_ID"] };

                    // Focuses and selects the first row, so Enter (the AcceptButton) can confirm a
                    // choice right away; an empty result leaves nothing selected.
                    if (this.xtlRevSeries.Nodes.Count > 0)
                    {
                        this.xtlRevSeries.FocusedNode = this.xtlRevSeries.Nodes.FirstNode;
                        this.xtlRevSeries.Nodes.FirstNode.Selected = true;
                    }
                }
            }
            catch (Exception excep)
            {
                // The inner try stops a logging failure from preventing the warning box.
                try
                {
                    oTools.ErrorLog(excep.ToString(), excep.Message, "", this.Name, "RevisionManagement");
                }
                catch
                {
                }
                MessageBox.Show(excep.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            oTools.Msg();
            Cursor.Current = Cursors.Default;
        }


        // ---------------------------------------------------------
        /// <summary>
        /// FUNCTION	: SelectRevSeries
        /// 
        /// PURPOSE		: Select Revision Series Data
        /// </summary>
        // ---------------------------------------------------------
        private void SelectRevSeries()
        {
            DevExpress.XtraTreeList.Nodes.TreeListNode oTrlstNode;
            DataRow oDr;

            try
            {
                // With nothing selected, the method shows a message and returns without touching
                // coDs or hiding the form.
                if (this.xtlRevSeries.Selection.Count == 0)
                {
                    MessageBox.Show(MsgManager.GetMessage("M_3325"), oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                else
                {
                    // Clone copies the table schema, including the primary key, but no rows; each
                    // pick replaces any earlier coDs.
                    this.coDs = oDsRevSeries.Clone();
                    foreach (object c in this.xtlRevSeries.Selection)
                    {
                        oTrlstNode = (DevExpress.XtraTreeList.Nodes.TreeListNode)c;
                        // Each selected node's REV_SERIES_ID is used as the key. Nodes without a
                        // matching row are skipped, so coDs can hold fewer rows than the
                        // selection.
                        oDr = oDsRevSeries.Tables[0].Rows.Find(oTrlstNode["REV_SERIES_ID"].ToString());
                        if (oDr == null)
                        {
                            continue;
                        }

                        // ImportRow copies the row's values and state into the result table; the
                        // source row stays in oDsRevSeries.
                        this.coDs.Tables[0].ImportRow(oDr);
                        
                    }

                    // Sets every imported row to Unchanged, so the caller receives plain rows with
                    // no pending changes.
                    this.coDs.AcceptChanges();
                    // Hiding instead of closing keeps the form instance, and with it coDs,
                    // available to the caller.
                    this.Hide();
                }
            }
            catch (Exception excep)
            {
                try
                {
                    oTools.ErrorLog(excep.ToString(), excep.Message, "", this.Name, "RevisionManagement");
                }
                catch
                {
                }
                MessageBox.Show(excep.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }


        #endregion


        #region Dispose
        protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		

		#region Events
		// ---------------------------------------------------------
		/// <summary>
		/// EVENT		: frmSelectRevSeries_Load
		/// 
		/// PURPOSE		: Call GetRevSeries fucntion
		/// </summary>
		// ---------------------------------------------------------
		private void frmSelectRevSeries_Load(object sender, System.EventArgs e)
		{

			// GetRevSeries reports its own errors. The empty catch drops any other failure here,
			// including one from the CWEIManager setup.
			try
			{
				oTools.Msg();
				Cursor.Current = Cursors.Default;
				GetRevSeries();

                Shared.CWEIManager oCWEI = null;
                object oTemp = null;

                oCWEI = new Shared.CWEIManager(ref oTools);
                oTemp = this;

                string sMsg = string.Empty;

                // Passes the executing module's file name, the form name and the form itself to
                // CWEIManager.Initialise.
                oCWEI.Initialise(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.Name, this.Name, ref oTemp, ref sMsg);


            }
            catch
            {
                
            }
            
		}

        // ---------------------------------------------------------
        /// <summary>
        /// EVENT		: btnSelect_Click
        /// 
        /// PURPOSE		: Call SelectRevSeries function
        /// </summary>
        // ---------------------------------------------------------
        private void btnSelect_Click(object sender, System.EventArgs e)
        {
            try
            {
                // This empty-selection check uses a different message code from the one inside
                // SelectRevSeries, so this one is shown for the button.
                if (this.xtlRevSeries.Selection.Count == 0)
                {
                    MessageBox.Show(MsgManager.GetMessage("M_7717"), oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                else
                {
                    SelectRevSeries();
                    // SelectRevSeries catches its own exceptions, so this Hide also runs when
                    // building coDs failed part-way.
                    this.Hide();
                }
            }
            catch (Exception excep)
            {
                try
                {
                    oTools.ErrorLog(excep.ToString(), excep.Message, "", this.Name, "RevisionManagement");
                }
                catch
                {
                }
                MessageBox.Show(excep.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }


        }

        // ---------------------------------------------------------
        /// <summary>
        /// EVENT		: btnExit_Click
        /// 
        /// PURPOSE		: Close the form
        /// </summary>
        // ---------------------------------------------------------
        private void btnExit_Click(object sender, System.EventArgs e)
        {

            // Hides without setting coDs. The button's DialogResult is Cancel, so a caller using
            // ShowDialog receives Cancel.
            this.Hide();
        }

        private void xtlRevSeries_MouseDown(object sender, MouseEventArgs e)
        {
            oMEA = e;
        }

        // ---------------------------------------------------------
        /// <summary>
        /// EVENT		: xtlRevSeries_MouseUp
        /// 
        /// PURPOSE		: Select Revision Series on Double Click
        /// 
        /// PARAMETERS	: MouseEventArgs
        /// </summary>
        // ---------------------------------------------------------
        private void xtlRevSeries_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // The hit test uses the stored mouse-down point and click count. Only a second
                // click that lands on a cell builds coDs.
                Point oPoint = new Point(oMEA.X, oMEA.Y);
                DevExpress.XtraTreeList.TreeListHitInfo oHit = this.xtlRevSeries.CalcHitInfo(oPoint);
                if (oHit.HitInfoType == DevExpress.XtraTreeList.HitInfoType.Cell && oMEA.Clicks == 2)
                {
                    if (this.xtlRevSeries.Selection.Count > 0)
                    {
                        try
                        {

                            // Builds coDs the same way as SelectRevSeries: it clones the schema,
                            // finds each selected node's row by key, imports it and accepts
                            // changes.
                            this.coDs = oDsRevSeries.Clone();
                            DevExpress.XtraTreeList.Nodes.TreeListNode oTrlstNode;
                            DataRow oDr;
                            foreach (object c in this.xtlRevSeries.Selection)
                            {
                                oTrlstNode = (DevExpress.XtraTreeList.Nodes.TreeListNode)c;
                                oDr = oDsRevSeries.Tables[0].Rows.Find(oTrlstNode["REV_SERIES_ID"].ToString());
                                if (oDr == null)
                                {
                                    continue;
                                }
                                this.coDs.Tables[0].ImportRow(oDr);
                            }
                            this.coDs.AcceptChanges();
                            this.Hide();
                        }
                        catch (Exception excep)
                        {
                            try
                            {
                                oTools.ErrorLog(excep.ToString(), excep.Message, "", this.Name, "RevisionManagement");
                            }
                            catch
                            {
                            }
                            MessageBox.Show(excep.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }

                    }
                }
            }
            catch { }
        }

        private void xtlRevSeries_Click(object sender, EventArgs e)
        {

        }

        private void xtlRevSeries_SelectionChanged(object sender, EventArgs e)
        {

        }

        private void llblSeriesDefinition_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            int iRevSeries = 0;
            int iIsMinor = 0;
            // An empty list or an empty selection leaves nothing to show, so the handler returns
            // quietly.
            if (this.xtlRevSeries.Nodes.Count == 0)
            {

                return;
            }

            if (this.xtlRevSeries.Selection.Count == 0)
            {
              
                return;
            }
            try
            {
                // Only the first selected row is used; its REV_SERIES_ID and USE_MINOR values are
                // converted through strings to integers for the detail form.
                iRevSeries = System.Convert.ToInt32(this.xtlRevSeries.Selection[0].GetValue("REV_SERIES_ID").ToString());
                iIsMinor = System.Convert.ToInt32(this.xtlRevSeries.Selection[0].GetValue("USE_MINOR").ToString());
                frmShowRevisionSeries oShowRevisionSeries = new frmShowRevisionSeries(iRevSeries, iIsMinor, ref oTools);
                // Offsets the detail form 75 pixels down and right; with this form at Top 100,
                // Left 200 it opens at Top 175, Left 275.
                oShowRevisionSeries.Top = this.Top + 75;
                oShowRevisionSeries.Left = this.Left + 75;
                // The detail form is modal and is disposed as soon as it closes.
                oShowRevisionSeries.ShowDialog();
                oShowRevisionSeries.Dispose();
            }
            catch (Exception excep)
            {
                try
                {
                    oTools.ErrorLog(excep.ToString(), excep.Message, "", this.Name, "RevisionManagement");
                }
                catch
                {
                }
                MessageBox.Show(excep.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void frmSelectRevSeries_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see Escape first; here Escape closes the form rather than
            // hiding it, and coDs is left as it was.
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Wired to the tree's MouseDoubleClick in InitializeComponent; it follows the same path as
        /// the Select button.
        /// </summary>
        private void xtlRevSeries_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (this.xtlRevSeries.Selection.Count == 0)
                {
                    MessageBox.Show(MsgManager.GetMessage("M_7717"), oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                else
                {
                    SelectRevSeries();
                    this.Hide();
                }
            }
            catch (Exception excep)
            {
                try
                {
                    oTools.ErrorLog(excep.ToString(), excep.Message, "", this.Name, "RevisionManagement");
                }
                catch
                {
                }
                MessageBox.Show(excep.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

      #endregion
    }
}
