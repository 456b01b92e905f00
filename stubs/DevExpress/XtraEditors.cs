// Stand-in for DevExpress XtraEditors: user control and label as their WinForms counterparts, the
// border style enum and the check-box repository item a grid column can use as its editor.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class XtraUserControl : UserControl { }

    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Flat }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem { }

    /// <summary>As a GridColumn.ColumnEdit, makes the grid show the column as a check box.</summary>
    public class RepositoryItemCheckEdit : RepositoryItem { }
}
