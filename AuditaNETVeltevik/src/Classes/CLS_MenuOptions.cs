/*
 * Resolves an optional "[ProjectId=" parameter into the global CONFIG connection settings, then
 * runs one of three menu actions chosen by the option key. The project is looked up locally first
 * and then through the license web service. The process exits if neither source finds the project
 * or the system database cannot be reached. "CHK" asks for confirmation and runs table-structure
 * verification behind a progress form. "ANAA" opens xANC110012 configured from the remaining
 * parameters. "CHKAUTO" runs the same verification unattended, streams progress and errors over a
 * named pipe, and then exits; the pipe field it creates is what ProgressPercent and SendMessage
 * write to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LORVAVEX.MINETRA.WinForms.Common;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using System.Windows.Forms;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation;
using AuditaNETVeltevikCore.BusinessLayer;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.EVRERA.DataAccess;
using AuditaNETVeltevik.Forms;
using System.Text.RegularExpressions;
using System.IO.Pipes;
using System.Threading;


namespace AuditaNETVeltevik.Classes
{
    class CLS_MenuOptions : BaseMenuOptions
    {
        /// <summary>
        /// Created and connected only inside ChkAuto; SendMessage writes to it directly, so
        /// ProgressPercent and SendMessage can only be used after ChkAuto has set it.
        /// </summary>
        NamedPipeClientStream ClientStream;
        /// <summary>
        /// The single-argument NamedPipeClientStream constructor used with this name connects to a
        /// pipe of that name on the local machine.
        /// </summary>
        public const string Server = "ConnectionServer";
        public CLS_MenuOptions(string OptionKey) : base(OptionKey)
        {

        }

        /// <summary>
        /// VerifySelectProject must run before the removal because it reads that same entry. Find
        /// and Remove both act on the first match only. Example: ["[ProjectId=42]","0","1"] sets
        /// CONFIG for project 42 and leaves ["0","1"] for the action.
        /// </summary>
        public override void PerformOption()
        {
            VerifySelectProject(m_ParameterList);
            if (m_ParameterList != null && m_ParameterList.Count > 0)
            {
                string projectId = m_ParameterList.Find(x => x.Contains("[ProjectId="));
                if (!string.IsNullOrEmpty(projectId))
                    m_ParameterList.Remove(projectId);
            }
            // An option key not listed here does nothing beyond the project setup above.
            switch (OptionKeys)
            {
                case "CHK":
                    PerformBookVerification();
                    break;
                case "ANAA":
                    comprobantesImportadosSAT(m_ParameterList);
                    break;
                case "CHKAUTO":
                    ChkAuto();
                    break;
            }
        }

        private void VerifySelectProject(List<string> paramList)
        {
            if (paramList != null && paramList.Count > 0)
            {
                string projectId = paramList.Find(x => x.Contains("[ProjectId="));
                if (!string.IsNullOrEmpty(projectId))
                {
                    // Takes the first run of digits, so "[ProjectId=42]" gives "42". If there are
                    // no digits, Value is empty and Convert.ToInt32 throws FormatException; a
                    // number too large for an int throws OverflowException.
                    string projectNumber = Regex.Match(projectId, @"\d+").Value;
                    LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer.CLS_Project projectBusinessLayer = new LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer.CLS_Project();
                    // A null result means the project was not found locally, which triggers the
                    // license-service fallback below.
                    LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo ProjectInfo = projectBusinessLayer.GetProjectFromSys(Convert.ToInt32(projectNumber));

                    if (ProjectInfo == null)
                    {
                        using (Service LicenseService = new Service())
                        {
                            // The SOAP header credentials are passed through
                            // CLS_Encryption.Encrypt before being sent with the GetProject call.
                            LicenseService.AuthSoapHdValue = new AuthSoapHd();
                            LicenseService.AuthSoapHdValue.UserName = CLS_Encryption.Encrypt("LICENSE_SERVICE_USER");
                            LicenseService.AuthSoapHdValue.Password = CLS_Encryption.Encrypt("LICENSE_SERVICE_PASSWORD");

                            LORVAVEX.MINETRA.CoreFoundation.MinetraLicenseService.CLS_ProjectInfo InformacionProyecto = LicenseService.GetProject(Convert.ToInt32(projectNumber));

                            if (InformacionProyecto == null)
                            {
                                MessageBox.Show(string.Format("No fue posible encontrar al proyecto [{0}] especificado en el Projects.sys", projectNumber));
                                // Exiting here means the code below never runs with a null
                                // ProjectInfo from this path.
                                Environment.Exit(0);
                            }
                            else
                            {
                                // The entity is rebuilt from the service result with IdSerial
                                // forced to 0 and LicenseSerial empty, so CONFIG.LicenseCode later
                                // becomes "0" for projects found this way.
                                ProjectInfo = new LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects.CLS_ProjectInfo();
                                ProjectInfo.EstuderDatabase = InformacionProyecto.EstuderDatabsase;
                                ProjectInfo.PasswordDatabase = InformacionProyecto.PasswordDatabase;
                                ProjectInfo.EbookDatabase = InformacionProyecto.EbookDatabase;
                                ProjectInfo.PasswordPassword = InformacionProyecto.PasswordPassword;
                                ProjectInfo.ConfigurationName = InformacionProyecto.ConfigurationName;
                                ProjectInfo.PasswordServer = InformacionProyecto.PasswordServer;
                                ProjectInfo.PasswordUser = InformacionProyecto.PasswordUser;
                                ProjectInfo.IdSerial = 0;
                                ProjectInfo.Id = InformacionProyecto.Id;
                                ProjectInfo.LicenseObjectId = InformacionProyecto.LicenseObjectId;
                                ProjectInfo.LicenseSerial = string.Empty;
                            }
                        }
                    }

                    // These CONFIG values are the settings later steps read. Every Trim call below
                    // throws NullReferenceException if the matching field is null.
                    CONFIG.DbEstuder = ProjectInfo.EstuderDatabase;
                    CONFIG.DbPass = ProjectInfo.PasswordDatabase;
                    CONFIG.DbSystem = ProjectInfo.EbookDatabase;
                    CONFIG.Password = ProjectInfo.PasswordPassword;
                    CONFIG.ProjectName = ProjectInfo.ConfigurationName;
                    CONFIG.Server = ProjectInfo.PasswordServer;
                    CONFIG.Username = ProjectInfo.PasswordUser;
                    CONFIG.LicenseCode = ProjectInfo.IdSerial.ToString();
                    CONFIG.ProjectCode = ProjectInfo.Id.ToString();
                    CONFIG.LicenseObjectId = ProjectInfo.LicenseObjectId;
                    CONFIG.LicenseSerial = ProjectInfo.LicenseSerial;

                    // A non-empty user name selects SQL authentication; an empty one selects
                    // integrated security. Example: server "SRV", user "u", database "BOOK" gives
                    // "server=SRV;uid=u;pwd=…;database=BOOK".
                    if (!string.IsNullOrEmpty(CONFIG.Username))
                    {
                        CONFIG.SystemConnectionString = string.Format(@"server={0};uid={1};pwd={2};database={3}", CONFIG.Server.Trim(), CONFIG.Username.Trim(), CONFIG.Password.Trim(), CONFIG.DbSystem.Trim());
                        CONFIG.PassConnectionString = string.Format(@"server={0};uid={1};pwd={2};database={3}", CONFIG.Server.Trim(), CONFIG.Username.Trim(), CONFIG.Password.Trim(), CONFIG.DbPass.Trim());
                        CONFIG.EstuderConnectionString = string.Format(@"server={0};uid={1};pwd={2};database={3}", CONFIG.Server.Trim(), CONFIG.Username.Trim(), CONFIG.Password.Trim(), CONFIG.DbEstuder.Trim());
                    }
                    else
                    {
                        CONFIG.SystemConnectionString = string.Format(@"Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbSystem.Trim(), CONFIG.Server.Trim());
                        CONFIG.PassConnectionString = string.Format(@"Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbPass.Trim(), CONFIG.Server.Trim());
                        CONFIG.EstuderConnectionString = string.Format(@"Persist Security Info=False; Integrated Security=True; Initial Catalog={0}; Server={1}", CONFIG.DbEstuder.Trim(), CONFIG.Server.Trim());
                    }

                    // The names cross over: CONN_STRING_SIST receives the Estuder string, while
                    // CONN_STRING_BOOK receives the system (Ebook) string.
                    CONFIG.CONN_STRING_SIST = CONFIG.EstuderConnectionString;
                    CONFIG.CONN_STRING_PASS = CONFIG.PassConnectionString;
                    CONFIG.CONN_STRING_BOOK = CONFIG.SystemConnectionString;
                    CONFIG.CLAVE_SISTEMA = AuditaNETVeltevik.Properties.Resources.ProgramName;
                    // Se comprueba que la conexion sea correcta
                    if (!SqlHelper.VerifyDatabaseConnection(CONFIG.SystemConnectionString))
                    {
                        // Only the system database connection is tested; the Pass and Estuder
                        // strings are not checked here.
                        MessageBox.Show(String.Format("No fue posible contectarse al proyecto especificado: {0}", projectNumber));
                        Environment.Exit(0);
                    }
                }
            }
        }

        /// <summary>
        /// A form with an MDI parent is shown modeless and returns at once; any other form blocks
        /// in ShowDialog until it is closed.
        /// </summary>
        void PerformForm(Form frm)
        {
            if (frm.MdiParent != null)
                frm.Show();
            else
                frm.ShowDialog();
        }

        /// <summary>
        /// Nothing happens unless the user answers Yes. Verification runs synchronously on the
        /// calling thread while the progress form, fed from Verify.ProgressTable, is open. No try
        /// block is present, so an exception skips the success message, while the using block still
        /// disposes the form.
        /// </summary>
        public void PerformBookVerification()
        {
            if (MessageBox.Show(@"¿Confirma que desea ejecutar el proceso de verificación de tablas?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                AuditaNETVeltevikCore.BusinessLayer.ChkAuditaNET Verify = new AuditaNETVeltevikCore.BusinessLayer.ChkAuditaNET();

                using (xFrmProgress frmProgress = new xFrmProgress(Verify.ProgressTable))
                {
                    frmProgress.Show();
                    Verify.ExecuteAssemblyBookStructure();
                    frmProgress.Close();
                }

                MessageBox.Show("Proceso de verificación de tablas terminado correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// With a null or empty list, or "1" as the first entry, the AuditaNET satellite is
        /// selected; "0" selects Guardata; any other value leaves the form's default. Example:
        /// ["0","1"] gives Guardata with isByRangeOfMonths true; ["1"] leaves isByRangeOfMonths
        /// unchanged. Errors are shown in a message box prefixed with the method name.
        /// </summary>
        private void comprobantesImportadosSAT(List<string> ParameterList)
        {
            try
            {
                xANC110012 Frm = new xANC110012();
                if (ParameterList == null || ParameterList.Count == 0) {
                    Frm.CurrentSatellite = xANC110012.SatelliteType.AuditaNET;
                }
                else
                if (ParameterList[0] == "1") {
                    Frm.CurrentSatellite = xANC110012.SatelliteType.AuditaNET;
                }
                else
                if (ParameterList[0] == "0") {
                    Frm.CurrentSatellite = xANC110012.SatelliteType.Guardata;
                }
                // The second entry is read only when the list has exactly two entries, and only
                // "1" means true.
                if (ParameterList != null && ParameterList.Count == 2)
                    Frm.isByRangeOfMonths = ParameterList[1] == "1";
                PerformForm(Frm);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("comprobantesImportadosSAT: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Connect has no timeout, so this waits until the pipe server is available. The handler is
        /// attached before execution so every progress event becomes a pipe message. After
        /// completion, 99 is sent explicitly and the exit is delayed by one second. The finally
        /// block ends the process with code 0 even after an error, so control never returns to the
        /// caller.
        /// </summary>
        public void ChkAuto()
        {
            try
            {
                ClientStream = new NamedPipeClientStream(Server);
                AuditaNETVeltevikCore.BusinessLayer.ChkAuditaNET Verify = new AuditaNETVeltevikCore.BusinessLayer.ChkAuditaNET();
                ClientStream.Connect();
                Verify.ProgressPercent += ProgressPercent;
                Verify.ExecuteAssemblyBookStructure();
                ProgressPercent(99);
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                // The error text is sent as "[ERROR]:" followed by the exception message.
                SendMessage(string.Format("[ERROR]:{0}", ex.Message));
            }
            finally
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// The number follows the tag with no separator, so 45 is sent as "[PROGRESS]45".
        /// </summary>
        void ProgressPercent(int Percent)
        {
            SendMessage("[PROGRESS]" + Percent.ToString());
        }

        /// <summary>
        /// Encoding.ASCII replaces each non-ASCII character, such as an accented letter in an error
        /// message, with '?'. No delimiter or length prefix is written, so consecutive messages
        /// arrive back to back and the reader must split them using the tags.
        /// </summary>
        void SendMessage(string Message)
        {
            byte[] _buffer = Encoding.ASCII.GetBytes(Message);
            ClientStream.Write(_buffer, 0, _buffer.Length);
        }
    }
}
