// Stand-in for the platform's licence web service (LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService,
// a SOAP client). It ALWAYS REFUSES: GetProject returns null for every project, so a project missing
// from Projects.sys stays unknown.
using System.ComponentModel;

namespace LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService
{
    public class AuthSoapHd
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class CLS_ProjectInfo
    {
        public int Id { get; set; }
        public string ConfigurationName { get; set; }
        public string PasswordServer { get; set; }
        public string PasswordUser { get; set; }
        public string PasswordPassword { get; set; }
        public string EbookDatabase { get; set; }
        public string EstuderDatabsase { get; set; }
        public string PasswordDatabase { get; set; }
        public string LicenseObjectId { get; set; }
    }

    public class Service : Component
    {
        public AuthSoapHd AuthSoapHdValue { get; set; }

        /// <summary>Always null: the licence service is not reachable here.</summary>
        public CLS_ProjectInfo GetProject(int projectId)
        {
            return null;
        }
    }
}
