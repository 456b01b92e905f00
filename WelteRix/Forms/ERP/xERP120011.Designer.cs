namespace WelteRix.Forms.ERP
{
    partial class xERP120011
    {
        #region Controles

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraBars.BarButtonItem CargarCarpetabarButtonItem;
        private DevExpress.XtraBars.BarButtonItem CargarArchivosbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ConciliarbarButtonItem;
        public DevExpress.XtraGrid.GridControl PagosgridControl;
        public DevExpress.XtraGrid.Views.Grid.GridView PagosgridView;
        private System.Windows.Forms.Panel ResultadosPanel;

        #endregion Controles

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.CargarCarpetabarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.CargarArchivosbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ConciliarbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.PagosgridControl = new DevExpress.XtraGrid.GridControl();
            this.PagosgridView = new DevExpress.XtraGrid.Views.Grid.GridView(this.PagosgridControl);
            this.ResultadosPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // CargarCarpetabarButtonItem
            // 
            this.CargarCarpetabarButtonItem.Caption = "Cargar Carpeta";
            this.CargarCarpetabarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CargarCarpetabarButtonItem_ItemClick);
            // 
            // CargarArchivosbarButtonItem
            // 
            this.CargarArchivosbarButtonItem.Caption = "Cargar Archivos";
            this.CargarArchivosbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CargarArchivosbarButtonItem_ItemClick);
            // 
            // ConciliarbarButtonItem
            // 
            this.ConciliarbarButtonItem.Caption = "Conciliar";
            this.ConciliarbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ConciliarbarButtonItem_ItemClick);
            // 
            // ribbonPage1
            // 
            this.ribbonPageGroup1.Text = "Pagos ERP";
            this.ribbonPageGroup1.ItemLinks.Add(this.CargarCarpetabarButtonItem);
            this.ribbonPageGroup1.ItemLinks.Add(this.CargarArchivosbarButtonItem);
            this.ribbonPageGroup1.ItemLinks.Add(this.ConciliarbarButtonItem);
            this.ribbonPage1.Text = "Conciliación";
            this.ribbonPage1.Groups.Add(this.ribbonPageGroup1);
            this.Ribbon.Pages.Add(this.ribbonPage1);
            // 
            // PagosgridControl
            // 
            this.PagosgridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PagosgridControl.MainView = this.PagosgridView;
            this.PagosgridView.OptionsBehavior.Editable = false;
            this.PagosgridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "No", Caption = "No" },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "NombreArchivoOrigen", Caption = "Archivo" },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "NoDocumentoPago", Caption = "No. Documento Pago" },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "RFCEmisor", Caption = "RFC Empresa" },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "OrigenComprobante", Caption = "Origen" },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "RFCProveedor", Caption = "RFC" },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "RazonSocialProveedor", Caption = "Razón Social" },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "FechaPago", Caption = "Fecha Pago" },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "Moneda", Caption = "Moneda" },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "MontoPago", Caption = "Monto Pago" },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "UUIDFactura", Caption = "UUID Factura" },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "ImportePagado", Caption = "Importe Pagado" },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "HasError", Caption = "Error", ColumnEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit() },
                new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = "Observaciones", Caption = "Observaciones" } });
            this.PagosgridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.PagosgridView_RowCellStyle);
            // 
            // ResultadosPanel
            // 
            this.ResultadosPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.ResultadosPanel.Width = 280;
            // 
            // xERP120011
            // 
            this.ClientSize = new System.Drawing.Size(1100, 650);
            this.Controls.Add(this.PagosgridControl);
            this.Controls.Add(this.ResultadosPanel);
            this.PagosgridControl.BringToFront();
            this.Text = "Conciliación de Pagos ERP";
            this.Load += new System.EventHandler(this.xERP120011_Load);
            this.Shown += new System.EventHandler(this.xERP120011_Shown);
            this.ResumeLayout(false);
        }
    }
}
