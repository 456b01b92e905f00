using System.Data;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP
{
    public class CLS_PagoConciliado_BAL
    {
        /// <summary>
        /// Pagos conciliados guardados: Tables[0] "Encabezado", Tables[1] "Detalles" y la relación "Facturas" (NUM_DOC, sin restricciones).
        /// Cadenas vacías = sin filtro; inicio/fin sobre FechaPago; tipo = OrigenComprobante; soloNotificar "SI" = solo Notificar.
        /// </summary>
        public DataSet GetConciliacionPagos(string inicio, string fin, string tipo, string rfc, string noDocumentoPago, string soloNotificar)
        {
            return new CLS_PagoConciliado_DAL().GetConciliacionPagos(inicio, fin, tipo, rfc, noDocumentoPago, soloNotificar);
        }
    }
}
