/*
 * Runs ERP payment reconciliation from a ribbon form. Payment layouts are loaded through
 * CLS_PagosERP, which reports back through CallBack steps handled in CallBack_Response to drive
 * the splash, the grid and the log. Conciliar saves the loaded table, moves the files, reconciles
 * each distinct OrigenComprobante value and shows the summed totals. All messages pass through
 * Mensaje into the Bitacora buffer, which GuardarBitacora writes and empties at the end of every
 * Conciliar. Load must run before Shown or any button, since it creates CallBack, LoadingSplash
 * and PagosERP.
 */
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP;
using LORVAVEX.MINETRA.WinForms.DevExpress;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.PROCNASA.Controls;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WelteRix.Classes;
using CLS_PagoConciliado_DAL = LORVAVEX.MINETRA.Satelites.WelteRix.Core.DataLayer.ERP.CLS_PagoConciliado_DAL;

namespace WelteRix.Forms.ERP
{
    /// <summary>
    /// Conciliación de pagos ERP: carga los layouts de pagos (carpeta o archivos), guarda los válidos,
    /// los concilia contra el SAT por mes y muestra los totales. Con IsAutomatic hace todo sin usuario.
    /// </summary>
    public partial class xERP120011 : eBookGeneralRibbonForm
    {
        #region Declaraciones

        /// <summary>
        /// Carga los archivos de cada sucursal de EmpresasAuditaNETConfig.xml
        /// </summary>
        public bool Multiempresa { get; set; }
        /// <summary>
        /// Escribe los mensajes de la ejecución en un archivo de bitácora en ExitososPath
        /// </summary>
        public bool SaveLog { get; set; }
        /// <summary>
        /// Genera el TXT de los pagos sin complemento en el SAT
        /// </summary>
        public bool SavePaymentsNotIssued { get; set; }
        /// <summary>
        /// Exporta el resultado de la conciliación a CSV
        /// </summary>
        public bool SaveResult { get; set; }
        /// <summary>
        /// AUTOSTART: carga, concilia y cierra sin intervención del usuario
        /// </summary>
        public bool IsAutomatic { get; set; }

        /// <summary>
        /// Shared by loading and reconciling: LoadFiles fills dtLayoutPagos and FilesToMove, and
        /// Conciliar reads both.
        /// </summary>
        private CLS_PagosERP PagosERP;
        private CLS_BackgroundCallBack CallBack;
        private CTRL_LoadingSplash LoadingSplash;
        /// <summary>
        /// Collects timestamped lines across calls until GuardarBitacora clears it, so it holds the
        /// load messages as well as the reconciliation ones.
        /// </summary>
        private StringBuilder Bitacora = new StringBuilder();

        #endregion Declaraciones

        public xERP120011()
        {
            InitializeComponent();
        }

        #region Metodos

        private void xERP120011_Load(object sender, EventArgs e)
        {
            try
            {
                // The handler is subscribed before PagosERP receives CallBack, so the first BEGIN
                // step already reaches CallBack_Response.
                CallBack = new CLS_BackgroundCallBack();
                CallBack.Response += CallBack_Response;
                LoadingSplash = new CTRL_LoadingSplash();

                // EsMultiempresa is copied from Multiempresa here, so that property must be set
                // before the form loads.
                PagosERP = new CLS_PagosERP()
                {
                    CompanyInfo = new CLS_CompaniaBAL().GetCompaniaInfo(),
                    ConfigInfo = new CLS_ConfigERP_BAL().GetEntityObjectTopOne(),
                    CallBack = CallBack,
                    EsMultiempresa = Multiempresa
                };
            }
            catch (Exception ex)
            {
                Mensaje(string.Format("xERP120011_Load: {0}", ex.Message), true);
            }
        }

        private void xERP120011_Shown(object sender, EventArgs e)
        {
            if (!IsAutomatic)
                return;
            try
            {
                // false makes TxtPath be read as a folder rather than as a |-separated file list.
                CargarArchivos(PagosERP.ConfigInfo.TxtPath, false);
                Conciliar();
            }
            catch (Exception ex)
            {
                Mensaje(string.Format("Proceso automatico: {0}", ex.Message), true);
            }
            finally
            {
                // Closes the form whether or not the run failed; both called methods catch their
                // own exceptions, so this catch only sees failures such as reading
                // PagosERP.ConfigInfo.
                Close();
            }
        }

