/*
 * Reconciles ERP payment records against SAT data. ConciliarPagosByMonths cuts a date range, or
 * every month reported by GetAllMonthsPagosERP, into windows and passes each one to Conciliar,
 * which runs the reconciliation stored procedure. ValidarResultados first loads the tolerance
 * configuration through CargarRangos into the Config field. It then classifies each returned row
 * into a notification template with marcarPlantilla and splits the rows into a payment header
 * table and an invoice detail table. SaveResults stamps audit columns and folio numbers onto both
 * tables and writes them in batches of up to 1000 headers through MySqlBulkCopy, with progress
 * reported through CallBack events at each stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using System.Linq;
using System.Reflection;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.PROCNASA.DataAccess;

namespace LORVAVEX.MINETRA.Satelites.WelteRix.Core.DataLayer.ERP
{
    public class CLS_PagoConciliado_DAL : AuditaNET.Core.DataLayer.ERP.CLS_PagoConciliado_DAL
    {
        #region "Atributos"
        /// <summary>
        /// Stored procedure run once per date window by Conciliar; its result columns (ExisteSAT,
        /// ImportePagado, ImportePagadoSAT, UUIDFacturaSAT and the rest) are the ones
        /// ValidarResultados reads, and an ERRORMESSAGE column signals a failure.
        /// </summary>
        private const string ProcedimientoConciliacion = "usp_PAGOSERP_CONCILIAR";
        /// <summary>
        /// Destination tables for InsertBulk: rows of the Encabezado table go to HeaderTableName
        /// and invoice rows to DetailTableName.
        /// </summary>
        private string HeaderTableName;
        private string DetailTableName;
        private string errorpago = string.Empty;
        private string errorfactura = string.Empty;
        /// <summary>
        /// Filled by CargarRangos at the start of every ValidarResultados call;
        /// DiferenciaCantidades is the amount tolerance and FechaEntradaVigor the cutoff date for
        /// mandatory complements.
        /// </summary>
        private CLS_ConfigERPInfo Config;

        #endregion
        #region "Constructores"

        public CLS_PagoConciliado_DAL()
        {
            // Fixed in the constructor, so every batch flushed by SaveResults lands in the same
            // two tables.
            HeaderTableName = "PagosConciliadosEnc";
            DetailTableName = "PagosConciliadosDet";
        }

        #endregion
        #region "Métodos Públicos"

        /// <summary>
        /// Realiza la conciliación entre montos del ERP vs SAT
        /// </summary>
        /// <param name="inicio">Fecha inicio del rango de conciliación</param>
        /// <param name="final">Fecha fín del rango de conciliación</param>
        /// <param name="Tipo">P: COMPLEMENTOS DE PAGO - I: FACTURAS DE INGRESOS - E: FACTURAS DE EGRESOS</param>
        public void ConciliarPagosByMonths(string inicio, string final, string Tipo, string RFCs)
        {
            try
            {
                // BEGIN here and FINISHED at the end bracket the whole run; FINISHED is skipped
                // whenever any window throws, because the exception leaves the try block first.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "BEGIN" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Realizando conciliación" });
                CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "PROGRAMMESSAGE", MssgGral = "Conciliando Pagos..." });

                // With both dates given, the range is cut into month windows; if either date is
                // null or empty, the months come from the ERP data in the else branch instead.
                if (!string.IsNullOrEmpty(inicio) && !string.IsNullOrEmpty(final))
                {
                    // Convert.ToDateTime parses with the current culture. GetMonthsBetween returns
                    // one date per completed month before the final month, e.g. 2024-01-01 to
                    // 2024-03-31 yields [2024-01-31, 2024-02-29].
                    var result = GetMonthsBetween(Convert.ToDateTime(inicio), Convert.ToDateTime(final));
                    // An empty list means the dates are less than one whole month apart (for
                    // example 2024-01-05 to 2024-01-20), so the else branch reconciles the exact
                    // range in a single call.
                    if (result != null && result.Count > 0)
                    {
                        // Each list entry becomes one window. With [2024-01-31, 2024-02-29] and
                        // range 2024-01-01..2024-03-31, i=0 gives 2024-01-01..2024-01-31 and i=1,
                        // the last, gives 2024-02-01..2024-03-31, because the last window always
                        // ends at the caller's end date.
                        for (var i = 0; i < result.Count; i++)
                        {
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = string.Format("Realizando conciliación del Mes {0} año {1} ", result[i].Month, result[i].Year) });
                            // A fresh Hashtable per window, since the keys are added with Add and
                            // a reused table would throw on the duplicate keys.
                            var Parameters = new Hashtable();
                            // The first window starts at the caller's exact start date; every
                            // later window starts on day 1 of its month.
                            if (i == 0) Parameters.Add("@FHAINI", Convert.ToDateTime(inicio).ToString("yyyy-MM-dd"));
                            else Parameters.Add("@FHAINI", new DateTime(result[i].Year, result[i].Month, 1).ToString("yyyy-MM-dd"));

                            // The last window ends at the caller's exact end date; earlier ones
                            // end on the last day of their month, taken from DaysInMonth so
                            // February and leap years come out right.
                            if (i == result.Count - 1) Parameters.Add("@FHAFIN", Convert.ToDateTime(final).ToString("yyyy-MM-dd"));
                            else
                            {
                                var num_days = DateTime.DaysInMonth(result[i].Year, result[i].Month);
                                Parameters.Add("@FHAFIN", new DateTime(result[i].Year, result[i].Month, num_days).ToString("yyyy-MM-dd"));
                            }

                            // @TIPO and @RFC are passed through unchanged for every window, and
                            // @ISRFCorNDP is always sent as an empty string.
                            Parameters.Add("@TIPO", Tipo);
                            Parameters.Add("@RFC", RFCs);
                            Parameters.Add("@ISRFCorNDP", "");

                            // Windows run one after another; each Conciliar call saves its own
                            // results, so an exception stops the loop but leaves earlier windows
                            // already stored.
                            Conciliar(Parameters);
                        }
                    }
                    else
                    {
                        // Single-window case: the procedure receives the caller's dates as they
                        // are.
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Realizando conciliación" });
                        var Parameters = new Hashtable();
                        Parameters.Add("@FHAINI", Convert.ToDateTime(inicio).ToString("yyyy-MM-dd"));
                        Parameters.Add("@FHAFIN", Convert.ToDateTime(final).ToString("yyyy-MM-dd"));
                        Parameters.Add("@TIPO", Tipo);
                        Parameters.Add("@RFC", RFCs);
                        Parameters.Add("@ISRFCorNDP", "");

                        Conciliar(Parameters);
                    }

                }
                else
                {
                    // Without dates, GetAllMonthsPagosERP supplies the months to process; every
                    // row needs numeric ANIOPAGO and MESPAGO values or Convert.ToInt32 or the
                    // DateTime constructor throws.
                    var AllDates = GetAllMonthsPagosERP(Tipo);

                    if (AllDates != null && AllDates.Rows.Count > 0)
                    {
                        // Each returned month is reconciled as a whole calendar month, e.g.
                        // ANIOPAGO 2024 and MESPAGO 2 give 2024-02-01..2024-02-29. A null or empty
                        // table reconciles nothing and still ends with FINISHED.
                        foreach (DataRow date in AllDates.Rows)
                        {
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo
                            {
                                StepCustom = "SHOWSPLASH",
                                MssgGral = "Por favor espere...",
                                MssgDet = $"Realizando conciliación del Mes {date["MESPAGO"]} y Año {date["ANIOPAGO"]} "
                            });
                            var Parameters = new Hashtable();

                            Parameters.Add("@FHAINI", new DateTime(Convert.ToInt32(date["ANIOPAGO"].ToString()), Convert.ToInt32(date["MESPAGO"].ToString()), 1).ToString("yyyy-MM-dd"));

                            var days = DateTime.DaysInMonth(Convert.ToInt32(date["ANIOPAGO"].ToString()), Convert.ToInt32(date["MESPAGO"].ToString()));
                            Parameters.Add("@FHAFIN", new DateTime(Convert.ToInt32(date["ANIOPAGO"].ToString()), Convert.ToInt32(date["MESPAGO"].ToString()), days).ToString("yyyy-MM-dd"));

                            Parameters.Add("@TIPO", Tipo);
                            Parameters.Add("@RFC", RFCs);
                            Parameters.Add("@ISRFCorNDP", "");

                            Conciliar(Parameters);
                        }
                    }

                }

                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED" });
            }
            catch (Exception ex) { throw new Exception(string.Format("{0}{1}", "ConciliarPagosByMonths: ", ex.Message)); }
        }

        /// <summary>
        /// Returns dates stepping back from 'to' in whole months, one per complete month between
        /// the two dates, oldest first; the month of 'to' itself is never in the list.
        /// </summary>
        private List<DateTime> GetMonthsBetween(DateTime from, DateTime to)
        {
            // Swapping the arguments makes the order in which the dates are passed irrelevant.
            if (from > to) return GetMonthsBetween(to, from);
            // Counts calendar-month boundaries crossed: for 2024-01-15 and 2024-03-10 this is
            // (2024*12+2) - (2024*12+0) = 2.
            var monthDiff = Math.Abs((to.Year * 12 + (to.Month - 1)) - (from.Year * 12 + (from.Month - 1)));
            // A partial last month does not count: in the example 2024-01-15 plus two months is
            // 2024-03-15, later than 2024-03-10, so monthDiff drops to 1.
            if (from.AddMonths(monthDiff) > to || to.Day < from.Day)
            {
                monthDiff -= 1;
            }

            var result = new List<DateTime>();
            // Builds oldest first: with monthDiff 1 and to = 2024-03-10 the only entry is
            // 2024-02-10. AddMonths clamps the day, so 2024-03-31 minus one month gives
            // 2024-02-29.
            for (var i = monthDiff; i >= 1; i--)
            {
                result.Add(to.AddMonths(-i));
            }
            return result;
        }
        #endregion
        #region "Métodos Privados"

        /// <summary>
        /// Realiza la conciliación entre montos del ERP vs SAT
        /// </summary>
        /// <param name="Parameters">Fecha inicio y fecha fin para realizar la conciliación</param>
        public void Conciliar(Hashtable Parameters)
        {
            try
            {
                // The procedure reads @FHAINI, @FHAFIN, @TIPO, @RFC and @ISRFCorNDP from the
                // Hashtable; 3600 is passed as the timeout argument of SqlHelper.
                var result = SqlHelper.GetTableFromStoredProcedure(ProcedimientoConciliacion, Parameters, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString, 3600);
                // An ERRORMESSAGE column with at least one row counts as a failure reported by the
                // procedure, and only the first row's message is surfaced.
                if (result != null && result.Columns.Contains("ERRORMESSAGE") && result.Rows.Count > 0)
                    throw new Exception(string.Format("{0}{1}", "usp_RPT_CONCILIACION_PAGOSERP: ", result.Rows[0]["ERRORMESSAGE"].ToString()));

                // A null or empty result saves nothing for this window and raises no error.
                if (result != null && result.Rows.Count > 0)
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Validando resultados" });
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "PROGRAMMESSAGE", MssgGral = "Procesando Pagos Conciliados..." });
                    // ValidarResultados adds columns to this same DataTable through ref and
                    // returns the header/detail split; Parameters must hold @TIPO or the ToString
                    // call throws.
                    var resultados = ValidarResultados(ref result, Parameters["@TIPO"].ToString());

                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = "Guardando conciliación" });
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "PROGRAMMESSAGE", MssgGral = "Guardando Pagos Conciliados" });
                    // Results are written before the caller moves on to the next window.
                    SaveResults(resultados);
                }
            }
            catch (Exception ex) { throw new Exception(string.Format("{0}{1}", "Conciliar: ", ex.Message)); }
        }

        /// <summary>
        /// Classifies every row of the procedure result. It fills DiferenciaPago and
        /// DiferenciaFactura and compares RFCs, currency, amounts, payment method and UUIDs. The
        /// outcome goes into Mensajes, Errores and TipoError, and through marcarPlantilla into
        /// Plantillas, Notificar, ExisteSAT and DatosCorrectos.
        /// </summary>
        private DataSet ValidarResultados(ref DataTable datos, string tipo)
        {
            try
            {
                // Each entry is {DiasMinimo, DiasMaximo} for one configured template; indexes 3, 4
                // and 5 are read below, so at least six templates are needed or an
                // IndexOutOfRangeException is rewrapped. A maximum of 0 means no upper limit.
                int[][] Rangos = CargarRangos();
                decimal dif_cant = 0.0m;
                // MinValue acts as 'no cutoff', making every row that is absent from SAT
                // mandatory; dif_cant of 0 makes any amount difference an error. Both defaults
                // stay in place only while Config is null.
                DateTime fechaEntradaVigor = DateTime.MinValue;
                if (Config != null)
                {
                    dif_cant = Config.DiferenciaCantidades;
                    fechaEntradaVigor = Config.FechaEntradaVigor;
                }

                // These columns must not already be in the procedure result, or Columns.Add throws
                // a DuplicateNameException; they are filled per row below and read again by
                // GetTableWithDetails, GetPagos and SaveResults.
                datos.Columns.Add("NUM_DOC", typeof(int));
                datos.Columns.Add("Notificar", typeof(bool));
                datos.Columns.Add("Mensajes");
                datos.Columns.Add("DatosCorrectos", typeof(bool));
                datos.Columns.Add("Plantillas", typeof(string));
                datos.Columns.Add("Errores", typeof(string));
                datos.Columns.Add("TipoError", typeof(string));
                datos.Columns.Add("Obligatorio", typeof(bool));
                datos.Columns.Add("DocumentopagoUUIDMAESTRA", typeof(string));

                // contador gives each row a 0-based NUM_DOC; SaveResults later replaces NUM_DOC on
                // the detail copies with their header's folio number.
                int contador = 0;

                string mensaje, mensajeerror;

                foreach (DataRow row in datos.Rows)
                {
                    // 'Vacio' stands in for a missing payment document number so it can form part
                    // of the grouping key built below; SaveResults turns it back into an empty
                    // string before storing.
                    if (row["NoDocumentoPago"] == DBNull.Value || row["NoDocumentoPago"] == null || string.IsNullOrEmpty(row["NoDocumentoPago"].ToString()))
                        row["NoDocumentoPago"] = "Vacio";
                    row["NUM_DOC"] = contador;
                    mensajeerror = string.Empty;
                    mensaje = string.Empty;
                    // Every row starts as mandatory; only the not-in-SAT branch with an invoice
                    // dated before FechaEntradaVigor clears this.
                    row["Obligatorio"] = true;

                    //SI EXISTE RELACIONADO EN EL SAT
                    if (Convert.ToBoolean(row["ExisteSAT"]))
                    {
                        // Unparseable dates become 2000-01-01 so the later Convert.ToDateTime
                        // calls on FechaPago in this branch cannot fail; such a row then counts as
                        // many days old in the range checks.
                        if (!DateTime.TryParse(row["FechaFacturacion"].ToString(), out _))
                            row["FechaFacturacion"] = Convert.ToDateTime("2000-01-01");
                        if (!DateTime.TryParse(row["FechaPago"].ToString(), out _))
                            row["FechaPago"] = Convert.ToDateTime("2000-01-01");
                        if (!DateTime.TryParse(row["FechaRegistro"].ToString(), out _))
                            row["FechaRegistro"] = Convert.ToDateTime("2000-01-01");

                        // The absolute difference is stored whenever both sides are non-null,
                        // whether or not it exceeds the tolerance, e.g. ERP 100.00 and SAT 99.50
                        // store 0.50.
                        if (row["ImportePagado"] != DBNull.Value && row["ImportePagadoSAT"] != DBNull.Value)
                        {
                            var dif_monto_erp = Convert.ToDecimal(row["ImportePagado"].ToString());
                            var dif_monto_sat = Convert.ToDecimal(row["ImportePagadoSAT"].ToString());
                            row["DiferenciaPago"] = Math.Abs(dif_monto_erp - dif_monto_sat);
                        }
                        if (row["ImporteFactura"] != DBNull.Value && row["ImporteFacturaSAT"] != DBNull.Value)
                        {
                            var dif_monto_erp = Convert.ToDecimal(row["ImporteFactura"].ToString());
                            var dif_monto_sat = Convert.ToDecimal(row["ImporteFacturaSAT"].ToString());
                            row["DiferenciaFactura"] = Math.Abs(dif_monto_erp - dif_monto_sat);
                        }

                        // For payment complements ('P') the company must be the SAT receiver and
                        // the counterparty the SAT issuer; for any other tipo the roles are
                        // reversed. Comparison ignores case and surrounding spaces.
                        if (tipo == "P")
                        {
                            //RFC RECEPTOR
                            if (row["RFCEmpresa"].ToString().Trim().ToUpper() != row["RFCReceptorSAT"].ToString().Trim().ToUpper())
                            {
                                mensaje = "Complementos con diferencia";
                                mensajeerror += "RFC Receptor no coinciden| ";
                                row["TipoError"] += "RFCEmpresa,RFCReceptorSAT";
                            }
                            //RFC FACTURA
                            if (row["RFC"].ToString().Trim().ToUpper() != row["RFCEmisorSAT"].ToString().Trim().ToUpper())
                            {
                                mensaje = "Complementos con diferencia";
                                mensajeerror += "RFC Proveedor no coinciden| ";
                                row["TipoError"] += "RFC,RFCEmisorSAT";
                            }
                        }
                        else
                        {
                            if (row["RFCEmpresa"].ToString().Trim().ToUpper() != row["RFCEmisorSAT"].ToString().Trim().ToUpper())
                            {
                                mensaje = "Complementos con diferencia";
                                mensajeerror += "RFC Emisor no coinciden| ";
                                row["TipoError"] += "RFCEmpresa,RFCEmisorSAT";
                            }
                            if (row["RFC"].ToString().Trim().ToUpper() != row["RFCReceptorSAT"].ToString().Trim().ToUpper())
                            {
                                mensaje = "Complementos con diferencia";
                                mensajeerror += "RFC Cliente no coinciden| ";
                                row["TipoError"] += "RFC,RFCReceptorSAT";
                            }
                        }

                        // The field checks only run when SAT returned a related invoice UUID;
                        // without one the row gets the 'not related' error in the else branch.
                        if (row["UUIDFacturaSAT"] != DBNull.Value && !string.IsNullOrEmpty(row["UUIDFacturaSAT"].ToString()))
                        {
                            //MONEDA
                            string moneda_error = string.Empty, moneda_error2 = string.Empty, moneda_error_TipoError = string.Empty;
                            // A currency mismatch is held in local variables instead of being
                            // written at once, because a paid amount within tolerance clears it
                            // further down.
                            if (row["MonedaDR"].ToString().Trim().ToUpper() != row["MonedaDRSAT"].ToString().Trim().ToUpper())
                            {
                                moneda_error = "Monedas no coinciden |";
                                moneda_error_TipoError += string.Format("{0},MonedaDRSAT", "MonedaDR");
                            }
                            //IMPORTE PAGADO
                            if (row["ImportePagado"].ToString().Trim() != row["ImportePagadoSAT"].ToString().Trim())
                            {
                                // The paid amounts were compared as trimmed text; reaching here
                                // means the text differs, so an empty side only adds a note, and
                                // '100.00' against '100.0' still goes on to the numeric tolerance
                                // test.
                                if (string.IsNullOrEmpty(row["ImportePagado"].ToString()))
                                    mensajeerror += "No se cargo el importe pagado ";
                                if (string.IsNullOrEmpty(row["ImportePagadoSAT"].ToString()))
                                    mensajeerror += "No se pudo recuperar el importe pagado ";

                                // With both amounts present they are parsed; a non-numeric amount,
                                // or an empty TipoCambioDR, makes Convert.ToDecimal throw and
                                // aborts the whole run.
                                if (!string.IsNullOrEmpty(row["ImportePagado"].ToString())
                                && !string.IsNullOrEmpty(row["ImportePagadoSAT"].ToString()))
                                {
                                    var monto_erp = Convert.ToDecimal(row["ImportePagado"].ToString().Trim());
                                    var monto_sat = Convert.ToDecimal((row["ImportePagadoSAT"].ToString().Trim()));
                                    var tipocambio_erp = Convert.ToDecimal(row["TipoCambioDR"].ToString().Trim());
                                    var tipocambio_sat = string.IsNullOrEmpty(row["TipoCambioDRSAT"].ToString()) ? 1 : Convert.ToDecimal((row["TipoCambioDRSAT"].ToString().Trim()));
                                    var fecha_aux_consulta = Convert.ToDateTime(row["FechaPago"].ToString());
                                    row["DiferenciaPago"] = Math.Abs(monto_erp - monto_sat);
                                    // With DiferenciaCantidades 0.50, ERP 100.00 against SAT
                                    // 100.30 differs by 0.30, which is within tolerance, so no
                                    // error is added and any pending currency mismatch is dropped;
                                    // ERP 100.00 against SAT 101.00 adds the error.
                                    if (monto_erp != monto_sat && Math.Abs(monto_erp - monto_sat) > dif_cant)
                                    {
                                        mensajeerror += "Importes Pagado no coinciden| ";
                                        row["TipoError"] += string.Format("{0},ImportePagadoSAT", "ImportePagado");
                                        mensaje = "Complementos con diferencia";
                                    }
                                    else
                                    {
                                        moneda_error = string.Empty;
                                        moneda_error_TipoError = string.Empty;
                                    }
                                }
                            }

                            // The currency mismatch survives when the paid amounts match as text,
                            // when one of them is empty, or when their difference exceeds the
                            // tolerance.
                            mensajeerror += moneda_error;
                            row["TipoError"] += moneda_error_TipoError;

                            //IMPORTE FACTURA
                            if (row["ImporteFactura"].ToString().Trim() != row["ImporteFacturaSAT"].ToString().Trim())
                            {
                                if (!string.IsNullOrEmpty(row["ImporteFactura"].ToString())
                                && !string.IsNullOrEmpty(row["ImporteFacturaSAT"].ToString()))
                                {
                                    // Invoice totals are only compared when the ERP total is
                                    // positive. Each side is multiplied by its own exchange rate:
                                    // an empty SAT rate counts as 1, and a rate of zero or less
                                    // leaves the amount unconverted.
                                    if (Convert.ToDecimal(row["ImporteFactura"].ToString()) > 0)
                                    {
                                        var monto_erp = Convert.ToDecimal(row["ImporteFactura"].ToString().Trim());
                                        var monto_sat = Convert.ToDecimal((row["ImporteFacturaSAT"].ToString().Trim()));
                                        var tipocambio_erp = Convert.ToDecimal(row["TipoCambioDR"].ToString().Trim());
                                        var tipocambio_sat = string.IsNullOrEmpty(row["TipoCambioDRSAT"].ToString()) ? 1 : Convert.ToDecimal((row["TipoCambioDRSAT"].ToString().Trim()));
                                        // Example: ERP 100 at rate 20 gives 2000, and SAT 2000
                                        // with no rate gives 2000, so they match even though the
                                        // raw texts differ.
                                        var monto_import_1 = tipocambio_erp > 0 ? tipocambio_erp * monto_erp : monto_erp;
                                        var monto_import_2 = tipocambio_sat > 0 ? tipocambio_sat * monto_sat : monto_sat;

                                        if (monto_import_1 != monto_import_2 && Math.Abs(monto_import_1 - monto_import_2) > dif_cant)
                                        {
                                            mensaje = "Complementos con diferencia";
                                            mensajeerror += "Importes de Facturas no coinciden| ";
                                            row["TipoError"] += string.Format("{0},ImporteFacturaSAT", "ImporteFactura");
                                        }
                                    }
                                }
                            }
                            //METODO DE PAGO
                            if (row["MetodoPagoSAT"] != DBNull.Value && !string.IsNullOrEmpty(row["MetodoPagoSAT"].ToString()))
                            {
                                // An ERP row without a payment method is compared as PPD, and the
                                // whole check is skipped when SAT has no method.
                                string metodo = "PPD";
                                if (row["MetodoPago"] != DBNull.Value && !string.IsNullOrWhiteSpace(row["MetodoPago"].ToString()))
                                    metodo = Convert.ToString(row["MetodoPago"]).Trim();

                                if (metodo != Convert.ToString(row["MetodoPagoSAT"]).Trim())
                                {
                                    mensaje = "Complementos con diferencia";
                                    mensajeerror += "Métodos de pago no coinciden| ";
                                    row["TipoError"] += string.Format("{0},MetodoPagoSAT", "MetodoPago");
                                }
                            }
                        }
                        else
                        {
                            mensaje = "Complementos con diferencia";
                            mensajeerror += "UUID Factura no se encuentra relacionado|";
                        }

                        // The checks found errors, so the template depends on the days since
                        // FechaPago: with Rangos[4] = {30, 0}, a payment 45 days old gets template
                        // 5 and one 10 days old gets template 2.
                        if (!string.IsNullOrEmpty(mensajeerror))
                        {
                            int dias = (DateTime.Today - Convert.ToDateTime(row["FechaPago"].ToString())).Days;
                            if (dias >= Rangos[4][0] && (dias <= Rangos[4][1] || Rangos[4][1] == 0))
                            {
                                marcarPlantilla(row, 5);
                            }
                            else
                            {
                                marcarPlantilla(row, 2);
                            }
                            // A cancelled invoice only changes the messages; the template already
                            // chosen stays.
                            if (Convert.ToBoolean(row["EstatusFacturaERPEnSAT"]))
                            {
                                mensaje = "Factura Cancelada";
                                mensajeerror += " Factura Cancelada|";
                            }
                        }
                        else
                        {
                            // No field errors so far: the ERP and SAT invoice UUIDs are still
                            // compared, ignoring case.
                            if (!row["UUIDFactura"].ToString().Trim().ToUpper().Equals(row["UUIDFacturaSAT"].ToString().Trim().ToUpper()))
                            {
                                mensaje = "Complementos con diferencia";
                                mensajeerror += "UUID de facturas no coinciden| ";
                                row["TipoError"] += string.Format("{0},UUIDFacturaSAT", "UUIDFactura");
                            }
                            // Fully matching rows: a cancelled SAT payment gets template 4, which
                            // also sets ExisteSAT false; otherwise template 0 only resets the
                            // flags to Notificar false, ExisteSAT true and DatosCorrectos true.
                            if (string.IsNullOrEmpty(mensajeerror))
                            {
                                if (Convert.ToBoolean(row["EstatusPagoSAT"]))
                                {
                                    mensaje = "Pago Cancelado";
                                    mensajeerror = mensaje;
                                    marcarPlantilla(row, 4);
                                }
                                else
                                {
                                    mensaje = "OK";
                                    mensajeerror = mensaje;
                                    marcarPlantilla(row, 0);
                                }

                                // Substitution is appended to the message for both outcomes above
                                // and does not change the template.
                                if (Convert.ToBoolean(row["SustitucionPago"]))
                                {
                                    mensajeerror += " El pago fue sustituido|";
                                    mensaje = mensajeerror;
                                }
                            }
                            else
                            {
                                // Only a UUID mismatch reaches here; Rangos[5] chooses template 6
                                // inside its day range and template 3 outside it.
                                int dias = (DateTime.Today - Convert.ToDateTime(row["FechaPago"].ToString())).Days;
                                if (dias >= Rangos[5][0] && (dias <= Rangos[5][1] || Rangos[5][1] == 0))
                                {
                                    marcarPlantilla(row, 6);
                                }
                                else
                                {
                                    marcarPlantilla(row, 3);
                                }
                            }
                        }

                    }
                    //Si no existe relacionadó en el SAT
                    else
                    {
                        // Without a SAT match, FechaFacturacion is normalised here the same way, so
                        // an unparseable value becomes 2000-01-01 instead of aborting the run.
                        if (!DateTime.TryParse(row["FechaFacturacion"].ToString(), out _))
                            row["FechaFacturacion"] = Convert.ToDateTime("2000-01-01");
                        // From here the invoice date, not the payment date, drives the day count.
                        var fecha_factura = Convert.ToDateTime(row["FechaFacturacion"].ToString());
                        // The complement is mandatory when no cutoff is configured or the invoice
                        // is dated on or after it; Rangos[3] then chooses template 4 inside its
                        // day range and template 1 outside it.
                        if (fechaEntradaVigor == DateTime.MinValue || fecha_factura >= fechaEntradaVigor)
                        {
                            mensaje = "No se encontro Complemento de Pago";
                            mensajeerror = mensaje;
                            int dias = (DateTime.Today - fecha_factura).Days;
                            if (dias >= Rangos[3][0] && (dias <= Rangos[3][1] || Rangos[3][1] == 0))
                            {
                                marcarPlantilla(row, 4);
                            }
                            else
                            {
                                marcarPlantilla(row, 1);
                            }
                            if (Convert.ToBoolean(row["EstatusPagoSAT"]))
                            {
                                mensaje = "Pago Cancelado";
                                mensajeerror += "| Pago Cancelado";
                                row["ExisteSAT"] = false;
                            }
                        }
                        else
                        {
                            // Invoices before the cutoff are not mandatory: template 999 clears
                            // ExisteSAT and DatosCorrectos without adding a template number, and
                            // Notificar stays false.
                            row["Obligatorio"] = false;
                            mensajeerror = "Complemento no Obligatorio para esta fecha.";
                            mensaje = mensajeerror;
                            marcarPlantilla(row, 999);
                            if (Convert.ToBoolean(row["EstatusPagoSAT"]))
                            {
                                mensajeerror += "| Pago Cancelado";
                                mensaje = "Pago Cancelado";
                            }
                        }

                        // If SAT has a payment UUID but the ERP payment or invoice UUID is
                        // missing, a pending note is added; both cases append the same text.
                        if (row["UUIDPagoSAT"] != DBNull.Value && !string.IsNullOrEmpty(row["UUIDPagoSAT"].ToString()))
                        {
                            if (row["UUIDPago"] == DBNull.Value || string.IsNullOrEmpty(row["UUIDPago"].ToString()))
                                mensajeerror += "| UUID de Pago/Factura Pendiente.";
                            else if (row["UUIDFactura"] == DBNull.Value || string.IsNullOrEmpty(row["UUIDFactura"].ToString()))
                                mensajeerror += "| UUID de Pago/Factura Pendiente.";
                        }

                        if (Convert.ToBoolean(row["EstatusFacturaERPEnSAT"]))
                            mensajeerror += "| Factura Cancelada";
                    }
                    // The grouping key is NoDocumentoPago followed by UUIDPagoSAT, e.g. 'P-10' and
                    // 'ABC' give 'P-10ABC'; rows with 'Vacio' and no SAT UUID all share the key
                    // 'Vacio' and fold into one header.
                    row["DocumentopagoUUIDMAESTRA"] = $"{row["NoDocumentoPago"].ToString()}{row["UUIDPagoSAT"].ToString()}";

                    // Manual reconciliation overrides a failed row: the messages become OK and
                    // TipoError is cleared, but DatosCorrectos stays false here; GetPagos later
                    // reports such a group as correct.
                    if (!Convert.ToBoolean(row["DatosCorrectos"]) && Convert.ToBoolean(row["FacturaConciliadoManual"]))
                    {
                        mensaje = "OK - Conciliado Manualmente por diferencias";
                        mensajeerror = "OK";
                        row["TipoError"] = "";
                    }
                    else if (Convert.ToBoolean(row["DatosCorrectos"]) && Convert.ToBoolean(row["FacturaConciliadoManual"]))
                    {
                        // A row that now passes while still flagged as manually reconciled has its
                        // FORZADO manual record, if any, deleted and inserted again with Id 0 and
                        // Accion 'ELIMINADO AUTOMATICO'. This runs once for each such row,
                        // separately from the transaction of the later bulk insert.
                        var manualrep = new CLS_ConciliacionManualREP_DAL();
                        var manual = manualrep.GetEntityObjectByNoDocumentoPago(Convert.ToString(row["NoDocumentoPago"]), Convert.ToString(row["UUIDPagoSAT"]),"FORZADO");
                        if (manual != null && manual.Id > 0)
                        {
                            manualrep.Delete(manual.Id);
                            manual.Id = 0;
                            manual.Accion = "ELIMINADO AUTOMATICO";
                            manualrep.Insert(manual);
                        }                        
                    }

                    // Mensajes and Errores are written last, so the manual-reconciliation
                    // overrides above take precedence.
                    row["Mensajes"] = mensaje;
                    row["Errores"] = mensajeerror;
                    contador++;
                }

                // Returns a DataSet whose table 'Encabezado' has one row per grouping key and
                // table 'Detalles' one row per input row.
                return GetTableWithDetails(datos);
            }
            catch (Exception ex) { throw new Exception(string.Format("{0}{1}", "ValidarResultados: ", ex.Message)); }
        }

        /// <summary>
        /// Stores one reconciliation window: it links headers to details by key, numbers headers
        /// from the PagosConciliados folio, stamps the audit columns and flushes the staging tables
        /// through InsertBulk.
        /// </summary>
        private void SaveResults(DataSet result)
        {
            try
            {
                // The control columns must exist before the stamping and ImportRow below; calling
                // AddColumnsControl twice on the same table would throw on the duplicate names.
                AddColumnsControl(result.Tables[0]);
                AddColumnsControl(result.Tables[1]);
                // The relation puts a unique constraint on the header key and a foreign key on the
                // details; GetPagos groups by that key, so headers are unique, and every detail
                // key comes from the same source rows.
                var relacion = new DataRelation("Facturas", result.Tables[0].Columns["DocumentopagoUUIDMAESTRA"],
                    result.Tables[1].Columns["DocumentopagoUUIDMAESTRA"]);
                result.Relations.Add(relacion);
                var folio_dal = new CLS_gMaestraSAT_DAL();
                // The folio value read here is the base for header NUM_DOC values: each header
                // gets ultimo plus its position in the current batch.
                var ultimo = folio_dal.GetFolioOnly("PagosConciliados");
                var header_bal = new CLS_gMaestraSAT_BAL();
                // The schema tables for parts 1 and 2 serve as staging tables with the destination
                // layout; ImportRow copies each stamped row into them.
                var encabezados = header_bal.GetTableSchema("PagosConciliados", "1");
                var detalles = header_bal.GetTableSchema("PagosConciliados", "2");
                CLS_Book book = new CLS_Book();
                var path = book.GetBook("PagosConciliados");
                // i counts headers in the current batch, x counts all headers processed so far,
                // and div is the batch size.
                var i = 0;
                var div = 1000;
                var x = 0;

                foreach (DataRow header in result.Tables["Encabezado"].Rows)
                {
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Por favor espere...", MssgDet = $"Importando Pagos: {x} de {result.Tables["Encabezado"].Rows.Count}" });
                    if (i < div)
                    {
                        // 'Vacio' was only a grouping placeholder and is stored as an empty
                        // string.
                        if (Convert.ToString(header["NoDocumentoPago"]) == "Vacio")
                            header["NoDocumentoPago"] = string.Empty;

                        header["CVE_BLOQ"] = path.Id;
                        header["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                        header["USUARIO"] = LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales;
                        header["NUMDOCPADRE"] = 0;
                        header["BLQPADRE"] = 0;
                        header["CONT_ENC"] = 1;
                        // Example: with a folio of 500 the first headers of a batch get 500, 501,
                        // 502 and so on, and their details copy the same value.
                        header["NUM_DOC"] = ultimo + i;
                        encabezados.ImportRow(header);
                        var j = 0;
                        // GetChildRows follows the key relation, so each header's detail rows are
                        // stamped and staged right after it.
                        foreach (DataRow row in header.GetChildRows(relacion))
                        {
                            CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = $"Importando Pago: {x} de {result.Tables["Encabezado"].Rows.Count}", MssgDet = $"Importando Facturas: {++j}" });
                            if (Convert.ToString(row["NoDocumentoPago"]) == "Vacio")
                                row["NoDocumentoPago"] = string.Empty;
                            row["CVE_BLOQ"] = path.Id;
                            row["FHA_ALTA"] = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                            row["USUARIO"] = LORVAVEX.PROCNASA.GLOBAL.gUsuario.Iniciales;
                            row["NUMDOCPADRE"] = 0;
                            row["BLQPADRE"] = 0;
                            row["CONT_ENC"] = 1;
                            row["NUM_DOC"] = header["NUM_DOC"];
                            detalles.ImportRow(row);
                            System.Threading.Thread.Sleep(1);
                        }
                        System.Threading.Thread.Sleep(1);
                        i++;
                    }
                    // A batch is flushed when it reaches 1000 headers or at the last header; with
                    // 2500 headers the flushes happen after headers 1000, 2000 and 2500.
                    if (i == div || result.Tables["Encabezado"].Rows.Count == (x + 1))
                    {
                        // GetFolio is called with the batch count and the folio is read again, so
                        // the next batch numbers its headers from that new value.
                        ultimo = i;
                        folio_dal.GetFolio("PagosConciliados", ultimo);
                        ultimo = folio_dal.GetFolioOnly("PagosConciliados");
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = $"Por favor espere...", MssgDet = "Guardando Pagos" });
                        // Headers are written first, then details; each InsertBulk commits on its
                        // own and empties its staging table on success.
                        InsertBulk(ref encabezados, encabezados, HeaderTableName);
                        CallBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = $"Por favor espere...", MssgDet = "Guardando Facturas" });
                        InsertBulk(ref detalles, detalles, DetailTableName);
                        i = 0;
                    }
                    x++;
                }
            }
            catch (Exception ex) { throw new Exception(string.Format("{0}{1}", "SaveResults: ", ex.Message)); }
        }

        /// <summary>
        /// Loads the top configuration record into Config and returns one {DiasMinimo, DiasMaximo}
        /// pair per template, in list order; any failure, including a missing configuration, is
        /// replaced by a generic message that drops the original detail.
        /// </summary>
        private int[][] CargarRangos()
        {
            try
            {
                Config = (new CLS_ConfigERP_DAL()).GetEntityObjectTopOne();
                var result = new int[Config.Plantillas.Count][];
                for (int i = 0; i < Config.Plantillas.Count; i++)
                {
                    result[i] = new int[] { Config.Plantillas[i].DiasMinimo, Config.Plantillas[i].DiasMaximo };
                }
                return result;
            }
            catch (Exception) { throw new Exception("Fallo al cargar las configuraciones"); }
        }

        /// <summary>
        /// Sets the three flags and, for templates 1 to 6, appends the template number to
        /// Plantillas. Numbers without a case, such as 0, leave the reset values: Notificar false,
        /// ExisteSAT true and DatosCorrectos true.
        /// </summary>
        private void marcarPlantilla(DataRow row, int numero)
        {
            try
            {
                // Every call resets the flags first, so the last call on a row decides them.
                row["Notificar"] = false;
                row["ExisteSAT"] = true;
                row["DatosCorrectos"] = true;
                switch (numero)
                {
                    //COMPLEMENTO OBLIGATORIO CON DIAS
                    //Aún no se encuentra un complemento y los dias propuestos ya se cumplieron
                    case 1:
                        row["Plantillas"] += "1,";
                        row["Notificar"] = true;
                        row["ExisteSAT"] = false;
                        row["DatosCorrectos"] = false;
                        break;
                    //Complemento encontrado con informacón incorrecta y NO se cumplieron los dias de tolerancia
                    case 2:
                        row["Plantillas"] += "2,";
                        row["Notificar"] = true;
                        row["DatosCorrectos"] = false;
                        break;
                    //CASO DIAS CUMPLIDOS - CON INFO INCORRECTA
                    //Complemento encontrado con informacón incorrecta y SI se cumplieron los dias de tolerancia
                    case 3:
                        row["Plantillas"] += "3,";
                        row["Notificar"] = true;
                        row["DatosCorrectos"] = false;
                        break;
                    //CASO COMPLEMENTO CANCELADO
                    case 4:
                        row["Plantillas"] += "4,";
                        row["Notificar"] = true;
                        row["ExisteSAT"] = false;
                        row["DatosCorrectos"] = false;
                        break;
                    //CASO PAGO CHECADO POSTERIOR A DIAS CUMPLIDOS
                    case 5:
                        row["Plantillas"] += "5,";
                        row["Notificar"] = true;
                        row["DatosCorrectos"] = false;
                        break;
                    // Template 6 sets the same flags as templates 2, 3 and 5; only the stored
                    // number differs.
                    case 6:
                        row["Plantillas"] += "6,";
                        row["Notificar"] = true;
                        row["DatosCorrectos"] = false;
                        break;
                    //COMPLEMENTO NO OBLIGATORIO
                    case 999:
                        row["ExisteSAT"] = false;
                        row["DatosCorrectos"] = false;
                        break;
                }
                // Trims the trailing comma, so '5,' becomes '5'; an empty or DBNull Plantillas is
                // left as it is.
                if (!string.IsNullOrEmpty(row["Plantillas"].ToString()))
                    row["Plantillas"] = row["Plantillas"].ToString().Remove(row["Plantillas"].ToString().Length - 1, 1);
            }
            catch (Exception ex) { throw new Exception(string.Format("{0}{1}", "marcarPlantilla: ", ex.Message)); }
        }

        /// <summary>
        /// Writes every row of dt into table BookName in one transaction, mapping each schema
        /// column by ordinal to the destination column of the same name, and clears dt afterwards.
        /// Both calls in this class pass the same table as dt and schema, so no columns get added.
        /// </summary>
        private string InsertBulk(ref DataTable dt, DataTable schema, string BookName)
        {
            try
            {
                using (var connection = new MySqlConnection(ConnectionString))
                {
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        var bulk = new MySqlBulkCopy(connection, transaction);
                        {
                            bulk.DestinationTableName = BookName;
                            // BulkCopyTimeout is given in seconds.
                            bulk.BulkCopyTimeout = 9999;
                            foreach (DataColumn column in schema.Columns)
                            {
                                bulk.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(column.Ordinal, column.ColumnName));
                                if (!dt.Columns.Contains(column.ColumnName))
                                    dt.Columns.Add(column.ColumnName, column.DataType);
                            }
                            try
                            {
                                bulk.WriteToServer(dt);
                                // Commit only happens after the whole table has been written; on
                                // failure the rollback leaves none of the batch stored.
                                transaction.Commit();
                            }
                            catch (Exception ex)
                            {
                                transaction.Rollback();
                                throw new Exception(string.Format("{0}{1}", "InsertBulk: ", ex.Message));
                            }
                        }
                    }
                    connection.Close();
                }
                // Clear is only reached after a successful commit and empties the staging table
                // for the next batch; on failure the rows stay in place and the exception
                // propagates.
                dt.Clear();
                return string.Empty;
            }
            catch (Exception ex) { throw new Exception(string.Format("{0}{1}", "InsertBulk: ", ex.Message)); }
        }

        /// <summary>
        /// Adds the control columns the destination tables expect; SaveResults fills CVE_BLOQ,
        /// FHA_ALTA, USUARIO, NUMDOCPADRE, BLQPADRE and CONT_ENC.
        /// </summary>
        private void AddColumnsControl(DataTable dt)
        {
            dt.Columns.Add("CVE_ENC", typeof(int));
            dt.Columns.Add("CVE_BLOQ", typeof(int));
            dt.Columns.Add("FHA_ALTA", typeof(DateTime));
            dt.Columns.Add("FHA_CAMBIO", typeof(DateTime));
            dt.Columns.Add("USUARIO", typeof(string));
            dt.Columns.Add("ULTIMOUSR", typeof(string));
            dt.Columns.Add("ACTUALIZADO", typeof(bool));
            dt.Columns.Add("NUMDOCPADRE", typeof(int));
            dt.Columns.Add("BLQPADRE", typeof(int));
            dt.Columns.Add("CONT_ENC", typeof(int));
        }

        /// <summary>
        /// Splits the validated table in two. detalles is a full copy that keeps the invoice
        /// columns plus the shared keys and flags. dt itself loses the invoice columns except
        /// Mensajes, Errores and TipoError, and GetPagos then collapses it into one row per
        /// payment.
        /// </summary>
        private DataSet GetTableWithDetails(DataTable dt)
        {
            try
            {
                var data = new DataSet();
                var detalles = dt.Copy();
                List<string> list = new List<string>() { "SerieFactura", "FolioFactura", "UUIDFactura", "MonedaDR", "TipoCambioDR", "Parcialidad", "Departamento", "ReferenciaERP", "FechaRegistro", "FechaFacturacion", "ImporteFactura", "ImportePagado", "SaldoFactura", "UUIDFacturaSAT", "MonedaDRSAT", "TipoCambioDRSAT", "ImportePagadoSAT", "ImporteFacturaSAT", "DiferenciaFactura", "DiferenciaPago", "Mensajes", "Errores", "TipoError", "MetodoPago", "MetodoPagoSAT", "EstatusFacturaSAT", "EstatusFacturaERPEnSAT", "SustitucionFactura" };
                // The columns are copied into an array first, because removing from a collection
                // while enumerating it throws.
                DataColumn[] columntoRemove = new DataColumn[dt.Columns.Count];
                dt.Columns.CopyTo(columntoRemove, 0);
                foreach (DataColumn column in columntoRemove)
                {
                    // Listed invoice columns leave the header table; Mensajes, Errores and
                    // TipoError stay in both tables.
                    if (list.Contains(column.ColumnName))
                    { if (column.ColumnName != "Mensajes" && column.ColumnName != "Errores" && column.ColumnName != "TipoError") dt.Columns.Remove(column.ColumnName); }
                    else
                    {
                        // Unlisted columns leave the details unless they are one of these keys and
                        // flags, which both tables keep.
                        if (column.ColumnName != "IdPagoERP" && column.ColumnName != "NUM_DOC" && column.ColumnName != "Obligatorio" && column.ColumnName != "NoDocumentoPago"
                         && column.ColumnName != "Comentarios" && column.ColumnName != "ExisteSAT" && column.ColumnName != "DatosCorrectos" && column.ColumnName != "ExisteEmpresa"
                         && column.ColumnName != "EstatusPagoSAT" && column.ColumnName != "EstatusPagoERPEnSAT" && column.ColumnName != "CambioEstatus" && column.ColumnName != "SustitucionPago" && column.ColumnName != "DocumentopagoUUIDMAESTRA"
                         && column.ColumnName != "FacturaConciliadoManual")
                        {
                            detalles.Columns.Remove(column.ColumnName);
                        }
                    }
                }
                // Order matters: SaveResults reads Tables[0] as headers and Tables[1] as details,
                // and the names set below identify them as well.
                data.Tables.Add(GetPagos(dt));
                data.Tables.Add(detalles);

                data.Tables[0].TableName = "Encabezado";
                data.Tables[1].TableName = "Detalles";

                return data;
            }
            catch (Exception ex) { throw new Exception(string.Format("{0}{1}", "GetTableWithDetails: ", ex.Message)); }
        }

        /// <summary>
        /// Collapses rows sharing the grouping key into one header row. Descriptive fields come
        /// from the first row of each group, while boolean flags combine with Min (true only if
        /// every row is true) or Max (true if any row is).
        /// </summary>
        private DataTable GetPagos(DataTable dt)
        {            
            DataTable result;
            try
            {
                // index is captured by the query and incremented as each group is produced;
                // ConvertToDataTable enumerates the query once, so headers get NUM_DOC 1, 2, 3 and
                // so on in group order before SaveResults renumbers them.
                var index = 1;
                // A group is reported as manually reconciled only when at least one row failed and
                // at least one row is flagged manual; it then gets Mensajes 'OK - Conciliado
                // Manualmente por diferencias', Errores 'OK' and DatosCorrectos true. Otherwise
                // the distinct row messages are joined with '|', and DatosCorrectos is true only
                // if every row was correct.
                var datos = from o in dt.AsEnumerable()
                         group o by new { DocumentoPagoUUIDMAESTRA = o.Field<string>("DocumentoPagoUUIDMAESTRA") } into gro
                         select new
                         {
                             // Field<T> with a non-nullable T such as DateTime, double or bool
                             // throws on DBNull, so those columns must be filled in each group's
                             // first row; the values read through ToString tolerate empty fields.
                             RFCEmpresa = gro.First().Field<string>("RFCEmpresa"),
                             OrigenComprobante = gro.First().Field<string>("OrigenComprobante"),
                             TipoComprobante = gro.First().Field<string>("TipoComprobante"),
                             NoDocumentoPago = gro.First().Field<string>("NoDocumentoPago"),
                             FolioPago = gro.First().Field<string>("FolioPago"),
                             SeriePago = gro.First().Field<string>("SeriePago"),
                             UUIDPago = gro.First().Field<string>("UUIDPago"),
                             Clave = gro.First().Field<string>("Clave"),
                             RFC = gro.First().Field<string>("RFC"),
                             RazonSocial = gro.First().Field<string>("RazonSocial"),
                             FormaPago = gro.First().Field<string>("FormaPago"),
                             Moneda = gro.First().Field<string>("Moneda"),
                             FechaPago = gro.First().Field<DateTime>("FechaPago"),
                             FechaTimbradoSAT = gro.First()["FechaTimbradoSAT"].ToString(),
                             FechaFacturacionSAT = gro.First()["FechaFacturacionSAT"].ToString(),
                             TipoCambio = gro.First().Field<double>("TipoCambio"),
                             MontoPago = gro.First().Field<double>("MontoPago"),
                             ExisteEmpresa = Convert.ToBoolean(gro.First()["ExisteEmpresa"]),
                             UUIDPagoSAT = gro.First()["UUIDPagoSAT"].ToString(),
                             FechaPagoSAT = gro.First()["FechaPagoSAT"].ToString(),
                             RFCEmisorSAT = gro.First().Field<string>("RFCEmisorSAT"),
                             NombreEmisorSAT = gro.First().Field<string>("NombreEmisorSAT"),
                             RFCReceptorSAT = gro.First().Field<string>("RFCReceptorSAT"),
                             MonedaSAT = gro.First().Field<string>("MonedaSAT"),
                             TipoCambioSAT = Convert.ToDouble(gro.First()["TipoCambioSAT"]),
                             MontoPagoSAT = gro.First().Field<double>("MontoPagoSAT"),
                             CorreoProveedor = gro.First().Field<string>("CorreoProveedor"),
                             Mensajes = gro.Min(i => i.Field<bool>("DatosCorrectos")) == true || gro.Max(i => i.Field<bool>("FacturaConciliadoManual")) == false ? string.Join("|", gro.Select(i => i.Field<string>("Mensajes")).Distinct()) : "OK - Conciliado Manualmente por diferencias",
                             Errores = gro.Min(i => i.Field<bool>("DatosCorrectos")) == true || gro.Max(i => i.Field<bool>("FacturaConciliadoManual")) == false ? string.Join("|", gro.Select(i => i.Field<string>("Errores")).Distinct()) : "OK",
                             DatosCorrectos = gro.Min(i => i.Field<bool>("DatosCorrectos")) == true || gro.Max(i => i.Field<bool>("FacturaConciliadoManual")) == false ? gro.Min(i => i.Field<bool>("DatosCorrectos")) : true,
                             FacturaConciliadoManual = gro.Max(i => i.Field<bool>("FacturaConciliadoManual")),
                             NUM_DOC = index++,
                             ExisteSAT = gro.Max(i => i.Field<bool>("ExisteSAT")),
                             Plantillas = gro.First().Field<string>("Plantillas"),
                             Notificar = gro.First().Field<bool>("Notificar"),
                             Obligatorio = gro.Min(i => i.Field<bool>("Obligatorio")),
                             EstatusPagoSAT = gro.Max(i => i.Field<bool>("EstatusPagoSAT")),
                             EstatusPagoERPEnSAT = gro.Max(i => i.Field<bool>("EstatusPagoERPEnSAT")),
                             SustitucionPago = gro.Max(i => i.Field<bool>("SustitucionPago")),
                             DocumentoPagoUUIDMAESTRA = gro.First().Field<string>("DocumentoPagoUUIDMAESTRA")
                         };

                result = ConvertToDataTable(datos);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("{0}{1}", "GetPagos: ", ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Builds a DataTable with one column per public property of TSource, named and typed after
        /// that property, and one row per item whose values follow the same property order.
        /// </summary>
        private DataTable ConvertToDataTable<TSource>(IEnumerable<TSource> source)
        {
            PropertyInfo[] props = typeof(TSource).GetProperties();
            DataTable dt = new DataTable();
            dt.Columns.AddRange(props.Select(p => new DataColumn(p.Name, p.PropertyType)).ToArray());
            // ToList enumerates the source exactly once, which is what fixes the NUM_DOC numbering
            // produced in GetPagos.
            source.ToList().ForEach(i => dt.Rows.Add(props.Select(p => p.GetValue(i, null)).ToArray()));
            return dt;
        }
        #endregion

    }
}
