/*
 * Looks up reconciled payments for a date range and type, shows them in a payment grid and a
 * detail grid, colors their validation flags, exports the payment grid and emails suppliers. A
 * search fills dsGeneral. Its first table gets a running number, six Plantilla flags and the
 * CorreoEnviado and msg columns, and feeds ReportegridControl. Its second table feeds
 * ALLgridControl. Notifying depends on that search: it selects marked rows from the payment grid's
 * table, builds each email's detail table from the detail grid's table by NoDocumentoPago, and
 * writes the outcome into the CorreoEnviado and msg columns the search added. The cell-style
 * handler reads ExisteSAT, DatosCorrectos, ExisteEmpresa, EstatusPagoSAT and TipoError from the
 * row being painted.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.Setup;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;
using LORVAVEX.MINETRA.Common;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.MINETRA.WinForms.DevExpress;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;
using WelteRix.Forms.ERP;
using System.Linq;

namespace WelteRix.Forms.ERP
{
    public partial class xERP140011 : eBookGeneralRibbonForm
    {
        #region Controles

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraBars.BarButtonItem ExportarbarButtonItem;
        private DevExpress.XtraSplashScreen.SplashScreenManager splashScreenManager1;
        private DevExpress.XtraBars.BarButtonItem SearchbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem XMLbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem VerFormatoBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem DescargarXMLbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem DescargarPDFBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ResumenbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ExcelDetalladobarButtonItem;
        /// <summary>
        /// A search binds this grid to the second table of dsGeneral. crearTablaDetalle later casts
        /// its DataSource back to DataTable and filters it by NoDocumentoPago, so an email's detail
        /// rows come from whatever this grid holds at that moment.
        /// </summary>
        public DevExpress.XtraGrid.GridControl ALLgridControl;
        public DevExpress.XtraGrid.Views.Grid.GridView ALLgridView;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit Plantilla2RepositoryItemCheckEdit;
        private DevExpress.XtraGrid.Columns.GridColumn ANogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ANoDocumentogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ARFCEmpresagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AClaveProveedorgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ARFCProveedorgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ARazonSocialProvgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaPagogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FormaPagogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MonedagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TipoComprobantegridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ATipoCambiogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AMontoPagogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ASeriePagogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AFolioPagogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AUUIDPagogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AValidarExistenciagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AValidarDatosCgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AExistenciaEmpresagridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit Plantilla1RepositoryItemCheckEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit Plantilla3RepositoryItemCheckEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit Plantilla4RepositoryItemCheckEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit Plantilla5RepositoryItemCheckEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit Plantilla6RepositoryItemCheckEdit;
        private DevExpress.XtraGrid.Columns.GridColumn AErroresgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AMensajesgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AUUIDComplementogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AFechaPagogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ARFCEmisorgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ANombreEmisorgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ARFCReceptorgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AMonedagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ASerieFacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AFolioFacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AUUIDFacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AMonedaDRgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AParcialidadgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ADepartamentogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AReferenciaERPgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AFechaRegistrogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AFechaFacturaciongridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AImporteFacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AImportePagadogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ASaldoFacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AUUIDFacturaSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AFechaFacturacionSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AFechaTimbradoSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AMonedaDRSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AImportePagadoSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AImporteFacturaSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ADif_FacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ADif_PagogridColumn;
        private DevExpress.XtraBars.BarButtonItem CompararAuditbarButtonItem;
        private DevExpress.XtraGrid.Columns.GridColumn AMetodoPagogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ComentariosERPGridColumn;
        private DevExpress.XtraBars.BarButtonItem VerPagosBarButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup2;
        private DevExpress.XtraBars.BarSubItem barSubItem1;
        private DevExpress.XtraBars.BarButtonItem SelectButtonItem;
        private DevExpress.XtraBars.BarButtonItem UnselectButtonItem;
        private DevExpress.XtraBars.BarButtonItem NotificarbarButtonItem;
        /// <summary>
        /// A search binds this grid to the first table of dsGeneral, including the added No,
        /// Plantilla, CorreoEnviado and msg columns. Notification picks its rows by the Notificar
        /// column, and export writes it out through ReportegridView.
        /// </summary>
        public DevExpress.XtraGrid.GridControl ReportegridControl;
        public DevExpress.XtraGrid.Views.Grid.GridView FacturasgridView;
        private DevExpress.XtraGrid.Columns.GridColumn SerieFacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FolioFacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn UUIDFacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MonedaDRgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TipoCambioDRgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MetodoPagogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ParcialidadgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn DepartamentogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ReferenciaERPgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaRegistrogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaFacturaciongridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ImporteFacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ImportePagadogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn SaldoFacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ComentariosDetGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn UUIDFacturaSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MonedaDRSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ImportePagadoSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ImporteFacturaSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn Dif_FacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn Dif_PagogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ErroresDETgridColumn;
        public DevExpress.XtraGrid.Views.Grid.GridView ReportegridView;
        private DevExpress.XtraGrid.Columns.GridColumn CorreoEnviado;
        private DevExpress.XtraGrid.Columns.GridColumn NumeroColumn;
        private DevExpress.XtraGrid.Columns.GridColumn NoDocumentoPagoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn RFCEmisorColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ClaveProveedorColumn;
        private DevExpress.XtraGrid.Columns.GridColumn RFCProveedorColumn;
        private DevExpress.XtraGrid.Columns.GridColumn RazonSocialProveedorColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaPagoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FormaPagoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MonedaColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TipoComprobanteColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TipoCambioColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MontoPagoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn SeriePagoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FolioPagoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn UUIDPagoColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MetodoPagoERPGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ValidarExistencia;
        private DevExpress.XtraGrid.Columns.GridColumn ValidarDatos;
        private DevExpress.XtraGrid.Columns.GridColumn ExistEmpresaColumn;
        private DevExpress.XtraGrid.Columns.GridColumn NotificarColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit8;
        private DevExpress.XtraGrid.Columns.GridColumn CorreoProveedorGridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn Plantilla1;
        private DevExpress.XtraGrid.Columns.GridColumn Plantilla2;
        private DevExpress.XtraGrid.Columns.GridColumn Plantilla3;
        private DevExpress.XtraGrid.Columns.GridColumn Plantilla4;
        private DevExpress.XtraGrid.Columns.GridColumn Plantilla5;
        private DevExpress.XtraGrid.Columns.GridColumn Plantilla6;
        private DevExpress.XtraGrid.Columns.GridColumn ErroresColumn;
        private DevExpress.XtraGrid.Columns.GridColumn msgColumn;
        private DevExpress.XtraGrid.Columns.GridColumn UUIDPagoSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaPagoSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn RFCEmisorSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn RFCReceptorSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MonedaSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn MontoPagoSATGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn NombreEmisorSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaFacturacionSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaTimbradoSATgridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit NotificarRepositoryItemCheckEdit;
        private DevExpress.XtraGrid.Columns.GridColumn MetodoPagoSATgridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ExisteSATrepositoryItemCheckEdit;
        private DevExpress.XtraGrid.Columns.GridColumn TipoCambioDRSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TipoCambioSATPagogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ObligatoriogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ObligatorioPagogridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ATipoCambioDRSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ATipoCambioPagoSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn AMontoPagoSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn ATipoCambioDRgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn EstatusPagoSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn PagoSustituidogridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit PagoSustituidorepositoryItemCheckEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit EstatusPagoSATrepositoryItemCheckEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ExistePagoSATrepositoryItemCheckEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ObligatorioRepositoryItemCheckEdit;
        private DevExpress.XtraGrid.Columns.GridColumn CambioEstatusgridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit CambioEstatusPagoRepositoryItemCheckEdit;
        private DevExpress.XtraGrid.Columns.GridColumn AEstatusPagoSATgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaTimbradoSATFacturagridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn FechaFacturacionSATFacturagridColumn;
        private DevExpress.XtraBars.BarButtonItem FilterbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem btnConciliacionManual;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup3;
        private DevExpress.XtraGrid.Columns.GridColumn EstatusGridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit EstatusFacturaERPrepositoryItemCheckEdit;
        private DevExpress.XtraGrid.Columns.GridColumn AEstatusFacturaGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TipoErrorgridColumn;
        private DevExpress.XtraBars.BarButtonItem ForceBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem DeleteForceBarButtonItem;
        private DevExpress.XtraGrid.Columns.GridColumn FacturaConciliadoManualgridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn PagoConciliadoManualgridColumn;
        private DevExpress.XtraBars.BarButtonItem RecordBarButtonItem;
        private DevExpress.XtraGrid.Columns.GridColumn TipoErrorPagoGridColumn;

        #endregion Controles

        #region Declaraciones

        /// <summary>
        /// Inicio de Rango de fechas
        /// </summary>
        public String FInicio
        {
            // Passed unchanged as a string to both the reconciliation call and the query call, so
            // its format is whatever those data-layer calls accept.
            get; set;
        }
        /// <summary>
        /// Final de Rango de Fechas
        /// </summary>
        public String FFin
        {
            // Paired with FInicio in the same two calls; neither value is parsed or checked on
            // this form.
            get; set;
        }

        /// <summary>
        /// DataSet de Resultado
        /// </summary>
        public DataSet dsGeneral
        {
            // Replaced on every search with the set the query returns. Table 0 feeds the payment
            // grid and table 1 feeds the detail grid, and emails link the two by NoDocumentoPago.
            get;
            set;
        }

        /// <summary>
        /// Tipo de reporte: C = Clientes, P = Proveedores
        /// </summary>
        public string Tipo { get; set; }

        /// <summary>
        /// Concilia los pagos antes de mostrar el reporte
        /// </summary>
        public bool AutoConciliacion { get; set; }

        private string fileNameConfig = string.Empty;
        private DevExpress.Utils.OptionsLayoutGrid options;
        /// <summary>
        /// Created anew on each search that auto-reconciles; its Response event relays progress
        /// text to the splash.
        /// </summary>
        private CLS_BackgroundCallBack CallBack;
        /// <summary>
        /// Created on the first search and reused afterwards; shown at the start of each search and
        /// closed in its finally block.
        /// </summary>
        private CTRL_LoadingSplash LoadingSplash;

        /// <summary>
        /// Counts from the last search of payment rows whose ExisteSAT, ExisteEmpresa,
        /// DatosCorrectos and EstatusPagoSAT values are true; each search overwrites them.
        /// </summary>
        private int sumExisteSAT = 0;
        private int sumExisteEmpresa = 0;
        private int sumDatosCorrectos = 0;
        private int sumEstatus = 0;
        #endregion Declaraciones

        /// <summary>
        /// Only builds the controls. FInicio, FFin, Tipo and AutoConciliacion must be set by the
        /// caller before a search, because the search handler passes them straight to the data
        /// layer.
        /// </summary>
        public xERP140011()
        {
            InitializeComponent();
        }

        #region Metodos

        #region Eventos
        /// <summary>
        /// Consulta los pagos conciliados (conciliando antes si AutoConciliacion) y llena las dos rejillas y los totales.
        /// </summary>
        private void SearchbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The ??= pattern keeps one splash instance across clicks instead of creating a new
            // one per search.
            LoadingSplash = LoadingSplash ?? new CTRL_LoadingSplash();
            try
            {
                LoadingSplash.ShowSplash(this, "Por favor espere...", "Consultando pagos conciliados");
                // Reconciliation runs before the query so the query reads the reconciled results.
                // While it runs, callback messages whose StepCustom is SHOWSPLASH replace the
                // splash's general and detail text.
                if (AutoConciliacion)
                {
                    CallBack = new CLS_BackgroundCallBack();
                    CallBack.Response += r => { if (r.StepCustom == "SHOWSPLASH") LoadingSplash.SetDescription(r.MssgGral, r.MssgDet); };
                    new LORVAVEX.MINETRA.Satelites.WelteRix.Core.DataLayer.ERP.CLS_PagoConciliado_DAL() { CallBack = CallBack }.ConciliarPagosByMonths(FInicio, FFin, Tipo, "");
                }
                // The returned set must hold at least two tables, because table 0 and table 1 are
                // both read below; with fewer, indexing throws and the catch reports it.
                dsGeneral = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP.CLS_PagoConciliado_BAL().GetConciliacionPagos(FInicio, FFin, Tipo, "", "", "NO");

                DataTable pagos = dsGeneral.Tables[0];
                // These columns assume the returned table does not already have them, since
                // DataColumnCollection.Add throws DuplicateNameException on a repeated name.
                // SetOrdinal(0) moves No to the first position so the running number leads each
                // row.
                pagos.Columns.Add("No", typeof(int)).SetOrdinal(0);
                for (int i = 1; i <= 6; i++)
                    pagos.Columns.Add("Plantilla" + i, typeof(bool));
                pagos.Columns.Add("CorreoEnviado", typeof(bool));
                pagos.Columns.Add("msg", typeof(string));
                int no = 0;
                // Rows are numbered 1, 2, 3 in table order. Each Plantilla flag is true when the
                // Plantillas text contains that digit. For Plantillas "2,5", only Plantilla2 and
                // Plantilla5 come out true. A DBNull Plantillas turns into an empty string, so all
                // six flags are false.
                foreach (DataRow dr in pagos.Rows)
                {
                    dr["No"] = ++no;
                    for (int i = 1; i <= 6; i++)
                        dr["Plantilla" + i] = dr["Plantillas"].ToString().Contains(i.ToString());
                }
                // Convert.ToBoolean throws on a DBNull value, so any payment row with a null flag
                // in these four columns ends the search here and the catch shows the error.
                sumExisteSAT = pagos.AsEnumerable().Count(r => Convert.ToBoolean(r["ExisteSAT"]));
                sumExisteEmpresa = pagos.AsEnumerable().Count(r => Convert.ToBoolean(r["ExisteEmpresa"]));
                sumDatosCorrectos = pagos.AsEnumerable().Count(r => Convert.ToBoolean(r["DatosCorrectos"]));
                sumEstatus = pagos.AsEnumerable().Count(r => Convert.ToBoolean(r["EstatusPagoSAT"]));

                // Notification and export both read these data sources later, so they only have
                // data to work with once a search has bound them.
                ReportegridControl.DataSource = pagos;
                ALLgridControl.DataSource = dsGeneral.Tables[1];

                // Earlier ResultControl instances are removed first so repeated searches leave
                // only one on the form. ToList takes a copy because the control collection is
                // changed inside ForEach.
                Controls.OfType<ResultControl>().ToList().ForEach(c => Controls.Remove(c));
                Controls.Add(new ResultControl(pagos.Rows.Count, sumExisteSAT, sumExisteEmpresa));
            }
            catch (Exception ex)
            {
                // Any failure, including one from reconciliation or the flag counts, is reported
                // here. Grids bound before the failing step keep their new data, and later ones
                // keep their previous data.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Closes the splash whether or not the search succeeded.
                LoadingSplash.CloseSplash();
            }
        }

        /// <summary>
        /// Exporta la rejilla de pagos al archivo elegido (.xls, .xlsx o .pdf).
        /// </summary>
        private void ExportarbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The extension of the chosen file name picks the export format in
                // ExportToExceltoPdf. Only the payment grid is exported; the detail grid is not.
                using (SaveFileDialog dialogo = new SaveFileDialog() { Filter = "Excel 97-2003 (*.xls)|*.xls|Excel (*.xlsx)|*.xlsx|PDF (*.pdf)|*.pdf", FileName = "ReportePagosConciliados" })
                {
                    if (dialogo.ShowDialog(this) == DialogResult.OK)
                        ExportToExceltoPdf(dialogo.FileName, ReportegridView, ReportegridControl, true);
                }
            }
            catch (Exception ex)
            {
                // Errors thrown by the export calls surface here, while open and save problems are
                // reported inside ExportToExceltoPdf.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Envía el correo a cada proveedor marcado en Notificar; el resultado queda en CorreoEnviado y msg de cada fila.
        /// </summary>
        private void NotificarbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Failures are collected instead of stopping the loop, so one bad address or template
            // does not block the remaining suppliers. All messages appear together in one box at
            // the end.
            StringBuilder errores = new StringBuilder();
            // Select uses DataTable expression syntax on the table bound by the last search, so
            // the Notificar column has to come from the query result. Matching rows are visited in
            // table order.
            foreach (DataRow row in ((DataTable)ReportegridControl.DataSource).Select("Notificar = true"))
            {
                try
                {
                    EnviarCorreo(row);
                }
                catch (Exception ex)
                {
                    errores.AppendLine(ex.Message);
                }
            }
            // Rows skipped for having no template or no address do not throw, so they appear only
            // in their msg column and not in this box.
            if (errores.Length > 0)
                MessageBox.Show(errores.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Colorea los estatus (verde/rojo) y marca las celdas nombradas en TipoError.
        /// </summary>
        private void gridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // GetDataRow gives null for handles without a data row, such as group rows, and those
            // cells keep their default style.
            DataRow row = ((GridView)sender).GetDataRow(e.RowHandle);
            if (row == null)
                return;
            // The switch colors only the four status columns. The TipoError check after it splits
            // after each "SAT" or at each comma. For example,
            // "MontoPago,MontoPagoSATMoneda,MonedaSAT" gives MontoPago, MontoPagoSAT, Moneda,
            // MonedaSAT and a trailing empty piece. A cell whose field name matches a piece turns
            // yellow with black text. Because that check runs last, it overrides the green or red
            // of a status column named in TipoError.
            switch (e.Column.FieldName)
            {
                case "ExisteSAT":
                case "DatosCorrectos":
                case "ExisteEmpresa":
                    // True paints green and false paints red. ValidarStatusColores gives text and
                    // background the same color, so the cell content blends into the fill.
                    ValidarStatusColores(e, Convert.ToBoolean(e.CellValue) ? Color.Green : Color.Red);
                    break;
                // EstatusPagoSAT verdadero = pago cancelado en el SAT.
                case "EstatusPagoSAT":
                    // Colors are swapped relative to the three flags above: true paints red and
                    // false paints green.
                    ValidarStatusColores(e, Convert.ToBoolean(e.CellValue) ? Color.Red : Color.Green);
                    break;
            }
            // TipoError junta pares "Campo,CampoSAT" sin separador entre pares.
            if (row.Table.Columns.Contains("TipoError") && System.Text.RegularExpressions.Regex.Split(row["TipoError"].ToString(), "(?<=SAT),?|,").Contains(e.Column.FieldName))
                MarcarErrores(e, Color.Yellow);
        }
        #endregion Eventos


        #region CorreoElectronico
        /// <summary>
        /// Enviar los correos correspondientes
        /// </summary>
        private void EnviarCorreo(DataRow row)
        {
            int no = 0; 
            try
            {
                no = Convert.ToInt32(row["No"]);

                // Each call reads the client SMTP configuration and the company data again, so a
                // batch of notifications repeats these lookups once per row.
                CLS_EmailTemplateInfo Template = new CLS_EmailTemplateInfo();
                CLS_EmailTemplate Mail = new CLS_EmailTemplate();
                CLS_ClientConfiguration objConfigConsigna = new CLS_ClientConfiguration();
                CLS_EstuderConfigurationInfo clientconfig = objConfigConsigna.GetConfig();

                CLS_CompaniaBAL compaBAL = new CLS_CompaniaBAL();

                CLS_CompaniaInfo compania = compaBAL.GetCompaniaInfo();

                // Only the first true Plantilla flag, checked from 1 to 6, picks the template. A
                // row with Plantilla2 and Plantilla5 set uses "Plantilla ERP 2". With none set,
                // the row is marked not sent and the method returns without throwing, so the
                // caller collects no error for it.
                if (Convert.ToBoolean(row["Plantilla1"].ToString()))
                    Template = Mail.GetEmailTemplate("Plantilla ERP 1");
                else if(Convert.ToBoolean(row["Plantilla2"].ToString()))
                    Template = Mail.GetEmailTemplate("Plantilla ERP 2");
                else if (Convert.ToBoolean(row["Plantilla3"].ToString()))
                    Template = Mail.GetEmailTemplate("Plantilla ERP 3");
                else if (Convert.ToBoolean(row["Plantilla4"].ToString()))
                    Template = Mail.GetEmailTemplate("Plantilla ERP 4");
                else if (Convert.ToBoolean(row["Plantilla5"].ToString()))
                    Template = Mail.GetEmailTemplate("Plantilla ERP 5");
                else if (Convert.ToBoolean(row["Plantilla6"].ToString()))
                    Template = Mail.GetEmailTemplate("Plantilla ERP 6");
                else
                {
                    InsertarCorreosErroresyExistosos(row, false, "No se selecciono plantilla");
                    return;
                }

                // The template body holds the @Empresa, @tabla, @monto, @FechaPago and @letra
                // tokens, which are replaced below.
                string template = Template.Body;
                List<string> lstCorreoReceptor = new List<string>();

                string letra = string.Empty;
                // A null or DBNull address only records "Correo no Definido" on the row. Nothing
                // is sent and no exception reaches the caller.
                if (row["CorreoProveedor"] == null || row["CorreoProveedor"] == DBNull.Value)
                {
                    InsertarCorreosErroresyExistosos(row, false, "Correo no Definido");
                }
                else
                {
                    //Mandar correo
                    foreach (string s in row["CorreoProveedor"].ToString().Split(';'))
                        lstCorreoReceptor.Add(s.Trim());

                    double monto = Convert.ToDouble(row["MontoPago"]);
                    letra = Functions.NumeroALetra(monto);
                    // Replacements run in sequence on the growing string. Any @monto, @FechaPago
                    // or @letra text inside the detail table inserted for @tabla is therefore also
                    // replaced by the later calls.
                    template = template.Replace("@Empresa", compania.RazonSocial);

                    template = template.Replace("@tabla", crearTablaDetalle(row));

                    // @monto uses the N2 format of the current culture plus a trailing space, so
                    // 1234.5 becomes "1,234.50 " under en-US settings. @FechaPago is written as
                    // day/month/four-digit year.
                    template = template.Replace("@monto", String.Format("{0} ", Convert.ToDouble(row["MontoPago"].ToString()).ToString("N2")));
                    template = template.Replace("@FechaPago", Convert.ToDateTime(row["FechaPago"].ToString()).ToString("dd/MM/yyyy"));
                    template = template.Replace("@letra", letra);

                    // The filled text is written back into the template object because the send
                    // call reads Template.Body.
                    Template.Body = template;

                    // Sends with the server, port, login, password and SSL setting from the client
                    // configuration, passing the subject twice along with the filled body. The row
                    // is marked as sent only after this call returns.
                    CLS_Email.SendEmailMessage(clientconfig.SmtpServer, clientconfig.SmtpPort, clientconfig.SmtpLogin, clientconfig.SmtpPass,
                         clientconfig.SmtpLogin, Template.Subject, lstCorreoReceptor, Template.Subject, Template.Body,
                         false, true, null, clientconfig.SmtpSSL);
                    InsertarCorreosErroresyExistosos(row, true, "Correo Enviado");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from crearTablaDetalle or the send, marks the row as
                // not sent and is rethrown with an "EnviarCorreo: " prefix for the caller to
                // collect. A table error therefore reads "EnviarCorreo: CrearTablaDetalle: ...".
                InsertarCorreosErroresyExistosos(row, false, "Error al enviar correo");
                throw new Exception(String.Format("EnviarCorreo: {0}", ex.Message));
            }
           
        }

        /// <summary>
        /// Crea la tabla en HTML para el correo  
        /// </summary>
        private string crearTablaDetalle(DataRow complemento)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Detail rows come from the detail grid's current table rather than from dsGeneral
                // directly; after a search both point to table 1.
                DataTable dtDetalle = (DataTable)ALLgridControl.DataSource;
                // Single quotes in the document number are doubled to fit DataTable.Select string
                // literals, so AB'12 is matched as 'AB''12'. When no rows match, the table has
                // only its header.
                DataRow[] detalle = dtDetalle.Select(String.Format("NoDocumentoPago='{0}'", complemento["NoDocumentoPago"].ToString().Replace("'", "''")));

                // The header has eleven columns with fixed pixel widths, and each detail row below
                // writes exactly eleven cells in the same order.
                sb.AppendFormat("<CENTER><TABLE BORDER='0' WIDTH=1568><tr bgcolor='#6699FF'>{0}", Environment.NewLine);
                sb.AppendFormat("<TD WIDTH=148>Empresa</TD>{0}", Environment.NewLine);
                sb.AppendFormat("<TD WIDTH=115>Fecha Factura</TD>{0}", Environment.NewLine);
                sb.AppendFormat("<TD WIDTH=67>Moneda</TD>{0}", Environment.NewLine);
                sb.AppendFormat("<TD WIDTH=132>Importe Factura</TD>{0}", Environment.NewLine);
                sb.AppendFormat("<TD WIDTH=162>Documento Pago</TD>{0}", Environment.NewLine);
                sb.AppendFormat("<TD WIDTH=162>Serie Pago</TD>{0}", Environment.NewLine);
                sb.AppendFormat("<TD WIDTH=162>Folio Pago</TD>{0}", Environment.NewLine);
                sb.AppendFormat("<TD WIDTH=120>Fecha de Pago</TD>{0}", Environment.NewLine);
                sb.AppendFormat("<TD WIDTH=109>Importe Pagado</TD>{0}", Environment.NewLine);
                sb.AppendFormat("<TD WIDTH=457>UUIDPAGO</TD>{0}", Environment.NewLine);
                sb.AppendFormat("<TD WIDTH=457>UUIDFactura</TD>{0}", Environment.NewLine);
                sb.AppendFormat("</tr>{0}", Environment.NewLine);

                foreach (var row in detalle)
                {
                    // Both dates go through ToString and Convert.ToDateTime, so they must parse in
                    // the current culture. A DBNull date becomes an empty string, which throws and
                    // ends the whole table.
                    DateTime fechaFact = Convert.ToDateTime(row["FechaFacturacion"].ToString());
                    DateTime fechaPago = Convert.ToDateTime(row["FechaPago"].ToString());

                    sb.AppendFormat("<TR>{0}", Environment.NewLine);
                    sb.AppendFormat("<TD>{0}</TD>", row["RazonSocial"].ToString());
                    sb.AppendFormat("<TD>{0}</TD>", fechaFact.ToString("dd/MM/yyyy"));
                    sb.AppendFormat("<TD>{0}</TD>", row["Moneda"].ToString());
                    // Amounts use the C2 currency format of the current culture, so the symbol and
                    // separators follow the machine settings.
                    sb.AppendFormat("<TD>{0}</TD>", Convert.ToDouble(row["ImporteFactura"].ToString()).ToString("C2"));

                    sb.AppendFormat("<TD>{0}</TD>", row["NoDocumentoPago"].ToString());
                    sb.AppendFormat("<TD>{0}</TD>", row["SeriePago"].ToString());
                    sb.AppendFormat("<TD>{0}</TD>", row["FolioPago"].ToString());

                    sb.AppendFormat("<TD>{0}</TD>", fechaPago.ToString("dd/MM/yyyy"));
                    sb.AppendFormat("<TD>{0}</TD>", Convert.ToDouble(row["ImportePagado"].ToString()).ToString("C2"));
                    sb.AppendFormat("<TD>{0}</TD>", row["UUIDPago"].ToString());
                    sb.AppendFormat("<TD>{0}</TD>", row["UUIDFactura"].ToString());
                    sb.AppendFormat("</TR>", Environment.NewLine);
                }
                sb.AppendFormat("</TABLE></CENTER>{0}", Environment.NewLine);

                return sb.ToString();
            }
            catch (Exception ex)
            {
                // The rethrown message is prefixed with the method name; EnviarCorreo adds its own
                // prefix on top.
                throw new Exception(String.Format("CrearTablaDetalle: {0}", ex.Message));
            }
        }
        #endregion CorreoElectronico


        /// <summary>
        /// Inserta en los datatables correos enviados actualizados o no enviados.
        /// </summary>
        private void InsertarCorreosErroresyExistosos(DataRow row, Boolean enviado, string msj)
        {
            // Writes through the DataRow of the bound table, so the grid shows the new values.
            // Both columns exist only after a search has added them.
            row["CorreoEnviado"] = enviado;
            row["msg"] = msj;
        }


        //Cambia el Color a la celda dependiendo el estatus.
        private void ValidarStatusColores(RowCellStyleEventArgs e, Color ColorStatus)
        {
            // Text and background get the same color, so the cell reads as a solid green or red
            // block.
            e.Appearance.BackColor = ColorStatus;
            e.Appearance.ForeColor = ColorStatus;
        }

        //Cambia el Color a la celda para validar los errores.
        private void MarcarErrores(RowCellStyleEventArgs e, Color ColorStatus)
        {
            // Black text keeps the value readable on the yellow background, unlike the status
            // coloring.
            e.Appearance.BackColor = ColorStatus;
            e.Appearance.ForeColor = Color.Black;
        }

        private void ExportToExceltoPdf(string FileName, GridView DataView, GridControl GridC, bool AutoSize)
        {
            // The extension includes the dot and is compared exactly as written, for example
            // ".xlsx". Any other extension exports nothing and leaves the outcome to the existence
            // check below.
            string ext = new FileInfo(FileName).Extension;
            // These settings change the view passed in and stay changed after the export; they
            // also shape what the grid export writes.
            DataView.OptionsPrint.PrintFooter = false;
            DataView.OptionsPrint.UsePrintStyles = false;
            DataView.OptionsPrint.PrintDetails = true;
            DataView.OptionsPrint.PrintPreview = true;
            DataView.OptionsPrint.AutoWidth = AutoSize;
            DataView.OptionsPrint.ExpandAllDetails = true;
            DataView.OptionsPrint.ExpandAllGroups = true;
            DataView.OptionsBehavior.AutoPopulateColumns = true;
            DataView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            // Sizes the view's columns to their content before export.
            DataView.BestFitColumns();
            // This options object applies only to the .xlsx branch. Its TextExportMode is set to
            // Value, replacing the Text mode given to the constructor, so cell values rather than
            // display text are written.
            DevExpress.XtraPrinting.XlsxExportOptions options = new DevExpress.XtraPrinting.XlsxExportOptions(DevExpress.XtraPrinting.TextExportMode.Text);
            options.ExportMode = DevExpress.XtraPrinting.XlsxExportMode.SingleFile;
            options.TextExportMode = DevExpress.XtraPrinting.TextExportMode.Value;
            switch (ext)
            {
                case (".xls"):
                    GridC.ExportToXls(FileName);
                    break;
                case (".xlsx"):
                    GridC.ExportToXlsx(FileName, options);
                    break;
                case (".pdf"):
                    GridC.ExportToPdf(FileName);
                    break;
            }
            // A file at this path is opened with its associated program. If Process.Start fails, a
            // message shows the path instead.
            if (File.Exists(FileName))
            {
                try
                {
                    Process.Start(FileName);
                }
                catch
                {
                    String msg = "El archivo no se pudo abrir." + Environment.NewLine + Environment.NewLine + "Path: " + FileName;
                    MessageBox.Show(msg, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            else
            {
                String msg = "El archivo no se pudo guardar." + Environment.NewLine + Environment.NewLine + "Path: " + FileName;
                MessageBox.Show(msg, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // This closing message appears after either branch above, including after the
            // save-failure message.
            MessageBox.Show("Exportación Terminada", "Exportación", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion



    }
}
