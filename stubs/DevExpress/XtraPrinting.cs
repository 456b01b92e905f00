// Stand-in for DevExpress XtraPrinting: the options GridControl.ExportToXlsx takes.
namespace DevExpress.XtraPrinting
{
    public enum TextExportMode { Value, Text }

    public enum XlsxExportMode { SingleFile }

    public class XlsxExportOptions
    {
        public XlsxExportOptions(TextExportMode textExportMode) { TextExportMode = textExportMode; }
        public XlsxExportMode ExportMode { get; set; }
        /// <summary>Value writes numbers as numbers; Text writes every cell as text.</summary>
        public TextExportMode TextExportMode { get; set; }
    }
}
