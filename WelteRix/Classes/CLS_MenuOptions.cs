/*
 * Runs the action chosen by an option key, using a string parameter list held by the base class.
 * PerformOption first applies any "[ProjectId=]" entry, which points the global CONFIG connection
 * settings at that project and ends the process if the project can't be found or reached. It then
 * removes that entry and switches on the key to open a form, run the book-structure verification
 * with dialogs, or run it headless. Forms are shown through performForm, modally unless they
 * already have an MDI parent. The CHKAUTO path reports progress and errors as ASCII text over a
 * named pipe and always ends the process, so ClientStream must be connected before SendMessage is
 * used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WelteRix.Forms.ERP;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using System.Text.RegularExpressions;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.GLOBAL;
using LORVAVEX.PROCNASA.Controls;
using LORVAVEX.MINETRA.WinForms.Common;
using LORVAVEX.PROCNASA.DataAccess;
using System.Threading;
using LORVAVEX.PROCNASA.BackgroundTask;
using System.IO.Pipes;
using System.Text;

namespace WelteRix.Classes
{
    /// <summary>
    /// Option keys handled here are ANAE, ANDD, ANFE, ANFF, ANDW and CHKAUTO; any other key falls
    /// through the switch and does nothing.
    /// </summary>
    public class CLS_MenuOptions : BaseMenuOptions
    {
        CLS_BackgroundCallBack CallBack;
        CTRL_LoadingSplash LoadingSplash;
        public bool ExistParam = false;

        /// <summary>
        /// Pipe to the listening process, used only by ChkAuto; SendMessage writes to it, so it
        /// stays null until ChkAuto creates it.
        /// </summary>
        NamedPipeClientStream ClientStream;
        /// <summary>
        /// Name of the local pipe ChkAuto connects to; the listening side must create a server pipe
        /// with this same name.
        /// </summary>
        public const string Server = "ConnectionServer";
        public CLS_MenuOptions(string OptionKey) : base(OptionKey) { }

        #region Métodos

        public override void PerformOption()
        {            
            // Applying the project first means every case below already runs against the selected
            // project's databases.
            VerifySelectProject(m_ParameterList);

            if (m_ParameterList != null && m_ParameterList.Count > 0)
            {
                string cadena = m_ParameterList.Find(x => x.Contains("[ProjectId=]"));

                if (ParameterList != null && !string.IsNullOrEmpty(cadena))
                {
                    // When the project entry is removed, the cases read their positional flags
                    // from index 0; e.g. ["[ProjectId=]7","1"] becomes ["1"].
                    m_ParameterList.Remove(cadena);
                }
            }

            switch (OptionKeys) 
            {
                case "ANAE":

                    PerformBookVerification(m_ParameterList);
                    break;

                case "ANDD":

                    VerifySelectProject(m_ParameterList);

                    PerformComplementosPagos(m_ParameterList);
                    break;
                case "ANFE":

                    // Si es Multiempresa vale por decendencia a todo.
                    VerifySelectProject(m_ParameterList);

                    xERP120011 Conciliacion = new xERP120011();

                    if ((m_ParameterList != null) && (m_ParameterList.Count > 0))
                    {
                        // ANFE reads four positional flags, each on only when exactly "1":
                        // multi-company, save log, write unissued payments to a text file, and
                        // export the result. E.g. ["1","0","1","AUTOSTART"] sets Multiempresa and
                        // SavePaymentsNotIssued; index 3 is not "1", so SaveResult stays false.
                        if (m_ParameterList[0] == "1")
                            Conciliacion.Multiempresa = true;
                    }

                    if ((m_ParameterList != null) && (m_ParameterList.Count > 1))
                    {
                        if (m_ParameterList[1] == "1")
                            Conciliacion.SaveLog = true;
                    }

                    // Es para generar un txt con los pagos no emitidos
                    if ((m_ParameterList != null) && (m_ParameterList.Count > 2))
                    {
                        if (m_ParameterList[2] == "1")
                            Conciliacion.SavePaymentsNotIssued = true;
                    }

                    // Es para exportar a MS Excel el resultado de la conciliación
                    if ((m_ParameterList != null) && (m_ParameterList.Count > 3))
                    {
                        if (m_ParameterList[3] == "1")
                            Conciliacion.SaveResult= true;
                    }

                    if (m_ParameterList != null && m_ParameterList.Count > 0)
                    {
                        // AUTOSTART may sit at any position, so it is searched for rather than
                        // indexed; in the example above it sets IsAutomatic even though it also
                        // fills the fourth flag slot.
                        if (m_ParameterList.FindAll(x => x.Contains("AUTOSTART")).Count > 0)
                        {                            
                            Conciliacion.IsAutomatic = true;
                        }
                    }
                    performForm(Conciliacion);

                    break;
                case "ANFF":

                    VerifySelectProject(m_ParameterList);

                    PerformReporteComplementosPagos(m_ParameterList);
                    break;

                case "ANDW":

                    // This option takes no parameters.
                    performForm(new xERP100010());

                    break;

                case "CHKAUTO":
                    // ChkAuto does not return here normally, since its finally block exits the
                    // process.
                    ChkAuto();
                    break;
            }
        }

        /// <summary>
        /// Reads the first entry containing "[ProjectId=]", resolves that project's database
        /// settings and writes them into the global CONFIG, so every later data access in the
        /// process uses that project. With a null or empty list, or no such entry, nothing changes.
        /// </summary>
        void VerifySelectProject(List<string> paramList) 
        {
            if (paramList != null && paramList.Count > 0)
            {
                string cadena = paramList.Find(x => x.Contains("[ProjectId=]"));

                if (!string.IsNullOrEmpty(cadena))
                {
                    // Takes the first run of digits, e.g. "[ProjectId=]15" gives "15"; with no
                    // digits Value is empty and Convert.ToInt32 below throws FormatException.
                    string projectId = Regex.Match(cadena, @"\d+").Value;

                    CLS_Project projectbl = new CLS_Project();
                    // The project is looked up locally first; a null result sends the lookup to
                    // the license web service.
                    CLS_ProjectInfo siteDataBases = projectbl.GetProjectFromSys(Convert.ToInt32(projectId));

                    // Mostrar que si no existe el proyecto, cargar de nuevo el proyecto con el WS de licencias y cargarlo
                    if (siteDataBases == null)
                    {
                        using (LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService.Service ServiceLicense = new LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService.Service())
                        {
                            ServiceLicense.AuthSoapHdValue = new LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService.AuthSoapHd();
                            // Both credentials go through CLS_Encryption.Encrypt before being
                            // placed in the SOAP header.
                            ServiceLicense.AuthSoapHdValue.UserName = CLS_Encryption.Encrypt("service-user");
                            ServiceLicense.AuthSoapHdValue.Password = CLS_Encryption.Encrypt("<LICENSE_SERVICE_PASSWORD>");

                            LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService.CLS_ProjectInfo siteDbWs = null;

                            siteDbWs = ServiceLicense.GetProject(Convert.ToInt32(projectId));
                            if (siteDbWs == null)
                            {
                                MessageBox.Show(string.Format("No fue posible encontrar al proyecto [{0}] especificado en el Projects.sys", projectId));
                                System.Environment.Exit(0);
                            }
                            else
                            {
                                // Copies the service result into a local CLS_ProjectInfo; no
                                // serial is taken from it, so IdSerial is 0 and LicenseSerial
                                // empty, which become CONFIG.LicenseCode "0" and an empty
                                // CONFIG.LicenseSerial below.
                                siteDataBases = new CLS_ProjectInfo();

                                siteDataBases.EstuderDatabase = siteDbWs.EstuderDatabsase;
                                siteDataBases.PasswordDatabase = siteDbWs.PasswordDatabase;
                                siteDataBases.EbookDatabase = siteDbWs.EbookDatabase;
                                siteDataBases.PasswordPassword = siteDbWs.PasswordPassword;
                                siteDataBases.ConfigurationName = siteDbWs.ConfigurationName;
                                siteDataBases.PasswordServer = siteDbWs.PasswordServer;
                                siteDataBases.PasswordUser = siteDbWs.PasswordUser;
                                siteDataBases.IdSerial = 0;
                                siteDataBases.Id = siteDbWs.Id;
                                siteDataBases.LicenseObjectId = siteDbWs.LicenseObjectId;
                                siteDataBases.LicenseSerial = string.Empty;
                            }
                        }
                    }

                    CONFIG.DbEstuder = siteDataBases.EstuderDatabase;
                    CONFIG.DbPass = siteDataBases.PasswordDatabase;
                    CONFIG.DbSystem = siteDataBases.EbookDatabase;
                    CONFIG.Password = siteDataBases.PasswordPassword;
                    CONFIG.ProjectName = siteDataBases.ConfigurationName;
                    CONFIG.Server = siteDataBases.PasswordServer;
                    CONFIG.Username = siteDataBases.PasswordUser;

                    CONFIG.LicenseCode = siteDataBases.IdSerial.ToString();
                    CONFIG.ProjectCode = siteDataBases.Id.ToString();
                    CONFIG.LicenseObjectId = siteDataBases.LicenseObjectId;
                    CONFIG.LicenseSerial = siteDataBases.LicenseSerial;

                    // A non-empty user name selects SQL Server login strings and an empty one
                    // selects Windows integrated security. E.g. server "SRV", user "u1", system
                    // database "Book" gives "server=SRV;uid=u1;pwd=…;database=Book".
                    if (!string.IsNullOrEmpty(CONFIG.Username))
                    {
                        CONFIG.SystemConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}", CONFIG.Server.ToString().Trim(), CONFIG.Username.ToString().Trim(), CONFIG.Password.ToString().Trim(), CONFIG.DbSystem.ToString().Trim());
                        CONFIG.PassConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}", CONFIG.Server.ToString().Trim(), CONFIG.Username.ToString().Trim(), CONFIG.Password.ToString().Trim(), CONFIG.DbPass.ToString().Trim());
                        CONFIG.EstuderConnectionString = string.Format("server={0};uid={1};pwd={2};database={3}", CONFIG.Server.ToString().Trim(), CONFIG.Username.ToString().Trim(), CONFIG.Password.ToString().Trim(), CONFIG.DbEstuder.ToString().Trim());
                    }
                    else // Security Windows
                    {
                        CONFIG.SystemConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbSystem.ToString().Trim(), CONFIG.Server.ToString().Trim());
                        CONFIG.PassConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbPass.ToString().Trim(), CONFIG.Server.ToString().Trim());
                        CONFIG.EstuderConnectionString = string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbEstuder.ToString().Trim(), CONFIG.Server.ToString().Trim());
                    }

                    // The older names are mapped crosswise: CONN_STRING_SIST takes the Estuder
                    // string and CONN_STRING_BOOK takes the system (Ebook) string.
                    CONFIG.CONN_STRING_SIST = CONFIG.EstuderConnectionString;
                    CONFIG.CONN_STRING_PASS = CONFIG.PassConnectionString;
                    CONFIG.CONN_STRING_BOOK = CONFIG.SystemConnectionString;
                    CONFIG.CLAVE_SISTEMA = Properties.Resources.ProgramName;

                    // Only the system database connection is tested; if it fails, a message is
                    // shown and the process ends.
                    if (!SqlHelper.VerifyDatabaseConnection(LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
                    {
                        MessageBox.Show(string.Format("No fue posible contectarse al proyecto especificado: {0}", projectId));
                        System.Environment.Exit(0);
                    }
                }
            }
        }

        /// <summary>
        /// Parameter [0] equal to "1" turns dialogs on; any other value runs silently without
        /// confirmation and sends errors to the console; a null or empty list keeps dialogs on.
        /// </summary>
        public void PerformBookVerification(List<string> m_ParameterList)
        {
            Boolean messages = true;
            try
            {
                DialogResult result = DialogResult.Yes;
                if (m_ParameterList != null && m_ParameterList.Count > 0)
                    messages = m_ParameterList[0] == "1";

                if (messages)
                    result = MessageBox.Show("¿Confirma que desea ejecutar el proceso de verificación de tabla?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    LORVAVEX.MINETRA.Satelites.WelteRix.Core.BusinessLayer.ChkAuditaNET audit = new LORVAVEX.MINETRA.Satelites.WelteRix.Core.BusinessLayer.ChkAuditaNET();
                    // The progress window is shown modelessly and bound to audit.ProgressTable
                    // while ExecuteAssemblyBookStructure runs on the same thread; the using block
                    // disposes it even if the run throws.
                    using (LORVAVEX.MINETRA.WinForms.xFrmProgress ShowProgress = new LORVAVEX.MINETRA.WinForms.xFrmProgress(audit.ProgressTable))
                    {
                        ShowProgress.Show();
                        audit.ExecuteAssemblyBookStructure();
                        ShowProgress.Close();
                    }

                    // The parameter template is rewritten only after the structure run completes
                    // without throwing.
                    CreateXMLParameters();

                    if (messages)
                        MessageBox.Show("Proceso de verificación de tablas terminado correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);                       
                }               
            }
            catch (Exception ex)
            {
                // Any failure of the run or of the template write path lands here and is reported,
                // not rethrown.
                if (messages)
                    MessageBox.Show(string.Format("PerformBookVerification: {0}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    Console.WriteLine(string.Format("PerformBookVerification: {0}", ex.Message));

            }
        }

        /// <summary>
        /// Crea plantilla de Configuraciones de parámetros
        /// </summary>
        void CreateXMLParameters()
        {
            try
            {
                // Writes ParametrosAuditaNET.xml beside the executable; either branch leaves the
                // file holding exactly the embedded resource text, replacing any edited copy.
                string path = string.Format(@"{0}\ParametrosAuditaNET.xml", Application.StartupPath);

                if (!File.Exists(path))
                {
                    StreamWriter NewFile = new StreamWriter(path);
                    NewFile.Write(Properties.Resources.ParametrosAuditaNET);
                    NewFile.Close();
                }
                else
                {
                    File.Delete(path);

                    StreamWriter NewFile = new StreamWriter(path);
                    NewFile.Write(Properties.Resources.ParametrosAuditaNET);
                    NewFile.Close();
                }
            }
            catch
            {
                // Errors are swallowed here, so the caller's completion message still appears if
                // the file could not be written.
                return;
            }
        }

        /// <summary>
        /// A form that already has an MDI parent is shown modelessly and the call returns at once;
        /// otherwise ShowDialog blocks until the form closes.
        /// </summary>
        void performForm(Form frm)
        {
            if (frm.MdiParent != null)
                frm.Show();
            else
                frm.ShowDialog();
        }

        /// <summary>
        /// The first parameter is passed as Tipo without checking; the message suggests C or P.
        /// AUTO is searched for across the whole list only when it has two or more entries, so
        /// ["P","AUTO"] sets AutoConciliacion while ["AUTO"] alone just becomes Tipo.
        /// </summary>
        void PerformReporteComplementosPagos(List<string> m_ParameterList)
        {
            if(m_ParameterList == null || m_ParameterList.Count == 0)
            {
                MessageBox.Show("Hace falta un parámetro.\nConsidere agregar: C = Clientes P = Proveedores según el tipo de reporte que desea visualizar.", "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            xERP140011 Ereport = new xERP140011();

            Ereport.Tipo = m_ParameterList[0];

            if (m_ParameterList.Count > 1)
                Ereport.AutoConciliacion = m_ParameterList.FindAll(x => x.Contains("AUTO")).Count > 0;

            performForm(Ereport);
        }

        /// <summary>
        /// Same first-parameter rule as the report, without the AUTO flag; a missing parameter only
        /// shows the hint.
        /// </summary>
        void PerformComplementosPagos(List<string> m_ParameterList)
        {
            if (m_ParameterList != null && m_ParameterList.Count > 0)
            {
                xERP130010 Complementos = new xERP130010();
                Complementos.Tipo = m_ParameterList[0];
                performForm(Complementos);
            }
            else
            {
                MessageBox.Show("Hace falta un parámetro.\nConsidere agregar: C = Clientes P = Proveedores según el tipo de reporte que desea visualizar.", 
                    "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Headless run of the book-structure verification for a process listening on the pipe.
        /// Messages are plain ASCII with no separator: "[PROGRESS]n" for each progress event and
        /// "[ERROR]:text" on failure.
        /// </summary>
        public void ChkAuto()
        {
            try
            {
                ClientStream = new NamedPipeClientStream(Server);

                LORVAVEX.MINETRA.Satelites.WelteRix.Core.BusinessLayer.ChkAuditaNET audit = new LORVAVEX.MINETRA.Satelites.WelteRix.Core.BusinessLayer.ChkAuditaNET();

                // Waits up to 30 seconds for the "ConnectionServer" pipe on the local machine to
                // accept; with no parent process listening it throws and the process exits.
                ClientStream.Connect(30000);
                // Subscribed before the run so every progress event is forwarded over the pipe.
                audit.ProgressPercent += ProgressPercent;
                audit.ExecuteAssemblyBookStructure();

                // After the run, 99 is sent explicitly and the thread waits one second before the
                // finally block exits, keeping the pipe open that long.
                ProgressPercent(99);
                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {

                SendMessage(string.Format("[ERROR]:{0}", ex.Message));
            }
            finally
            {
                // Runs on success and failure alike, so the process always ends here.
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Handler for audit.ProgressPercent; e.g. 40 is sent as "[PROGRESS]40".
        /// </summary>
        private void ProgressPercent(int Percent)
        {
            SendMessage($"[PROGRESS]{Percent}");
        }

        void SendMessage(string Message)
        {
            // Encoding.ASCII turns non-ASCII characters, such as accented letters in exception
            // messages, into '?'. The bytes go straight to ClientStream, which must already be
            // connected.
            byte[] buffer = Encoding.ASCII.GetBytes(Message);
            ClientStream.Write(buffer, 0, buffer.Length);
        }

        #endregion
    }
}
