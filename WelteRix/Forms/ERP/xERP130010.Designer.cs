namespace WelteRix.Forms.ERP
{
    partial class xERP130010
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraBars.BarButtonItem RefrescarbarButtonItem;
        public DevExpress.XtraGrid.GridControl PagosgridControl;
        public DevExpress.XtraGrid.Views.Grid.GridView PagosgridView;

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
            this.RefrescarbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.PagosgridControl = new DevExpress.XtraGrid.GridControl();
            this.PagosgridView = new DevExpress.XtraGrid.Views.Grid.GridView(this.PagosgridControl);
            this.SuspendLayout();
            // 
            // RefrescarbarButtonItem
            // 
            this.RefrescarbarButtonItem.Caption = "Actualizar";
            this.RefrescarbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.RefrescarbarButtonItem_ItemClick);
            // 
            // ribbonPage1
            // 
            this.ribbonPageGroup1.Text = "Pagos";
            this.ribbonPageGroup1.ItemLinks.Add(this.RefrescarbarButtonItem);
            this.ribbonPage1.Text = "Complementos de Pago";
            this.ribbonPage1.Groups.Add(this.ribbonPageGroup1);
            this.Ribbon.Pages.Add(this.ribbonPage1);
            // 
            // PagosgridControl
            // 
            this.PagosgridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PagosgridControl.MainView = this.PagosgridView;
            this.PagosgridView.OptionsBehavior.Editable = false;
            foreach (var campo in new[] { "NoDocumentoPago:Documento Pago", "RFCProveedor:RFC", "RazonSocialProveedor:Razón Social", "FechaPago:Fecha Pago",
                "MontoPago:Monto Pago", "UUIDFactura:UUID Factura", "ImportePagado:Importe Pagado", "HasError:Error", "Observaciones:Observaciones" })
                this.PagosgridView.Columns.Add(new DevExpress.XtraGrid.Columns.GridColumn() { FieldName = campo.Split(':')[0], Caption = campo.Split(':')[1] });
            // 
            // xERP130010
            // 
            this.Controls.Add(this.PagosgridControl);
            this.PagosgridControl.BringToFront();
            this.Text = "Complementos de Pago ERP";
            this.Load += new System.EventHandler(this.xERP130010_Load);
            this.ResumeLayout(false);
        }
    }
}
