/*
 * Passes ERP configuration reads and saves straight through to CLS_ConfigERP_DAL, creating a new
 * data-layer instance for each call and keeping no state between calls.
 */
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP
{
    public class CLS_ConfigERP_BAL
    {
        public CLS_ConfigERPInfo GetEntityObjectTopOne()
        {
            return new CLS_ConfigERP_DAL().GetEntityObjectTopOne();
        }

        public void Save(CLS_ConfigERPInfo info)
        {
            new CLS_ConfigERP_DAL().Save(info);
        }
    }
}
