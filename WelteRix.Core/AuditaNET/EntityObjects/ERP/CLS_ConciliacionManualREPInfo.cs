using System;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP
{
    /// <summary>Acción manual sobre un pago conciliado (tabla ConciliacionManualREP), p. ej. Accion "FORZADO".</summary>
    public class CLS_ConciliacionManualREPInfo
    {
        public int Id { get; set; }
        public string NoDocumentoPago { get; set; }
        public string UUIDPagoSAT { get; set; }
        public string Accion { get; set; }
        public string Usuario { get; set; }
        public DateTime Fecha { get; set; }
    }
}
