// Stand-in for DevExpress XtraGrid: GridControl hosts a WinForms DataGridView showing its MainView's
// visible columns (or, with none, every DataTable column); RowCellStyle is raised from CellFormatting.
// The exports write the visible columns (caption row first) and the DataTable's rows: .xls with NPOI,
// .xlsx with ClosedXML, .pdf with iTextSharp.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using iTextSharp.text.pdf;
using NPOI.HSSF.UserModel;
using Pdf = iTextSharp.text;

namespace DevExpress.XtraGrid
{
    public class GridControl : Control
    {
        internal readonly DataGridView Grid = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, BindingContext = new BindingContext() };
        private object dataSource;
        private GridView mainView;

        public GridControl()
        {
            Controls.Add(Grid);
            Grid.CellFormatting += Grid_CellFormatting;
            Grid.CellContentClick += Grid_CellContentClick;
        }

        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; Bind(); }
        }

        public GridView MainView
        {
            get { return mainView; }
            set { mainView = value; if (value != null) value.GridControl = this; Bind(); }
        }

        #region Vista
        /// <summary>The view's visible columns in order, or every DataTable column.</summary>
        internal List<GridColumn> ColumnasVisibles()
        {
            // When the view has no columns, temporary columns are built for every DataTable column
            // whatever AutoPopulateColumns says, and they are never added to MainView.Columns, so
            // Columns["name"] gives null here; DevExpress creates populated columns in the view's
            // own collection, where they can be found.
            if (mainView != null && mainView.Columns.Count > 0)
                return mainView.Columns.Where(c => c.Visible).ToList();
            return dataSource is DataTable dt
                ? dt.Columns.Cast<DataColumn>().Select(d => new GridColumn { FieldName = d.ColumnName, ColumnEdit = d.DataType == typeof(bool) ? new RepositoryItemCheckEdit() : null }).ToList()
                : new List<GridColumn>();
        }

        internal void Bind()
        {
            Grid.DataSource = null;
            Grid.Columns.Clear();
            foreach (GridColumn c in ColumnasVisibles())
            {
                DataGridViewColumn col = c.ColumnEdit is RepositoryItemCheckEdit ? new DataGridViewCheckBoxColumn() : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                col.DataPropertyName = c.FieldName;
                col.HeaderText = c.Titulo;
                col.Tag = c;
                Grid.Columns.Add(col);
            }
            Grid.DataSource = dataSource;
        }

        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (mainView == null || e.RowIndex < 0) return;
            var apariencia = new AppearanceObject();
            mainView.OnRowCellStyle(new RowCellStyleEventArgs(e.RowIndex, (GridColumn)Grid.Columns[e.ColumnIndex].Tag, e.Value, apariencia));
            // Only these two colours are copied to the cell, while DevExpress applies the whole
            // appearance a RowCellStyle handler sets, fonts included.
            if (!apariencia.BackColor.IsEmpty) e.CellStyle.BackColor = apariencia.BackColor;
            if (!apariencia.ForeColor.IsEmpty) e.CellStyle.ForeColor = apariencia.ForeColor;
        }

        /// <summary>A click on a check box (view Editable) flips the bound DataRow's value.</summary>
        private void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // In DevExpress, Editable true lets the user edit the cells of any column, not only
            // tick check boxes.
            if (e.RowIndex < 0 || !(mainView?.OptionsBehavior.Editable ?? true)) return;
            var c = (GridColumn)Grid.Columns[e.ColumnIndex].Tag;
            if (c.ColumnEdit is RepositoryItemCheckEdit && Grid.Rows[e.RowIndex].DataBoundItem is DataRowView v)
                v.Row[c.FieldName] = !(v.Row[c.FieldName] is bool b && b);
        }
        #endregion Vista

        #region Exportar
        public void ExportToXls(string filePath)
        {
            var libro = new HSSFWorkbook();
            var hoja = libro.CreateSheet("Hoja1");
            Exportar((f, c, v) =>
            {
                var celda = (hoja.GetRow(f) ?? hoja.CreateRow(f)).CreateCell(c);
                if (EsNumero(v)) celda.SetCellValue(Convert.ToDouble(v)); else celda.SetCellValue(Convert.ToString(v));
            });
            using (var fs = File.Create(filePath)) libro.Write(fs);
        }

        public void ExportToXlsx(string filePath, XlsxExportOptions options)
        {
            using (var libro = new XLWorkbook())
            {
                var hoja = libro.AddWorksheet("Hoja1");
                Exportar((f, c, v) =>
                {
                    var celda = hoja.Cell(f + 1, c + 1);
                    if (options.TextExportMode == TextExportMode.Value && EsNumero(v)) celda.SetValue(Convert.ToDouble(v)); else celda.SetValue(Convert.ToString(v));
                });
                libro.SaveAs(filePath);
            }
        }

        public void ExportToPdf(string filePath)
        {
            var tabla = new PdfPTable(ColumnasVisibles().Count) { WidthPercentage = 100, HeaderRows = 1 };
            var fuente = Pdf.FontFactory.GetFont(Pdf.FontFactory.HELVETICA, 7);
            Exportar((f, c, v) => tabla.AddCell(new Pdf.Phrase(Convert.ToString(v), fuente)));
            using (var fs = File.Create(filePath))
            {
                var documento = new Pdf.Document(Pdf.PageSize.A4.Rotate(), 20, 20, 20, 20);
                PdfWriter.GetInstance(documento, fs);
                documento.Open();
                documento.Add(tabla);
                documento.Close();
            }
        }

        /// <summary>Calls celda(row, column, value) for the caption row (row 0) and then each DataTable row.</summary>
        private void Exportar(Action<int, int, object> celda)
        {
            var columnas = ColumnasVisibles();
            for (int c = 0; c < columnas.Count; c++) celda(0, c, columnas[c].Titulo);
            if (!(dataSource is DataTable dt)) return;
            int f = 1;
            // Rows are written in DataTable order with their raw values, while DevExpress exports
            // the rows as the view shows them, sorted and filtered, with their display text.
            foreach (DataRow r in dt.Rows)
            {
                if (r.RowState == DataRowState.Deleted) continue;
                for (int c = 0; c < columnas.Count; c++) celda(f, c, dt.Columns.Contains(columnas[c].FieldName) ? r[columnas[c].FieldName] : null);
                f++;
            }
        }

        private static bool EsNumero(object v)
        {
            TypeCode t = Convert.GetTypeCode(v);
            return t >= TypeCode.SByte && t <= TypeCode.Decimal;
        }
        #endregion Exportar
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        private string fieldName, caption;
        /// <summary>
        /// New columns start visible here, whereas in DevExpress a column created in code stays
        /// hidden until Visible or VisibleIndex is set.
        /// </summary>
        private bool visible = true;
        private RepositoryItem columnEdit;
        internal GridView View;

        public string Name { get; set; }
        public string FieldName { get { return fieldName; } set { fieldName = value; View?.Cambio(); } }
        public string Caption { get { return caption; } set { caption = value; View?.Cambio(); } }
        public bool Visible { get { return visible; } set { visible = value; View?.Cambio(); } }
        public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; View?.Cambio(); } }
        internal string Titulo => string.IsNullOrEmpty(caption) ? fieldName : caption;
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly GridView view;
        internal GridColumnCollection(GridView view) { this.view = view; }

        public GridColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);
        public void AddRange(GridColumn[] columns) { foreach (GridColumn c in columns) Add(c); }

        protected override void InsertItem(int index, GridColumn item) { item.View = view; base.InsertItem(index, item); view.Cambio(); }
        protected override void SetItem(int index, GridColumn item) { item.View = view; base.SetItem(index, item); view.Cambio(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); view.Cambio(); }
        protected override void ClearItems() { base.ClearItems(); view.Cambio(); }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, object cellValue, AppearanceObject appearance)
        {
            RowHandle = rowHandle; Column = column; CellValue = cellValue; Appearance = appearance;
        }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public AppearanceObject Appearance { get; }
    }

    /// <summary>
    /// No export or other code in this stub reads these options, while in DevExpress they shape
    /// printing and export.
    /// </summary>
    public class GridOptionsPrint
    {
        public bool PrintFooter { get; set; }
        public bool UsePrintStyles { get; set; }
        public bool PrintDetails { get; set; }
        public bool PrintPreview { get; set; }
        public bool AutoWidth { get; set; }
        public bool ExpandAllDetails { get; set; }
        public bool ExpandAllGroups { get; set; }
    }

    public class GridOptionsBehavior
    {
        public bool AutoPopulateColumns { get; set; }
        /// <summary>Lets the user tick check-box columns (the only editing the grid offers).</summary>
        public bool Editable { get; set; } = true;
    }

    public class GridView
    {
        internal GridControl GridControl;

        public GridView() { Columns = new GridColumnCollection(this); }
        public GridView(GridControl gridControl) : this() { gridControl.MainView = this; }

        public GridColumnCollection Columns { get; }
        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        /// <summary>
        /// Stored only and not applied to the grid's border, unlike DevExpress.
        /// </summary>
        public BorderStyles BorderStyle { get; set; }
        public event RowCellStyleEventHandler RowCellStyle;

        /// <summary>Rows shown by the grid; a row handle is the shown row's index.</summary>
        public int RowCount => GridControl?.Grid.Rows.Count ?? 0;

        public DataRow GetDataRow(int rowHandle) =>
            rowHandle >= 0 && rowHandle < RowCount ? (GridControl.Grid.Rows[rowHandle].DataBoundItem as DataRowView)?.Row : null;

        public void BestFitColumns() => GridControl?.Grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);

        internal void Cambio() => GridControl?.Bind();
        internal void OnRowCellStyle(RowCellStyleEventArgs e) => RowCellStyle?.Invoke(this, e);
    }
}
