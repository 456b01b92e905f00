// Stand-in for the platform's LORVAVEX.MINETRA.CoreFoundation Estuder library: the client's SMTP settings,
// read from the ClientConfiguration table (stubs/Platform.sql) on CONFIG.EstuderConnectionString.
using System;
using System.Data;
using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.PROCNASA.GLOBAL;

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects
{
    public class CLS_EstuderConfigurationInfo
    {
        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
        public string SmtpLogin { get; set; }
        public string SmtpPass { get; set; }
        public bool SmtpSSL { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer
{
    using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;

    public class CLS_ClientConfiguration
    {
        #region Métodos

        /// <summary>The client's SMTP settings (first row of ClientConfiguration), or null when there are none.</summary>
        public CLS_EstuderConfigurationInfo GetConfig()
        {
            try
            {
                DataTable dt = SqlHelper.GetTable("SELECT SmtpServer, SmtpPort, SmtpLogin, SmtpPass, SmtpSSL FROM ClientConfiguration ORDER BY Id LIMIT 1", null, CONFIG.EstuderConnectionString);
                if (dt.Rows.Count == 0)
                    return null;
                DataRow dr = dt.Rows[0];
                return new CLS_EstuderConfigurationInfo
                {
                    SmtpServer = dr["SmtpServer"].ToString(),
                    SmtpPort = Convert.ToInt32(dr["SmtpPort"]),
                    SmtpLogin = dr["SmtpLogin"].ToString(),
                    SmtpPass = dr["SmtpPass"].ToString(),
                    SmtpSSL = Convert.ToBoolean(dr["SmtpSSL"])
                };
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetConfig: {0}", ex.Message));
            }
        }

        #endregion
    }
}
