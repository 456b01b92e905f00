using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace WelteRix.Forms.ERP
{
    partial class xERP140011
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup2 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.SearchbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ExportarbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.NotificarbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ReportegridControl = new DevExpress.XtraGrid.GridControl();
            this.ReportegridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.ALLgridControl = new DevExpress.XtraGrid.GridControl();
            this.ALLgridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.NotificarRepositoryItemCheckEdit = new RepositoryItemCheckEdit();
            this.Plantilla1RepositoryItemCheckEdit = new RepositoryItemCheckEdit();
            this.Plantilla2RepositoryItemCheckEdit = new RepositoryItemCheckEdit();
            this.Plantilla3RepositoryItemCheckEdit = new RepositoryItemCheckEdit();
            this.Plantilla4RepositoryItemCheckEdit = new RepositoryItemCheckEdit();
            this.Plantilla5RepositoryItemCheckEdit = new RepositoryItemCheckEdit();
            this.Plantilla6RepositoryItemCheckEdit = new RepositoryItemCheckEdit();
            this.repositoryItemCheckEdit8 = new RepositoryItemCheckEdit();
            this.NumeroColumn = new GridColumn() { Caption = "No.", FieldName = "No", Name = "NumeroColumn" };
            this.NoDocumentoPagoColumn = new GridColumn() { Caption = "Documento Pago", FieldName = "NoDocumentoPago", Name = "NoDocumentoPagoColumn" };
            this.RFCEmisorColumn = new GridColumn() { Caption = "RFC Empresa", FieldName = "RFCEmpresa", Name = "RFCEmisorColumn" };
            this.ClaveProveedorColumn = new GridColumn() { Caption = "Clave", FieldName = "Clave", Name = "ClaveProveedorColumn" };
            this.RFCProveedorColumn = new GridColumn() { Caption = "RFC", FieldName = "RFC", Name = "RFCProveedorColumn" };
            this.RazonSocialProveedorColumn = new GridColumn() { Caption = "Razón Social", FieldName = "RazonSocial", Name = "RazonSocialProveedorColumn" };
            this.FechaPagoColumn = new GridColumn() { Caption = "Fecha Pago", FieldName = "FechaPago", Name = "FechaPagoColumn" };
            this.FormaPagoColumn = new GridColumn() { Caption = "Forma Pago", FieldName = "FormaPago", Name = "FormaPagoColumn" };
            this.MonedaColumn = new GridColumn() { Caption = "Moneda", FieldName = "Moneda", Name = "MonedaColumn" };
            this.TipoComprobanteColumn = new GridColumn() { Caption = "Tipo Comprobante", FieldName = "TipoComprobante", Name = "TipoComprobanteColumn" };
            this.TipoCambioColumn = new GridColumn() { Caption = "Tipo Cambio", FieldName = "TipoCambio", Name = "TipoCambioColumn" };
            this.MontoPagoColumn = new GridColumn() { Caption = "Monto Pago", FieldName = "MontoPago", Name = "MontoPagoColumn" };
            this.SeriePagoColumn = new GridColumn() { Caption = "Serie Pago", FieldName = "SeriePago", Name = "SeriePagoColumn" };
            this.FolioPagoColumn = new GridColumn() { Caption = "Folio Pago", FieldName = "FolioPago", Name = "FolioPagoColumn" };
            this.UUIDPagoColumn = new GridColumn() { Caption = "UUID Pago", FieldName = "UUIDPago", Name = "UUIDPagoColumn" };
            this.UUIDPagoSATgridColumn = new GridColumn() { Caption = "UUID Pago SAT", FieldName = "UUIDPagoSAT", Name = "UUIDPagoSATgridColumn" };
            this.FechaPagoSATgridColumn = new GridColumn() { Caption = "Fecha Pago SAT", FieldName = "FechaPagoSAT", Name = "FechaPagoSATgridColumn" };
            this.RFCEmisorSATgridColumn = new GridColumn() { Caption = "RFC Emisor SAT", FieldName = "RFCEmisorSAT", Name = "RFCEmisorSATgridColumn" };
            this.RFCReceptorSATgridColumn = new GridColumn() { Caption = "RFC Receptor SAT", FieldName = "RFCReceptorSAT", Name = "RFCReceptorSATgridColumn" };
            this.NombreEmisorSATgridColumn = new GridColumn() { Caption = "Nombre Emisor SAT", FieldName = "NombreEmisorSAT", Name = "NombreEmisorSATgridColumn" };
            this.MonedaSATgridColumn = new GridColumn() { Caption = "Moneda SAT", FieldName = "MonedaSAT", Name = "MonedaSATgridColumn" };
            this.MontoPagoSATGridColumn = new GridColumn() { Caption = "Monto Pago SAT", FieldName = "MontoPagoSAT", Name = "MontoPagoSATGridColumn" };
            this.ValidarExistencia = new GridColumn() { Caption = "Existe SAT", FieldName = "ExisteSAT", Name = "ValidarExistencia" };
            this.ValidarDatos = new GridColumn() { Caption = "Datos Correctos", FieldName = "DatosCorrectos", Name = "ValidarDatos" };
            this.ExistEmpresaColumn = new GridColumn() { Caption = "Existe Empresa", FieldName = "ExisteEmpresa", Name = "ExistEmpresaColumn" };
            this.EstatusPagoSATgridColumn = new GridColumn() { Caption = "Estatus SAT", FieldName = "EstatusPagoSAT", Name = "EstatusPagoSATgridColumn" };
            this.ErroresColumn = new GridColumn() { Caption = "Mensajes", FieldName = "Mensajes", Name = "ErroresColumn" };
            this.NotificarColumn = new GridColumn() { Caption = "Notificar", FieldName = "Notificar", Name = "NotificarColumn", ColumnEdit = this.NotificarRepositoryItemCheckEdit };
            this.CorreoProveedorGridColumn1 = new GridColumn() { Caption = "Correo Proveedor", FieldName = "CorreoProveedor", Name = "CorreoProveedorGridColumn1" };
            this.Plantilla1 = new GridColumn() { Caption = "Plantilla 1", FieldName = "Plantilla1", Name = "Plantilla1", ColumnEdit = this.Plantilla1RepositoryItemCheckEdit };
            this.Plantilla2 = new GridColumn() { Caption = "Plantilla 2", FieldName = "Plantilla2", Name = "Plantilla2", ColumnEdit = this.Plantilla2RepositoryItemCheckEdit };
            this.Plantilla3 = new GridColumn() { Caption = "Plantilla 3", FieldName = "Plantilla3", Name = "Plantilla3", ColumnEdit = this.Plantilla3RepositoryItemCheckEdit };
            this.Plantilla4 = new GridColumn() { Caption = "Plantilla 4", FieldName = "Plantilla4", Name = "Plantilla4", ColumnEdit = this.Plantilla4RepositoryItemCheckEdit };
            this.Plantilla5 = new GridColumn() { Caption = "Plantilla 5", FieldName = "Plantilla5", Name = "Plantilla5", ColumnEdit = this.Plantilla5RepositoryItemCheckEdit };
            this.Plantilla6 = new GridColumn() { Caption = "Plantilla 6", FieldName = "Plantilla6", Name = "Plantilla6", ColumnEdit = this.Plantilla6RepositoryItemCheckEdit };
            this.CorreoEnviado = new GridColumn() { Caption = "Correo Enviado", FieldName = "CorreoEnviado", Name = "CorreoEnviado", ColumnEdit = this.repositoryItemCheckEdit8 };
            this.msgColumn = new GridColumn() { Caption = "Mensaje Correo", FieldName = "msg", Name = "msgColumn" };
            this.ANoDocumentogridColumn = new GridColumn() { Caption = "Documento Pago", FieldName = "NoDocumentoPago", Name = "ANoDocumentogridColumn" };
            this.ARFCEmpresagridColumn = new GridColumn() { Caption = "RFC Empresa", FieldName = "RFCEmpresa", Name = "ARFCEmpresagridColumn" };
            this.AClaveProveedorgridColumn = new GridColumn() { Caption = "Clave", FieldName = "Clave", Name = "AClaveProveedorgridColumn" };
            this.ARFCProveedorgridColumn = new GridColumn() { Caption = "RFC", FieldName = "RFC", Name = "ARFCProveedorgridColumn" };
            this.ARazonSocialProvgridColumn = new GridColumn() { Caption = "Razón Social", FieldName = "RazonSocial", Name = "ARazonSocialProvgridColumn" };
            this.FechaPagogridColumn = new GridColumn() { Caption = "Fecha Pago", FieldName = "FechaPago", Name = "FechaPagogridColumn" };
            this.MonedagridColumn = new GridColumn() { Caption = "Moneda", FieldName = "Moneda", Name = "MonedagridColumn" };
            this.AMontoPagogridColumn = new GridColumn() { Caption = "Monto Pago", FieldName = "MontoPago", Name = "AMontoPagogridColumn" };
            this.ASeriePagogridColumn = new GridColumn() { Caption = "Serie Pago", FieldName = "SeriePago", Name = "ASeriePagogridColumn" };
            this.AFolioPagogridColumn = new GridColumn() { Caption = "Folio Pago", FieldName = "FolioPago", Name = "AFolioPagogridColumn" };
            this.AUUIDPagogridColumn = new GridColumn() { Caption = "UUID Pago", FieldName = "UUIDPago", Name = "AUUIDPagogridColumn" };
            this.ASerieFacturagridColumn = new GridColumn() { Caption = "Serie Factura", FieldName = "SerieFactura", Name = "ASerieFacturagridColumn" };
            this.AFolioFacturagridColumn = new GridColumn() { Caption = "Folio Factura", FieldName = "FolioFactura", Name = "AFolioFacturagridColumn" };
            this.AUUIDFacturagridColumn = new GridColumn() { Caption = "UUID Factura", FieldName = "UUIDFactura", Name = "AUUIDFacturagridColumn" };
            this.AMonedaDRgridColumn = new GridColumn() { Caption = "Moneda DR", FieldName = "MonedaDR", Name = "AMonedaDRgridColumn" };
            this.AParcialidadgridColumn = new GridColumn() { Caption = "Parcialidad", FieldName = "Parcialidad", Name = "AParcialidadgridColumn" };
            this.AFechaFacturaciongridColumn = new GridColumn() { Caption = "Fecha Facturación", FieldName = "FechaFacturacion", Name = "AFechaFacturaciongridColumn" };
            this.AImporteFacturagridColumn = new GridColumn() { Caption = "Importe Factura", FieldName = "ImporteFactura", Name = "AImporteFacturagridColumn" };
            this.AImportePagadogridColumn = new GridColumn() { Caption = "Importe Pagado", FieldName = "ImportePagado", Name = "AImportePagadogridColumn" };
            this.ASaldoFacturagridColumn = new GridColumn() { Caption = "Saldo Factura", FieldName = "SaldoFactura", Name = "ASaldoFacturagridColumn" };
            this.AUUIDComplementogridColumn = new GridColumn() { Caption = "UUID Pago SAT", FieldName = "UUIDPagoSAT", Name = "AUUIDComplementogridColumn" };
            this.AUUIDFacturaSATgridColumn = new GridColumn() { Caption = "UUID Factura SAT", FieldName = "UUIDFacturaSAT", Name = "AUUIDFacturaSATgridColumn" };
            this.AImporteFacturaSATgridColumn = new GridColumn() { Caption = "Importe Factura SAT", FieldName = "ImporteFacturaSAT", Name = "AImporteFacturaSATgridColumn" };
            this.AImportePagadoSATgridColumn = new GridColumn() { Caption = "Importe Pagado SAT", FieldName = "ImportePagadoSAT", Name = "AImportePagadoSATgridColumn" };
            this.ADif_FacturagridColumn = new GridColumn() { Caption = "Diferencia Factura", FieldName = "DiferenciaFactura", Name = "ADif_FacturagridColumn" };
            this.ADif_PagogridColumn = new GridColumn() { Caption = "Diferencia Pago", FieldName = "DiferenciaPago", Name = "ADif_PagogridColumn" };
            this.AValidarExistenciagridColumn = new GridColumn() { Caption = "Existe SAT", FieldName = "ExisteSAT", Name = "AValidarExistenciagridColumn" };
            this.AValidarDatosCgridColumn = new GridColumn() { Caption = "Datos Correctos", FieldName = "DatosCorrectos", Name = "AValidarDatosCgridColumn" };
            this.AExistenciaEmpresagridColumn = new GridColumn() { Caption = "Existe Empresa", FieldName = "ExisteEmpresa", Name = "AExistenciaEmpresagridColumn" };
            this.AEstatusPagoSATgridColumn = new GridColumn() { Caption = "Estatus SAT", FieldName = "EstatusPagoSAT", Name = "AEstatusPagoSATgridColumn" };
            this.AMensajesgridColumn = new GridColumn() { Caption = "Mensajes", FieldName = "Mensajes", Name = "AMensajesgridColumn" };
            this.SuspendLayout();
            // 
            // Ribbon
            // 
            this.SearchbarButtonItem.Caption = "Buscar";
            this.SearchbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SearchbarButtonItem_ItemClick);
            this.ExportarbarButtonItem.Caption = "Exportar";
            this.ExportarbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExportarbarButtonItem_ItemClick);
            this.NotificarbarButtonItem.Caption = "Notificar";
            this.NotificarbarButtonItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.NotificarbarButtonItem_ItemClick);
            this.ribbonPageGroup1.Text = "Reporte";
            this.ribbonPageGroup1.ItemLinks.Add(this.SearchbarButtonItem);
            this.ribbonPageGroup1.ItemLinks.Add(this.ExportarbarButtonItem);
            this.ribbonPageGroup2.Text = "Proveedores";
            this.ribbonPageGroup2.ItemLinks.Add(this.NotificarbarButtonItem);
            this.ribbonPage1.Text = "Pagos Conciliados";
            this.ribbonPage1.Groups.Add(this.ribbonPageGroup1);
            this.ribbonPage1.Groups.Add(this.ribbonPageGroup2);
            this.Ribbon.Pages.Add(this.ribbonPage1);
            // 
            // ReportegridView
            // 
            this.ReportegridView.Columns.AddRange(new GridColumn[] {
            this.NumeroColumn, this.NoDocumentoPagoColumn, this.RFCEmisorColumn, this.ClaveProveedorColumn, this.RFCProveedorColumn,
            this.RazonSocialProveedorColumn, this.FechaPagoColumn, this.FormaPagoColumn, this.MonedaColumn, this.TipoComprobanteColumn,
            this.TipoCambioColumn, this.MontoPagoColumn, this.SeriePagoColumn, this.FolioPagoColumn, this.UUIDPagoColumn,
            this.UUIDPagoSATgridColumn, this.FechaPagoSATgridColumn, this.RFCEmisorSATgridColumn, this.RFCReceptorSATgridColumn,
            this.NombreEmisorSATgridColumn, this.MonedaSATgridColumn, this.MontoPagoSATGridColumn, this.ValidarExistencia, this.ValidarDatos,
            this.ExistEmpresaColumn, this.EstatusPagoSATgridColumn, this.ErroresColumn, this.NotificarColumn, this.CorreoProveedorGridColumn1,
            this.Plantilla1, this.Plantilla2, this.Plantilla3, this.Plantilla4, this.Plantilla5, this.Plantilla6, this.CorreoEnviado, this.msgColumn});
            this.ReportegridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.gridView_RowCellStyle);
            this.ReportegridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ReportegridControl.MainView = this.ReportegridView;
            // 
            // ALLgridView
            // 
            this.ALLgridView.Columns.AddRange(new GridColumn[] {
            this.ANoDocumentogridColumn, this.ARFCEmpresagridColumn, this.AClaveProveedorgridColumn, this.ARFCProveedorgridColumn,
            this.ARazonSocialProvgridColumn, this.FechaPagogridColumn, this.MonedagridColumn, this.AMontoPagogridColumn, this.ASeriePagogridColumn,
            this.AFolioPagogridColumn, this.AUUIDPagogridColumn, this.ASerieFacturagridColumn, this.AFolioFacturagridColumn, this.AUUIDFacturagridColumn,
            this.AMonedaDRgridColumn, this.AParcialidadgridColumn, this.AFechaFacturaciongridColumn, this.AImporteFacturagridColumn,
            this.AImportePagadogridColumn, this.ASaldoFacturagridColumn, this.AUUIDComplementogridColumn, this.AUUIDFacturaSATgridColumn,
            this.AImporteFacturaSATgridColumn, this.AImportePagadoSATgridColumn, this.ADif_FacturagridColumn, this.ADif_PagogridColumn,
            this.AValidarExistenciagridColumn, this.AValidarDatosCgridColumn, this.AExistenciaEmpresagridColumn, this.AEstatusPagoSATgridColumn,
            this.AMensajesgridColumn});
            this.ALLgridView.OptionsBehavior.Editable = false;
            this.ALLgridView.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.gridView_RowCellStyle);
            this.ALLgridControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ALLgridControl.Height = 220;
            this.ALLgridControl.MainView = this.ALLgridView;
            // 
            // xERP140011
            // 
            this.Controls.Add(this.ReportegridControl);
            this.Controls.Add(this.ALLgridControl);
            this.Text = "Reporte de Pagos Conciliados";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
