// Stand-in for the platform's LORVAVEX.MINETRA.CoreFoundation CHK_NET library: the projects of this machine,
// read from Projects.sys (plain XML here, see stubs/Projects.sys) in the program's folder.
using System;
using System.IO;
using System.Xml;

namespace LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects
{
    public class CLS_ProjectInfo
    {
        public int Id { get; set; }
        public string ConfigurationName { get; set; }
        public string PasswordServer { get; set; }
        public string PasswordUser { get; set; }
        public string PasswordPassword { get; set; }
        public string EbookDatabase { get; set; }
        public string EstuderDatabase { get; set; }
        public string PasswordDatabase { get; set; }
        public int IdSerial { get; set; }
        public string LicenseObjectId { get; set; }
        public string LicenseSerial { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer
{
    using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;

    public class CLS_Project
    {
        #region Métodos

        /// <summary>The project with that Id in Projects.sys, or null when the file or the project is missing.</summary>
        public CLS_ProjectInfo GetProjectFromSys(int projectId)
        {
            try
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Projects.sys");
                if (!File.Exists(file))
                    return null;

                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                foreach (XmlElement p in doc.SelectNodes("/Projects/Project"))
                {
                    if (p.GetAttribute("Id").Trim() != projectId.ToString())
                        continue;
                    return new CLS_ProjectInfo
                    {
                        Id = projectId,
                        ConfigurationName = p.GetAttribute("ConfigurationName"),
                        PasswordServer = p.GetAttribute("PasswordServer"),
                        PasswordUser = p.GetAttribute("PasswordUser"),
                        PasswordPassword = p.GetAttribute("PasswordPassword"),
                        EbookDatabase = p.GetAttribute("EbookDatabase"),
                        EstuderDatabase = p.GetAttribute("EstuderDatabase"),
                        PasswordDatabase = p.GetAttribute("PasswordDatabase"),
                        IdSerial = Convert.ToInt32(p.GetAttribute("IdSerial")),
                        LicenseObjectId = p.GetAttribute("LicenseObjectId"),
                        LicenseSerial = p.GetAttribute("LicenseSerial")
                    };
                }
                return null;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetProjectFromSys: {0}", ex.Message));
            }
        }

        #endregion
    }
}
