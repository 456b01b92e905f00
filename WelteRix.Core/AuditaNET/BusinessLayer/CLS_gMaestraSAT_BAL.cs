using System.Data;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    public class CLS_gMaestraSAT_BAL
    {
        /// <summary>Tabla vacía (columnas y tipos, sin restricciones) del encabezado ("1") o detalle ("2") del libro.</summary>
        public DataTable GetTableSchema(string libro, string parte)
        {
            return new CLS_gMaestraSAT_DAL().GetTableSchema(libro, parte);
        }
    }
}
