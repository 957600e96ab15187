/*
 * Lists revision series rows in a DevExpress tree list and lets the user pick some, handing the
 * picks back through the public oDsRev DataSet once the form closes. The constructor used sets the
 * mode: one lists a single series by ID, the other carries report and single-pick flags plus order
 * IDs to query by. Load runs GetRevSeriesExternal, which fills oDsTemp and binds its first table,
 * then sets column and button visibility. SelectSeries, reached by the Select button or a
 * double-click, copies the chosen rows into oDsRev and closes. oDsTemp is shared by loading, the
 * check editor and selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Shared;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;

namespace RevisionManagement
{
    public class frmShowRevisionSeries : Form
    {
        Tools oTools;
        private System.Windows.Forms.Label label1;
        private DevExpress.XtraTreeList.TreeList xtlExtRev;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcseriesId;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcExtRev;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcInternal;
        private System.Windows.Forms.Button btnExit;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcDummyKey;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcExtRevMinor;
        private DevExpress.XtraTreeList.Columns.TreeListColumn tlcICHK;
        private System.Windows.Forms.Button btnSelect;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repICHK;
        /// <summary>
        /// Used only by the query for the plain listing mode, where neither bFormReport nor
        /// IsSingle is set.
        /// </summary>
        int iRevisionSeriesID = 0;
        /// <summary>
        /// Zero hides the minor revision column on load.
        /// </summary>
        int iUseMinorRevision = 0;
        /// <summary>
        /// Report mode shows the check column and Select button and pre-checks rows named in
        /// sSelectedID.
        /// </summary>
        bool bFormReport = false;
        bool IsSingle = false;
        /// <summary>
        /// Dropped as is into an "EXTERNAL_REV_NO IN (...)" row filter; empty means no row is
        /// pre-checked.
        /// </summary>
        private string sSelectedID = string.Empty;
        /// <summary>
        /// Dropped as is into the ORDER_ID IN (...) clause of the report and single-pick queries.
        /// </summary>
        private string sProjectID = string.Empty;

        /// <summary>
        /// Rows loaded by GetRevSeriesExternal; its first table's view is bound to the tree list,
        /// so check edits land here.
        /// </summary>
        DataSet oDsTemp = null;
        /// <summary>
        /// Result read by the caller after closing; stays null until SelectSeries runs.
        /// </summary>
        public DataSet oDsRev = null;

        private System.ComponentModel.IContainer components = null;

        
        public frmShowRevisionSeries()
            
        {
            InitializeComponent();
        }

        public frmShowRevisionSeries(
                                        int viRevisionSeriesID
                                       , int viUseMinorRevision
                                       ,ref Tools roTools)
        {
            InitializeComponent();
            this.oTools = roTools;
            this.iRevisionSeriesID = viRevisionSeriesID;
            this.iUseMinorRevision = viUseMinorRevision;
        }

        /// <summary>
        /// The ref string is copied into sSelectedID; the form never writes back to rsSelectedID.
        /// </summary>
        public frmShowRevisionSeries(ref Tools roTools
                                     , ref string rsSelectedID
                                     , bool rbFormReport
                                     , string rsProjectID,bool rIsSingle)
        {
            InitializeComponent();
            this.oTools = roTools;
            this.sSelectedID = rsSelectedID;
            this.bFormReport = rbFormReport;
            this.sProjectID = rsProjectID;
            this.IsSingle = rIsSingle;
        }
        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void frmShowRevisionSeries_Load(object sender, EventArgs e)
        {
            try
            {
                oTools.Msg("Initilising...");
                Cursor.Current = Cursors.WaitCursor;
                GetRevSeriesExternal();

                // Without minor revisions the minor column is hidden and the major column's
                // caption names the whole series.
                if (this.iUseMinorRevision == 0)
                {
                    this.tlcExtRevMinor.VisibleIndex = -1;
                    this.tlcExtRev.Caption = "External Revision Series";
                }
                // Report mode shows the check column first; otherwise it is hidden and Select
                // appears only in single-pick mode.
                if (this.bFormReport == true)
                {
                    this.tlcICHK.VisibleIndex = 0;
                    this.btnSelect.Visible = true;
                }
                else
                {
                    this.tlcICHK.VisibleIndex = -1;

                    if (this.IsSingle == true)
                    {
                        this.btnSelect.Visible = true;
                    }
                    else
                    {
                        this.btnSelect.Visible = false;
                    }
                }

                oTools.Msg();
                Cursor.Current = Cursors.Default;

                // Runs after the grid is loaded and configured, passing the module name, form name
                // and the form itself.
                CWEIManager oWEIManager = null;
                object oFormObject = null;
                string sLog = string.Empty;
                oWEIManager = new CWEIManager(ref oTools);
                oFormObject = this;
                oWEIManager.Initialise(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.Name, this.Name, ref oFormObject, ref sLog);
            }
            catch(Exception ex)
            {
                // A failure while logging is swallowed so the message box still appears.
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);
                }
                catch { }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void frmShowRevisionSeries_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode==Keys.Escape)
            {
                this.Close();
            }
        }

        private void xtlExtRev_DoubleClick(object sender, EventArgs e)
        {

        }
        
        /// <summary>
        /// Builds one query from the mode flags, loads it into oDsTemp, marks preselected rows,
        /// adds a key column and binds the result to xtlExtRev.
        /// </summary>
        private void GetRevSeriesExternal()
        {
            int iResult = -1;
            string sMessage = "";

            string[] sSQLQuery = new string[1];
            oDsTemp = new DataSet();

            oTools.Msg("Initilising...");
            Cursor.Current = Cursors.WaitCursor;

            if (this.bFormReport == true)
            {
                // Report and single-pick modes use the same query: distinct detail rows of every
                // series referenced by the given orders, with ICHK seeded as 0.
                sSQLQuery[0] = "*,SELECT  DISTINCT  REV_DET.INTERNAL_REV_NO,REV_DET.EXTERNAL_REV_NO_MINOR,0 as ICHK, REV_DET.EXTERNAL_REV_NO FROM ORDER_MASTER OM "
                               + "LEFT OUTER JOIN  REV_SERIES_DTL_MSTR REV_DET ON REV_DET.REV_SERIES_ID=OM.REV_SERIES_ID  "
                               + "WHERE REV_DET.REV_SERIES_ID in"
                               + "(SELECT REV_SERIES_ID FROM ORDER_MASTER WHERE ORDER_ID IN(" + this.sProjectID + " ))";
            }
            else
            {
                if (this.IsSingle == true)
                {
                    sSQLQuery[0] = "*,SELECT  DISTINCT  REV_DET.INTERNAL_REV_NO,REV_DET.EXTERNAL_REV_NO_MINOR,0 as ICHK, REV_DET.EXTERNAL_REV_NO FROM ORDER_MASTER OM "
                             + "LEFT OUTER JOIN  REV_SERIES_DTL_MSTR REV_DET ON REV_DET.REV_SERIES_ID=OM.REV_SERIES_ID  "
                             + "WHERE REV_DET.REV_SERIES_ID in"
                             + "(SELECT REV_SERIES_ID FROM ORDER_MASTER WHERE ORDER_ID IN(" + this.sProjectID + " ))";
                }
                else
                {
                    // Plain mode fetches every column of one series' detail rows.
                    sSQLQuery[0] = "*, SELECT  * FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID = " + iRevisionSeriesID;
                }
            }
            try
            {
                iResult = oTools.GetData(oTools.Native, sSQLQuery, ref oDsTemp, ref sMessage);
                // Any result other than 1 counts as failure; the message is shown and the grid is
                // left unbound.
                if (iResult != 1)
                {
                    MessageBox.Show(sMessage, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {

                    if (this.bFormReport == true)
                    {
                        // For example, sSelectedID "3,5" sets ICHK to 1 on rows whose
                        // EXTERNAL_REV_NO is 3 or 5.
                        if (!this.sSelectedID.Equals(string.Empty))
                        {
                            DataRow[] rowsselect = oDsTemp.Tables[0].Select("EXTERNAL_REV_NO IN (" + this.sSelectedID + ")");

                            if (rowsselect.Length > 0)
                            {
                                foreach (DataRow f in rowsselect)
                                {
                                    f["ICHK"] = 1;
                                }
                            }
                        }
                    }

                    DataColumn[] keyColumns = new DataColumn[2];
                    keyColumns[0] = oDsTemp.Tables[0].Columns["REV_SERIES_ID"];
                    keyColumns[1] = oDsTemp.Tables[0].Columns["INTERNAL_REV_NO"];
                    oDsTemp.Tables[0].PrimaryKey = keyColumns;

                    // DUMMY_KEY is INTERNAL_REV_NO plus one, so internal revision 0 gets key 1; a
                    // null INTERNAL_REV_NO becomes an empty string, Convert throws and the catch
                    // below reports it.
                    oDsTemp.Tables[0].Columns.Add("DUMMY_KEY", typeof(int));
                    foreach (DataRow f in oDsTemp.Tables[0].Rows)
                    {
                        f["DUMMY_KEY"] = (Convert.ToInt32(f["INTERNAL_REV_NO"].ToString()) + 1); 
                    }
                    // Committing here makes the pre-checks and dummy keys the baseline rather than
                    // pending edits.
                    oDsTemp.AcceptChanges();

                    xtlExtRev.DataSource = oDsTemp.Tables[0].DefaultView;
                    // The tree list identifies its nodes by the computed DUMMY_KEY column.
                    xtlExtRev.KeyFieldName = "DUMMY_KEY";
                }
            }
            catch(Exception ex)
            {
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);
                }
                catch { }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            oTools.Msg();
            Cursor.Current = Cursors.Default;
        
        }


        private void xtlExtRev_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
        }

        private void repICHK_CheckStateChanged(object sender, EventArgs e)
        {
            // PostEditor pushes the toggled value into the bound row at once, so SelectSeries's
            // ICHK=1 filter sees it without the cell losing focus.
            xtlExtRev.PostEditor();
            oDsTemp.AcceptChanges();
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            // Errors are already logged and shown inside SelectSeries; anything else escaping is
            // ignored.
            try
            {
                SelectSeries();
            }
            catch { }
            finally { }
        }

        private void xtlExtRev_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                SelectSeries();
            }
            catch { }
            finally { }
        }

        /// <summary>
        /// Fills oDsRev from either the tree list's node selection (single-pick mode) or the rows
        /// checked via ICHK, then closes the form.
        /// </summary>
        private void SelectSeries()
        {
            oDsRev = new DataSet();
            DataRow[] drSelected = null;
            try
            {
                if (this.IsSingle == true)
                {
                    // MultiSelect is on, so several nodes may be selected; with none, oDsRev stays
                    // an empty DataSet.
                    if (this.xtlExtRev.Selection.Count > 0)
                    {
                        // Clone copies only the schema, giving an empty table to import into.
                        DataTable dtRevSeries = ((DataView)xtlExtRev.Selection[0].TreeList.DataSource).ToTable().Clone();
                        foreach (TreeListNode node in this.xtlExtRev.Selection)
                        {
                            // node.Id is used as the row index into a fresh table from the bound
                            // view, e.g. Id 2 picks its third row.
                            dtRevSeries.ImportRow(((DataView)node.TreeList.DataSource).ToTable().Rows[node.Id]);
                        }
                        this.oDsRev.Merge(dtRevSeries);
                    }
                }
                else
                {
                    if ((oDsTemp != null) && (oDsTemp.Tables.Count > 0) && (oDsTemp.Tables[0].Rows.Count > 0))
                    {
                        // Rows ticked through repICHK hold 1 because its checked value is 1.
                        drSelected = oDsTemp.Tables[0].Select("ICHK=1");
                    }
                    // Cloning first means oDsRev has an empty table of the right shape even when
                    // nothing is checked.
                    this.oDsRev = oDsTemp.Clone();
                    if (drSelected != null && drSelected.Length > 0)
                    {
                        this.oDsRev.Merge(drSelected);
                    }
                }

                // Changes are committed before closing so the caller sees plain unchanged rows.
                oDsRev.AcceptChanges();
                this.Close();
            }
            catch(Exception ex)
            {
                try
                {
                    oTools.ErrorLog(ex.ToString(), ex.Message, "", this.Name, System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);
                }
                catch { }
                MessageBox.Show(ex.Message, oTools.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally 
            {
                drSelected = null;
            }
        }

        /// <summary>
        /// Releases designer components before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: btnExit is both the accept and cancel button, KeyPreview lets the
        /// form's Escape handler run, and repICHK maps checked to 1 and unchecked to 0 to match the
        /// integer ICHK column.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmShowRevisionSeries));
            this.label1 = new System.Windows.Forms.Label();
            this.xtlExtRev = new DevExpress.XtraTreeList.TreeList();
            this.tlcICHK = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repICHK = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.tlcseriesId = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcInternal = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcExtRev = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcExtRevMinor = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcDummyKey = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnSelect = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.xtlExtRev)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repICHK)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // xtlExtRev
            // 
            this.xtlExtRev.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcICHK,
            this.tlcseriesId,
            this.tlcInternal,
            this.tlcExtRev,
            this.tlcExtRevMinor,
            this.tlcDummyKey});
            resources.ApplyResources(this.xtlExtRev, "xtlExtRev");
            this.xtlExtRev.Name = "xtlExtRev";
            this.xtlExtRev.OptionsMenu.EnableColumnMenu = false;
            this.xtlExtRev.OptionsMenu.EnableFooterMenu = false;
            this.xtlExtRev.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.xtlExtRev.OptionsSelection.MultiSelect = true;
            this.xtlExtRev.OptionsView.ShowRoot = false;
            this.xtlExtRev.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repICHK});
            this.xtlExtRev.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.xtlExtRev_FocusedNodeChanged);
            this.xtlExtRev.DoubleClick += new System.EventHandler(this.xtlExtRev_DoubleClick);
            this.xtlExtRev.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.xtlExtRev_MouseDoubleClick);
            // 
            // tlcICHK
            // 
            this.tlcICHK.ColumnEdit = this.repICHK;
            this.tlcICHK.FieldName = "ICHK";
            this.tlcICHK.Name = "tlcICHK";
            this.tlcICHK.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcICHK.OptionsColumn.ShowInCustomizationForm = false;
            resources.ApplyResources(this.tlcICHK, "tlcICHK");
            // 
            // repICHK
            // 
            resources.ApplyResources(this.repICHK, "repICHK");
            this.repICHK.Name = "repICHK";
            this.repICHK.ValueChecked = 1;
            this.repICHK.ValueUnchecked = 0;
            this.repICHK.CheckStateChanged += new System.EventHandler(this.repICHK_CheckStateChanged);
            // 
            // tlcseriesId
            // 
            this.tlcseriesId.FieldName = "REV_SERIES_ID";
            this.tlcseriesId.Name = "tlcseriesId";
            this.tlcseriesId.OptionsColumn.AllowEdit = false;
            this.tlcseriesId.OptionsColumn.AllowFocus = false;
            this.tlcseriesId.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcseriesId.OptionsColumn.ReadOnly = true;
            this.tlcseriesId.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // tlcInternal
            // 
            this.tlcInternal.AppearanceCell.Options.UseTextOptions = true;
            this.tlcInternal.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.tlcInternal, "tlcInternal");
            this.tlcInternal.FieldName = "INTERNAL_REV_NO";
            this.tlcInternal.Name = "tlcInternal";
            this.tlcInternal.OptionsColumn.AllowEdit = false;
            this.tlcInternal.OptionsColumn.AllowFocus = false;
            this.tlcInternal.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcInternal.OptionsColumn.ReadOnly = true;
            this.tlcInternal.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // tlcExtRev
            // 
            this.tlcExtRev.AppearanceCell.Options.UseTextOptions = true;
            this.tlcExtRev.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.tlcExtRev, "tlcExtRev");
            this.tlcExtRev.FieldName = "EXTERNAL_REV_NO";
            this.tlcExtRev.Name = "tlcExtRev";
            this.tlcExtRev.OptionsColumn.AllowEdit = false;
            this.tlcExtRev.OptionsColumn.AllowFocus = false;
            this.tlcExtRev.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcExtRev.OptionsColumn.ReadOnly = true;
            this.tlcExtRev.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // tlcExtRevMinor
            // 
            this.tlcExtRevMinor.AppearanceCell.Options.UseTextOptions = true;
            this.tlcExtRevMinor.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.tlcExtRevMinor, "tlcExtRevMinor");
            this.tlcExtRevMinor.FieldName = "EXTERNAL_REV_NO_MINOR";
            this.tlcExtRevMinor.Name = "tlcExtRevMinor";
            this.tlcExtRevMinor.OptionsColumn.AllowEdit = false;
            this.tlcExtRevMinor.OptionsColumn.AllowFocus = false;
            this.tlcExtRevMinor.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcExtRevMinor.OptionsColumn.ReadOnly = true;
            this.tlcExtRevMinor.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // tlcDummyKey
            // 
            resources.ApplyResources(this.tlcDummyKey, "tlcDummyKey");
            this.tlcDummyKey.FieldName = "DUMMY_KEY";
            this.tlcDummyKey.Name = "tlcDummyKey";
            this.tlcDummyKey.OptionsColumn.AllowEdit = false;
            this.tlcDummyKey.OptionsColumn.AllowFocus = false;
            this.tlcDummyKey.OptionsColumn.AllowMove = false;
            this.tlcDummyKey.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcDummyKey.OptionsColumn.ReadOnly = true;
            this.tlcDummyKey.OptionsColumn.ShowInCustomizationForm = false;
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
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // frmShowRevisionSeries
            // 
            this.AcceptButton = this.btnExit;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnExit;
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.xtlExtRev);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.label1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmShowRevisionSeries";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmShowRevisionSeries_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmShowRevisionSeries_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.xtlExtRev)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repICHK)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
