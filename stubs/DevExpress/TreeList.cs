// Stand-in for DevExpress' XtraTreeList.TreeList: a flat grid over System.Windows.Forms.DataGridView,
// bound to the DataTable or DataView given as DataSource, one grid column per TreeListColumn whose
// VisibleIndex is 0 or more. A node is a row of the bound view; its Id is the row's index there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    /// <summary>
    /// Imitates DevExpress' TreeList with a flat DataGridView. The DataSource setter binds the
    /// table's view and rebuilds the grid columns from the visible TreeListColumns. Nodes,
    /// selection and focus are row indexes passed back into that grid and view, and check-box
    /// columns are painted and toggled by hand. Unlike the real control, which builds a node
    /// hierarchy from key and parent fields, every row here is a top-level node, and KeyFieldName
    /// is only stored.
    /// </summary>
    public class TreeList : Control, ISupportInitialize
    {
        private readonly DataGridView grid = new DataGridView();
        private object dataSource;
        private DataView view;

        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
            Nodes = new TreeListNodes(this);
            Selection = new TreeListMultiSelection(this);
            grid.Dock = DockStyle.Fill;
            grid.AutoGenerateColumns = false;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, e);
            grid.CurrentCellChanged += (s, e) => FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs());
            grid.Click += (s, e) => OnClick(e);
            grid.DoubleClick += (s, e) => OnDoubleClick(e);
            grid.MouseDoubleClick += (s, e) => OnMouseDoubleClick(e);
            grid.CellClick += ToggleCheck;
            grid.CellPainting += PaintCheck;
            Controls.Add(grid);
        }

        public TreeListColumnCollection Columns { get; }
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public string KeyFieldName { get; set; }
        public TreeListNodes Nodes { get; }
        public TreeListMultiSelection Selection { get; }
        public event EventHandler SelectionChanged;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                view = value as DataView ?? (value as DataTable)?.DefaultView;
                RefreshColumns();
                grid.DataSource = view;
            }
        }

        /// <summary>
        /// Only a setter here, while the real FocusedNode can also be read.
        /// </summary>
        public TreeListNode FocusedNode
        {
            set { if (value != null && grid.Columns.Count > 0) grid.CurrentCell = grid.Rows[value.Id].Cells[0]; }
        }

        internal int RowCount { get { return view == null ? 0 : view.Count; } }

        internal object GetValue(int id, string field)
        {
            return view[id][field];
        }

        internal void SetValue(int id, string field, object value)
        {
            view[id].Row[field] = value;
        }

        internal void SetSelected(int id, bool selected)
        {
            if (id < grid.Rows.Count) grid.Rows[id].Selected = selected;
        }

        internal List<int> SelectedIds()
        {
            return grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToList();
        }

        internal void ClearSelection()
        {
            grid.ClearSelection();
        }

        // Makes the grid's columns anew from the visible TreeListColumns.
        internal void RefreshColumns()
        {
            grid.MultiSelect = OptionsSelection.MultiSelect;
            grid.Columns.Clear();
            if (view == null) return;
            foreach (TreeListColumn column in Columns.Where(c => c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex))
            {
                DataColumn field = view.Table.Columns[column.FieldName];
                if (field == null) continue;
                DataGridViewColumn gridColumn = new DataGridViewTextBoxColumn();
                gridColumn.DataPropertyName = field.ColumnName;
                gridColumn.HeaderText = column.Caption;
                gridColumn.Width = column.Width;
                gridColumn.Tag = column;
                gridColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                // check boxes change through ToggleCheck, other cells where the column allows it
                gridColumn.ReadOnly = column.ColumnEdit is RepositoryItemCheckEdit || !CanEdit(column);
                if (column.AppearanceCell.Options.UseTextOptions && column.AppearanceCell.TextOptions.HAlignment == HorzAlignment.Center)
                    gridColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                grid.Columns.Add(gridColumn);
            }
        }

        private bool CanEdit(TreeListColumn column)
        {
            return OptionsBehavior.Editable && column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly;
        }

        private void ToggleCheck(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            TreeListColumn column = (TreeListColumn)grid.Columns[e.ColumnIndex].Tag;
            RepositoryItemCheckEdit check = column.ColumnEdit as RepositoryItemCheckEdit;
            if (check == null || check.ReadOnly || !CanEdit(column)) return;
            object value = GetValue(e.RowIndex, column.FieldName);
            SetValue(e.RowIndex, column.FieldName, Equals(value, check.ValueChecked) ? check.ValueUnchecked : check.ValueChecked);
            check.OnCheckStateChanged(this);
        }

        // A check-box column shows a box, checked where the row holds ValueChecked.
        private void PaintCheck(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            RepositoryItemCheckEdit check = ((TreeListColumn)grid.Columns[e.ColumnIndex].Tag).ColumnEdit as RepositoryItemCheckEdit;
            if (check == null) return;
            e.PaintBackground(e.CellBounds, true);
            Rectangle box = new Rectangle(e.CellBounds.X + (e.CellBounds.Width - 13) / 2, e.CellBounds.Y + (e.CellBounds.Height - 13) / 2, 13, 13);
            ControlPaint.DrawCheckBox(e.Graphics, box, Equals(e.Value, check.ValueChecked) ? ButtonState.Checked : ButtonState.Normal);
            e.Handled = true;
        }

        public void ClearNodes()
        {
            DataSource = null;
        }

        public void MakeNodeVisible(TreeListNode node)
        {
            if (node != null && node.Id < grid.Rows.Count && !grid.Rows[node.Id].Displayed && grid.DisplayedRowCount(false) > 0)
                grid.FirstDisplayedScrollingRowIndex = node.Id;
        }

        public void PostEditor()
        {
            grid.EndEdit();
        }

        /// <summary>
        /// Reports only Cell or None, while the real hit info tells apart many more regions, such
        /// as column headers and node expand buttons.
        /// </summary>
        public TreeListHitInfo CalcHitInfo(Point point)
        {
            DataGridView.HitTestInfo hit = grid.HitTest(point.X, point.Y);
            return new TreeListHitInfo { HitInfoType = hit.Type == DataGridViewHitTestType.Cell ? HitInfoType.Cell : HitInfoType.None };
        }

        /// <summary>
        /// Does nothing in this stub, while the real control holds back updates between BeginInit
        /// and EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }

    public class TreeListOptionsMenu
    {
        public bool EnableColumnMenu { get; set; }
        public bool EnableFooterMenu { get; set; }
    }

    public class TreeListOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; }
        public bool MultiSelect { get; set; }
    }

    public class TreeListOptionsView
    {
        public bool ShowFocusedFrame { get; set; }
        public bool ShowRoot { get; set; }
    }

    public enum HitInfoType { None, Cell }

    public class TreeListHitInfo
    {
        public HitInfoType HitInfoType { get; set; }
    }

    public class FocusedNodeChangedEventArgs : EventArgs
    {
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    // The selected nodes, in the order of their rows.
    public class TreeListMultiSelection : IEnumerable
    {
        private readonly TreeList treeList;

        internal TreeListMultiSelection(TreeList owner)
        {
            treeList = owner;
        }

        public int Count { get { return treeList.SelectedIds().Count; } }

        public TreeListNode this[int index]
        {
            get
            {
                List<int> ids = treeList.SelectedIds();
                return index < ids.Count ? new TreeListNode(treeList, ids[index]) : null;
            }
        }

        public void Clear()
        {
            treeList.ClearSelection();
        }

        public IEnumerator GetEnumerator()
        {
            return treeList.SelectedIds().Select(id => new TreeListNode(treeList, id)).GetEnumerator();
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        internal TreeListNode(TreeList treeList, int id)
        {
            TreeList = treeList;
            Id = id;
        }

        public TreeList TreeList { get; }
        public int Id { get; }

        public object this[string field]
        {
            get { return GetValue(field); }
            set { TreeList.SetValue(Id, field, value); }
        }

        public object GetValue(string field)
        {
            return TreeList.GetValue(Id, field);
        }

        public bool Selected
        {
            set { TreeList.SetSelected(Id, value); }
        }
    }

    /// <summary>
    /// Lists every row of the bound view as a node, while the real Nodes collection holds only the
    /// root nodes, with children reached through each node.
    /// </summary>
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly TreeList treeList;

        internal TreeListNodes(TreeList owner)
        {
            treeList = owner;
        }

        public int Count { get { return treeList.RowCount; } }
        public TreeListNode FirstNode { get { return Count > 0 ? new TreeListNode(treeList, 0) : null; } }
        public TreeListNode LastNode { get { return Count > 0 ? new TreeListNode(treeList, Count - 1) : null; } }

        public IEnumerator<TreeListNode> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return new TreeListNode(treeList, i);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        private string caption = "";
        private int visibleIndex = -1;
        private int width = 75;
        internal TreeList TreeList;

        public string Name { get; set; }
        public string FieldName { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();

        public string Caption
        {
            get { return caption; }
            set { caption = value; Changed(); }
        }

        public int VisibleIndex
        {
            get { return visibleIndex; }
            set { visibleIndex = value; Changed(); }
        }

        public int Width
        {
            get { return width; }
            set { width = value; Changed(); }
        }

        private void Changed()
        {
            if (TreeList != null) TreeList.RefreshColumns();
        }
    }

    public class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowMoveToCustomizationForm { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool ShowInCustomizationForm { get; set; } = true;
    }

    public class TreeListColumnCollection : List<TreeListColumn>
    {
        private readonly TreeList treeList;

        internal TreeListColumnCollection(TreeList owner)
        {
            treeList = owner;
        }

        public new void AddRange(IEnumerable<TreeListColumn> columns)
        {
            foreach (TreeListColumn column in columns) column.TreeList = treeList;
            base.AddRange(columns);
            treeList.RefreshColumns();
        }
    }
}
