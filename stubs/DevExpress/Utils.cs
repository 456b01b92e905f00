// Stand-in for DevExpress.Utils and XtraSplashScreen (WinForms): the cell appearance the grid's RowCellStyle
// event fills in, and the layout options and splash manager types that forms only declare.
using System.Drawing;

namespace DevExpress.Utils
{
    /// <summary>Colours a RowCellStyle handler sets for one cell; Color.Empty keeps the grid's own.</summary>
    public class AppearanceObject
    {
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
    }

    public class OptionsLayoutGrid { }
}

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager { }
}
