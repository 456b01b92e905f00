/*
 * Reads, deletes and inserts rows of ConciliacionManualREP through SqlHelper on the system
 * connection, and no state is shared between calls. Every method wraps any failure in a new
 * Exception whose message starts with the method name, so a caller sees, for example, "Delete: "
 * followed by the driver's message.
 */
using System;
using System.Collections;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.PROCNASA.GLOBAL;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP
{
    public class CLS_ConciliacionManualREP_DAL
    {
        #region "Métodos Públicos"

        /// <summary>Último registro con ese documento de pago, UUID de pago SAT y acción; null si no hay.</summary>
        public CLS_ConciliacionManualREPInfo GetEntityObjectByNoDocumentoPago(string noDocumentoPago, string uuidPagoSat, string accion)
        {
            try
            {
                // All three filters must match exactly. ORDER BY Id DESC with LIMIT 1 keeps only
                // the row with the highest Id, so when the same action was recorded twice for a
                // payment, the later insert is the one returned.
                var dt = SqlHelper.GetTable("SELECT Id, NoDocumentoPago, UUIDPagoSAT, Accion, Usuario, Fecha FROM ConciliacionManualREP WHERE NoDocumentoPago = @NoDocumentoPago AND UUIDPagoSAT = @UUIDPagoSAT AND Accion = @Accion ORDER BY Id DESC LIMIT 1",
                    new Hashtable { { "@NoDocumentoPago", noDocumentoPago }, { "@UUIDPagoSAT", uuidPagoSat }, { "@Accion", accion } }, CONFIG.SystemConnectionString);
                if (dt.Rows.Count == 0)
                    return null;

                var row = dt.Rows[0];
                // Every selected column must be non-null, because Convert.ToDateTime and
                // Convert.ToInt32 throw on DBNull and the whole lookup then fails with a wrapped
                // exception.
                return new CLS_ConciliacionManualREPInfo
                {
                    Id = Convert.ToInt32(row["Id"]),
                    NoDocumentoPago = row["NoDocumentoPago"].ToString(),
                    UUIDPagoSAT = row["UUIDPagoSAT"].ToString(),
                    Accion = row["Accion"].ToString(),
                    Usuario = row["Usuario"].ToString(),
                    Fecha = Convert.ToDateTime(row["Fecha"])
                };
            }
            catch (Exception ex) { throw new Exception(string.Format("GetEntityObjectByNoDocumentoPago: {0}", ex.Message)); }
        }

        public void Delete(int id)
        {
            try
            {
                SqlHelper.ExecuteNonQuery("DELETE FROM ConciliacionManualREP WHERE Id = @Id", new Hashtable { { "@Id", id } }, CONFIG.SystemConnectionString);
            }
            catch (Exception ex) { throw new Exception(string.Format("Delete: {0}", ex.Message)); }
        }

        /// <summary>Registra la acción a nombre del usuario actual y con la fecha actual.</summary>
        public void Insert(CLS_ConciliacionManualREPInfo info)
        {
            try
            {
                // Usuario comes from gUsuario.Iniciales and Fecha from the server's NOW(), so
                // info.Usuario and info.Fecha are ignored, and info.Id is not filled in. A null
                // UUIDPagoSAT is stored as an empty string, so the lookup above must be given ""
                // to find that row.
                SqlHelper.ExecuteNonQuery("INSERT INTO ConciliacionManualREP (NoDocumentoPago, UUIDPagoSAT, Accion, Usuario, Fecha) VALUES (@NoDocumentoPago, @UUIDPagoSAT, @Accion, @Usuario, NOW())",
                    new Hashtable { { "@NoDocumentoPago", info.NoDocumentoPago }, { "@UUIDPagoSAT", info.UUIDPagoSAT ?? string.Empty }, { "@Accion", info.Accion }, { "@Usuario", gUsuario.Iniciales } },
                    CONFIG.SystemConnectionString);
            }
            catch (Exception ex) { throw new Exception(string.Format("Insert: {0}", ex.Message)); }
        }

        #endregion
    }
}
