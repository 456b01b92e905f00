using System;
using System.Collections;
using System.Data;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.PROCNASA.GLOBAL;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>Folios por libro (tabla gMaestraSAT: Libro, Folio = último folio emitido) y esquema de las tablas de un libro.</summary>
    public class CLS_gMaestraSAT_DAL
    {
        #region "Métodos Públicos"

        /// <summary>Siguiente folio a usar del libro, sin reservarlo (1 si el libro aún no tiene folios).</summary>
        public int GetFolioOnly(string libro)
        {
            try
            {
                var dt = SqlHelper.GetTable("SELECT Folio FROM gMaestraSAT WHERE Libro = @Libro", new Hashtable { { "@Libro", libro } }, CONFIG.SystemConnectionString);
                return (dt.Rows.Count == 0 ? 0 : Convert.ToInt32(dt.Rows[0]["Folio"])) + 1;
            }
            catch (Exception ex) { throw new Exception(string.Format("GetFolioOnly: {0}", ex.Message)); }
        }

        /// <summary>Reserva <paramref name="cantidad"/> folios: avanza el último folio emitido (crea el registro si falta).</summary>
        public void GetFolio(string libro, int cantidad)
        {
            try
            {
                SqlHelper.ExecuteNonQuery("INSERT INTO gMaestraSAT (Libro, Folio) VALUES (@Libro, @Cantidad) ON DUPLICATE KEY UPDATE Folio = Folio + VALUES(Folio)",
                    new Hashtable { { "@Libro", libro }, { "@Cantidad", cantidad } }, CONFIG.SystemConnectionString);
            }
            catch (Exception ex) { throw new Exception(string.Format("GetFolio: {0}", ex.Message)); }
        }

        /// <summary>Tabla vacía con las columnas de la tabla del libro: parte "1" = &lt;libro&gt;Enc, "2" = &lt;libro&gt;Det.</summary>
        public DataTable GetTableSchema(string libro, string parte)
        {
            try
            {
                var tabla = string.Format("{0}{1}", libro, parte == "1" ? "Enc" : "Det");
                var dt = SqlHelper.GetTable(string.Format("SELECT * FROM `{0}` LIMIT 0", tabla.Replace("`", "")), null, CONFIG.SystemConnectionString);
                dt.TableName = tabla;
                return dt;
            }
            catch (Exception ex) { throw new Exception(string.Format("GetTableSchema: {0}", ex.Message)); }
        }

        #endregion
    }
}
