/*
 * Reads and writes ERP payment data in MySQL: two methods read the PagosERP table filtered by
 * OrigenComprobante, InsertPagosERP stores layout rows in it, and GetConciliacionPagos reads saved
 * reconciliation headers and details. ColumnasPagosERP drives both the SELECT list and the INSERT
 * column and parameter lists, so its names and order must match the table. GetConciliacionPagos
 * builds one WHERE clause and parameter set and reuses it for both of its queries, which is why
 * both queries alias the header table as h. Each method wraps any failure in a new Exception whose
 * message is prefixed with the method name.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Text;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.PROCNASA.GLOBAL;
using MySqlConnector;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP
{
    /// <summary>Pagos ERP cargados (tabla PagosERP) y pagos conciliados guardados (PagosConciliadosEnc / PagosConciliadosDet).</summary>
    public class CLS_PagoConciliado_DAL
    {
        #region "Atributos"

        /// <summary>Columnas de PagosERP después de IdPagoERP, en el orden de la tabla (CreateRowSQL las lee por posición).</summary>
        private static readonly string[] ColumnasPagosERP = { "Version", "RFCEmisor", "OrigenComprobante", "TipoComprobante", "NoDocumentoPago", "SeriePago", "FolioPago", "UUIDPago",
            "ClaveProveedor", "RFCProveedor", "RazonSocialProveedor", "FechaPago", "FormaPago", "Moneda", "TipoCambio", "MontoPago", "FechaRegistro", "SerieFactura", "FolioFactura",
            "UUIDFactura", "FechaFacturacion", "MonedaDR", "TipoCambioDR", "Parcialidad", "ImporteFactura", "ImportePagado", "SaldoFactura", "Departamento", "ReferenciaERP",
            "MetodoPago", "Comentarios" };

        /// <summary>
        /// The LEFT JOIN picks at most one detail row per header, chosen by the subquery as the
        /// highest CambioEstatus, then the lowest CVE_ENC. The header therefore gets exactly one
        /// CambioEstatus value, or NULL when it has no details. {0} receives the filter text.
        /// </summary>
        private const string ConsultaEncabezados = "SELECT h.NoDocumentoPago, h.RFCEmpresa, h.Clave, h.RFC, h.RazonSocial, h.FechaPago, h.FormaPago, h.Moneda, h.TipoComprobante, h.OrigenComprobante, "
            + "h.TipoCambio, h.MontoPago, h.SeriePago, h.FolioPago, h.UUIDPago, h.RFCReceptorSAT, h.RFCEmisorSAT, h.NombreEmisorSAT, h.UUIDPagoSAT, h.FechaPagoSAT, "
            + "h.FechaFacturacionSAT, h.FechaTimbradoSAT, h.MonedaSAT, h.MontoPagoSAT, h.ExisteSAT, h.DatosCorrectos, h.ExisteEmpresa, h.Notificar, h.CorreoProveedor, "
            + "h.Mensajes, h.EstatusPagoSAT, h.Plantillas, h.TipoCambioSAT, "
            + "ce.CambioEstatus, h.Obligatorio, h.SustitucionPago, h.NUM_DOC FROM PagosConciliadosEnc h "
            + "LEFT JOIN PagosConciliadosDet ce ON ce.CVE_ENC = (SELECT c.CVE_ENC FROM PagosConciliadosDet c WHERE c.NUM_DOC = h.NUM_DOC ORDER BY c.CambioEstatus DESC, c.CVE_ENC LIMIT 1) "
            + "WHERE {0} ORDER BY h.NUM_DOC";

        /// <summary>
        /// Returns one row per detail, with the header columns repeated on each row. Header flags
        /// that share a name with a detail column are aliased, for example ExistePagoSAT, so both
        /// values survive. The two dates come back as text in year-month-day hour:minute:second
        /// form.
        /// </summary>
        private const string ConsultaDetalles = "SELECT d.NoDocumentoPago, h.RFCEmpresa, h.Clave, h.RFC, h.RazonSocial, h.FechaPago, h.FormaPago, h.Moneda, h.TipoComprobante, h.OrigenComprobante, "
            + "d.MetodoPago, h.TipoCambio, h.MontoPago, h.SeriePago, h.FolioPago, h.UUIDPago, d.SerieFactura, d.FolioFactura, d.UUIDFactura, d.Obligatorio, "
            + "h.CorreoProveedor, h.Plantillas, d.MonedaDR, d.Parcialidad, d.Departamento, d.ReferenciaERP, "
            + "DATE_FORMAT(d.FechaRegistro, '%Y-%m-%d %H:%i:%s') AS FechaRegistro, DATE_FORMAT(d.FechaFacturacion, '%Y-%m-%d %H:%i:%s') AS FechaFacturacion, "
            + "d.ImporteFactura, d.ImportePagado, d.SaldoFactura, d.Comentarios, h.RFCReceptorSAT, h.RFCEmisorSAT, h.NombreEmisorSAT, h.UUIDPagoSAT, h.FechaPagoSAT, h.MonedaSAT, "
            + "d.UUIDFacturaSAT, h.FechaFacturacionSAT, h.FechaTimbradoSAT, d.MonedaDRSAT, d.ImportePagadoSAT, d.ImporteFacturaSAT, d.MetodoPagoSAT, d.Errores, d.TipoCambioDRSAT, "
            + "d.DiferenciaFactura, d.DiferenciaPago, d.ExisteSAT, d.DatosCorrectos, d.ExisteEmpresa, d.Obligatorio AS FacturaObligatoria, d.EstatusFacturaSAT, "
            + "d.EstatusFacturaERPEnSAT, d.SustitucionFactura, h.Notificar, h.ExisteSAT AS ExistePagoSAT, h.TipoCambioSAT, d.CambioEstatus, h.ExisteEmpresa AS ExisteEmpresaPago, "
            + "h.DatosCorrectos AS DatosCorrectosPago, d.NUM_DOC, d.TipoCambioDR, h.MontoPagoSAT, d.Mensajes, d.EstatusPagoSAT, d.TipoError "
            + "FROM PagosConciliadosDet d JOIN PagosConciliadosEnc h ON h.NUM_DOC = d.NUM_DOC WHERE {0} ORDER BY d.NUM_DOC, d.CVE_ENC";

        /// <summary>
        /// Progress listener; it starts as a fresh instance, so FireEvent calls do not need a null
        /// check unless a caller assigns null.
        /// </summary>
        public CLS_BackgroundCallBack CallBack { get; set; } = new CLS_BackgroundCallBack();

        /// <summary>Conexión del sistema con carga LOCAL INFILE habilitada (MySqlBulkCopy).</summary>
        protected string ConnectionString => CONFIG.SystemConnectionString + ";AllowLoadLocalInfile=true";

        #endregion
        #region "Métodos Públicos"

        /// <summary>Meses (MESPAGO, ANIOPAGO) con pagos ERP de ese OrigenComprobante, del más antiguo al más reciente.</summary>
        public DataTable GetAllMonthsPagosERP(string tipo)
        {
            try
            {
                // Rows with a NULL FechaPago are excluded. DISTINCT yields one row per month and
                // year, for example MESPAGO 3 with ANIOPAGO 2024.
                return SqlHelper.GetTable("SELECT DISTINCT MONTH(FechaPago) AS MESPAGO, YEAR(FechaPago) AS ANIOPAGO FROM PagosERP WHERE OrigenComprobante = @Tipo AND FechaPago IS NOT NULL ORDER BY ANIOPAGO, MESPAGO",
                    new Hashtable { { "@Tipo", tipo } }, CONFIG.SystemConnectionString);
            }
            catch (Exception ex) { throw new Exception(string.Format("GetAllMonthsPagosERP: {0}", ex.Message)); }
        }

        /// <summary>Pagos ERP guardados de ese OrigenComprobante: las 32 columnas de PagosERP en orden.</summary>
        public DataTable GetPagosERP(string tipo)
        {
            try
            {
                // IdPagoERP comes first, followed by the array's columns in array order, so
                // callers can read them by position.
                return SqlHelper.GetTable(string.Format("SELECT IdPagoERP, {0} FROM PagosERP WHERE OrigenComprobante = @Tipo ORDER BY IdPagoERP", string.Join(", ", ColumnasPagosERP)),
                    new Hashtable { { "@Tipo", tipo } }, CONFIG.SystemConnectionString);
            }
            catch (Exception ex) { throw new Exception(string.Format("GetPagosERP: {0}", ex.Message)); }
        }

        /// <summary>Guarda en PagosERP (una transacción) las filas sin error de CLS_PagosERP.dtLayoutPagos, columnas por nombre.</summary>
        public void InsertPagosERP(DataTable dtLayoutPagos)
        {
            try
            {
                // Uses the connection string with local infile enabled, not the plain system one.
                using (var connection = new MySqlConnection(ConnectionString))
                {
                    connection.Open();
                    // Every row of the call shares this transaction, so an exception before Commit
                    // leaves none of them stored.
                    using (var transaction = connection.BeginTransaction())
                    using (var command = new MySqlCommand(string.Format("INSERT INTO PagosERP ({0}) VALUES ({1})", string.Join(", ", ColumnasPagosERP),
                        string.Join(", ", ColumnasPagosERP.Select(c => "@" + c))), connection, transaction))
                    {
                        // The parameters are created once and only their values are replaced per
                        // row, so a single command serves every insert.
                        foreach (var columna in ColumnasPagosERP)
                            command.Parameters.Add(new MySqlParameter { ParameterName = "@" + columna });

                        // The layout must have a HasError column, and only rows where it is false
                        // are inserted. If every row has an error, nothing is inserted, but the
                        // empty transaction is still committed.
                        foreach (DataRow row in dtLayoutPagos.Select("HasError = false"))
                        {
                            foreach (var columna in ColumnasPagosERP)
                            {
                                // Each name in ColumnasPagosERP must exist in the layout table,
                                // otherwise this indexer throws and nothing is committed.
                                var valor = row[columna];
                                // Las fechas del layout llegan como texto.
                                if (columna.StartsWith("Fecha") && valor is string texto)
                                    valor = string.IsNullOrWhiteSpace(texto) ? (object)DBNull.Value : Convert.ToDateTime(texto);
                                // Non-date values, including DBNull, are passed exactly as they
                                // were read.
                                command.Parameters["@" + columna].Value = valor;
                            }
                            command.ExecuteNonQuery();
                        }
                        // Reached only after every qualifying row was inserted.
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex) { throw new Exception(string.Format("InsertPagosERP: {0}", ex.Message)); }
        }

        /// <summary>
        /// Pagos conciliados guardados: Tables[0] "Encabezado", Tables[1] "Detalles" (con las columnas del encabezado que lleva cada factura) y la
        /// relación "Facturas" por NUM_DOC creada sin restricciones. Cadenas vacías = sin filtro.
        /// </summary>
        public DataSet GetConciliacionPagos(string inicio, string fin, string tipo, string rfc, string noDocumentoPago, string soloNotificar)
        {
            try
            {
                // Starting with "1 = 1" lets every filter be appended as " AND ..." regardless of
                // order. With all arguments empty, every saved payment is returned.
                var filtro = new StringBuilder("1 = 1");
                var parametros = new Hashtable();
                if (!string.IsNullOrEmpty(inicio))
                {
                    filtro.Append(" AND h.FechaPago >= @Inicio");
                    // Only the date part is kept, so a time-of-day in inicio is ignored.
                    parametros.Add("@Inicio", Convert.ToDateTime(inicio).Date);
                }
                if (!string.IsNullOrEmpty(fin))
                {
                    filtro.Append(" AND h.FechaPago < @Fin");
                    // The upper bound is exclusive at the next midnight: fin "2024-03-31" becomes
                    // FechaPago < 2024-04-01, so the whole last day is included.
                    parametros.Add("@Fin", Convert.ToDateTime(fin).Date.AddDays(1));
                }
                if (!string.IsNullOrEmpty(tipo))
                {
                    filtro.Append(" AND h.OrigenComprobante = @Tipo");
                    parametros.Add("@Tipo", tipo);
                }
                if (!string.IsNullOrEmpty(rfc))
                {
                    // A single RFC matches either the counterpart's RFC or the company's.
                    filtro.Append(" AND (h.RFC = @RFC OR h.RFCEmpresa = @RFC)");
                    parametros.Add("@RFC", rfc);
                }
                if (!string.IsNullOrEmpty(noDocumentoPago))
                {
                    filtro.Append(" AND h.NoDocumentoPago = @NoDocumentoPago");
                    parametros.Add("@NoDocumentoPago", noDocumentoPago);
                }
                // Only the exact text "SI" applies this filter, and it needs no parameter.
                if (soloNotificar == "SI")
                    filtro.Append(" AND h.Notificar = 1");

                var data = new DataSet();
                // The same filter text and Hashtable feed both queries, so headers and details
                // cover the same payments.
                data.Tables.Add(SqlHelper.GetTable(string.Format(ConsultaEncabezados, filtro), parametros, CONFIG.SystemConnectionString));
                data.Tables.Add(SqlHelper.GetTable(string.Format(ConsultaDetalles, filtro), parametros, CONFIG.SystemConnectionString));
                data.Tables[0].TableName = "Encabezado";
                data.Tables[1].TableName = "Detalles";
                // The final false creates the relation without constraints, so duplicate header
                // NUM_DOC values or details without a header do not throw.
                data.Relations.Add("Facturas", data.Tables[0].Columns["NUM_DOC"], data.Tables[1].Columns["NUM_DOC"], false);
                return data;
            }
            catch (Exception ex) { throw new Exception(string.Format("GetConciliacionPagos: {0}", ex.Message)); }
        }

        #endregion
    }
}
