// Stand-in for DevExpress' appearance types and repository items (DevExpress.Utils,
// DevExpress.XtraEditors.Repository) as the TreeList stand-in uses them.
using System;
using System.ComponentModel;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseTextOptions { get; set; }
    }

    public class AppearanceObject
    {
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem
    {
        public string Name { get; set; }
        public bool ReadOnly { get; set; }
    }

    // A check box in a column: stores ValueChecked / ValueUnchecked in the row.
    public class RepositoryItemCheckEdit : RepositoryItem, ISupportInitialize
    {
        public object ValueChecked { get; set; } = true;
        public object ValueUnchecked { get; set; } = false;
        public event EventHandler CheckStateChanged;

        internal void OnCheckStateChanged(object sender)
        {
            CheckStateChanged?.Invoke(sender, EventArgs.Empty);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