        private void CargarCarpetabarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            CargarArchivos(PagosERP.ConfigInfo.TxtPath, false);
        }

        private void CargarArchivosbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog() { Multiselect = true, Filter = "Layout de pagos (*.txt;*.xls;*.xlsx)|*.txt;*.xls;*.xlsx" })
            {
                // The selection is passed as one string, e.g. a.txt and b.xlsx become
                // "a.txt|b.xlsx", with true marking it as a file list.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    CargarArchivos(string.Join("|", dialog.FileNames), true);
            }
        }

        private void ConciliarbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            Conciliar();
        }

        /// <summary>
        /// Carga la carpeta o la lista de archivos (separados por |); la tabla llega por REFRESHSOURCE.
        /// </summary>
        private void CargarArchivos(string filesPath, bool IsFile)
        {
            try
            {
                // Clearing first keeps files from an earlier load from being moved again by
                // MoverArchivos.
                PagosERP.FilesToMove.Clear();
                PagosERP.LoadFiles(filesPath, IsFile);
            }
            catch (Exception ex)
            {
                Mensaje(string.Format("CargarArchivos: {0}", ex.Message), true);
            }
        }

        /// <summary>
        /// Guarda los pagos válidos, mueve los archivos, concilia cada Tipo (C/P) de los pagos guardados
        /// y muestra los totales; según las banderas genera el TXT de no emitidos, los CSV y la bitácora.
        /// </summary>
        private void Conciliar()
        {
            try
            {
                // Before any load the table is null and this yields an empty array; otherwise only
                // rows whose HasError is false count.
                DataRow[] validos = PagosERP.dtLayoutPagos == null ? new DataRow[0] : PagosERP.dtLayoutPagos.Select("HasError = false");
                if (validos.Length == 0)
                {
                    // Files are moved even when no row is valid.
                    PagosERP.MoverArchivos();
                    Mensaje("No hay pagos validos para conciliar", false);
                    return;
                }

                CLS_PagoConciliado_DAL objPagoConciliadoDAL = new CLS_PagoConciliado_DAL() { CallBack = CallBack };
                // The whole table is inserted, while the logged count below is of valid rows only.
                objPagoConciliadoDAL.InsertPagosERP(PagosERP.dtLayoutPagos);
                PagosERP.MoverArchivos();
                EscribirBitacora(string.Format("Pagos guardados: {0}", validos.Length));

                CLS_PagoConciliado_BAL objPagoConciliadoBAL = new CLS_PagoConciliado_BAL();
                int total = 0, encontrados = 0, empresa = 0;
                // Clone copies the schema without rows, so ImportRow can add rows from
                // dtLayoutPagos.
                DataTable dtNoEmitidos = PagosERP.dtLayoutPagos.Clone();
                // Each type is reconciled and queried on its own and the counts are summed; e.g. C
                // with 10 rows, 7 in SAT, and P with 5 rows, all in SAT, give total 15 and
                // encontrados 12.
                foreach (string tipo in validos.Select(r => r["OrigenComprobante"].ToString()).Distinct())
                {
                    objPagoConciliadoDAL.ConciliarPagosByMonths("", "", tipo, "");

                    DataTable dtResultado = objPagoConciliadoBAL.GetConciliacionPagos("", "", tipo, "", "", "NO").Tables[0];
                    total += dtResultado.Rows.Count;
                    // Field<bool> throws on DBNull, so ExisteSAT and ExisteEmpresa must hold
                    // values in every result row.
                    encontrados += dtResultado.AsEnumerable().Count(r => r.Field<bool>("ExisteSAT"));
                    empresa += dtResultado.AsEnumerable().Count(r => r.Field<bool>("ExisteEmpresa"));

                    // Matching is by NoDocumentoPago within this type, so every valid layout row
                    // of a payment missing from SAT is copied, one per invoice line.
                    var sinComplemento = dtResultado.AsEnumerable().Where(r => !r.Field<bool>("ExisteSAT")).Select(r => r["NoDocumentoPago"].ToString()).ToList();
                    foreach (DataRow dr in validos.Where(r => r["OrigenComprobante"].ToString() == tipo && sinComplemento.Contains(r["NoDocumentoPago"].ToString())))
                        dtNoEmitidos.ImportRow(dr);
                }

                if (SaveResult)
                    PagosERP.CreateFileCsv("");

                if (SavePaymentsNotIssued)
                    PagosERP.CreateTXTPagosERPNoEmitidos(dtNoEmitidos);

                EscribirBitacora(string.Format("Total de Pagos: {0}, Encontrados SAT: {1}, Encontrados Guardata: {2}", total, encontrados, empresa));
                // Clearing first keeps a single result control when reconciling more than once.
                ResultadosPanel.Controls.Clear();
                ResultadosPanel.Controls.Add(new ResultControl(total, encontrados, empresa));
            }
            catch (Exception ex)
            {
                Mensaje(string.Format("Conciliar: {0}", ex.Message), true);
            }
            finally
            {
                // Runs on the early return as well, so the log is saved even when there was
                // nothing to reconcile.
                LoadingSplash.CloseSplash();
                GuardarBitacora();
            }
        }

        private void CallBack_Response(CLS_BackgroundResponseInfo response)
        {
            // Steps other than the six listed are ignored.
            switch (response.StepCustom)
            {
                case "BEGIN":
                    LoadingSplash.ShowSplash(this, "Por favor espere...", string.Empty);
                    break;
                case "SHOWSPLASH":
                    LoadingSplash.SetDescription(response.MssgGral, response.MssgDet);
                    break;
                case "REFRESHSOURCE":
                    // REFRESHSOURCE is the only way the loaded table reaches the grid;
                    // CargarArchivos never binds it itself.
                    PagosgridControl.DataSource = response.TableValue;
                    PagosgridView.BestFitColumns();
                    break;
                case "PROGRAMMESSAGE":
                    EscribirBitacora(response.MssgGral);
                    break;
                case "FINISHED":
                    LoadingSplash.CloseSplash();
                    if (!string.IsNullOrEmpty(response.MssgGral))
                        Mensaje(response.MssgGral, false);
                    break;
                case "ERROR":
                    LoadingSplash.CloseSplash();
                    Mensaje(response.MssgError, true);
                    break;
            }
        }

        /// <summary>
        /// Renglones con error en rojo claro
        /// </summary>
        private void PagosgridView_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // HasError is read from the bound DataRow, so the grid source must be a table with
            // that column.
            if (Convert.ToBoolean(PagosgridView.GetDataRow(e.RowHandle)["HasError"]))
                e.Appearance.BackColor = Color.MistyRose;
        }

        /// <summary>
        /// Registra el mensaje en la bitácora; en automático los errores van a la consola y no se muestra ningún diálogo.
        /// </summary>
        private void Mensaje(string texto, bool error)
        {
            EscribirBitacora(texto);
            // In automatic mode informational messages only reach the log and errors also go to
            // the console; no dialog blocks the unattended run.
            if (IsAutomatic)
            {
                if (error)
                    Console.WriteLine(texto);
            }
            else
                MessageBox.Show(texto, error ? "Error" : "Información", MessageBoxButtons.OK, error ? MessageBoxIcon.Error : MessageBoxIcon.Information);
        }

        private void EscribirBitacora(string texto)
        {
            // Each entry is prefixed with the local time as yyyy-MM-dd HH:mm:ss.
            Bitacora.AppendLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, texto));
        }

        /// <summary>
        /// Con SaveLog escribe los mensajes de la ejecución en ExitososPath\Bitacora_yyyyMMdd_HHmmss.txt
        /// </summary>
        private void GuardarBitacora()
        {
            try
            {
                if (SaveLog)
                    File.WriteAllText(Path.Combine(PagosERP.ConfigInfo.ExitososPath, string.Format("Bitacora_{0:yyyyMMdd_HHmmss}.txt", DateTime.Now)), Bitacora.ToString());
                // Clear also runs without SaveLog, so each saved file holds only messages since
                // the last Conciliar; if the write throws, Clear is skipped and those lines carry
                // into the next file.
                Bitacora.Clear();
            }
            catch (Exception ex)
            {
                // Written to the console so a log failure raises no dialog and does not escape the
                // finally block of Conciliar.
                Console.WriteLine(string.Format("GuardarBitacora: {0}", ex.Message));
            }
        }

        #endregion Metodos
    }
}
