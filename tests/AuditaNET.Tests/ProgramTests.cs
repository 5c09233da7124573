/*
 * Runs the program's menu options and checks what they leave behind: the CONFIG connection
 * settings, the message-box texts that Dialogs collects, the text sent over a named pipe, and the
 * state of the vouchers screen. Options that end the process run in a child process through
 * Launcher.Run, which reads back the printed messages and the exit code. All other options run in
 * this process through Perform. Each test first calls TestData.CreateProject. That call selects a
 * new project folder as the current directory and fills the static CONFIG values, which later
 * steps read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using AuditaNETVeltevik.Classes;
using AuditaNETVeltevik.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using Xunit;

namespace AuditaNET.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Reads a field by name through reflection on the object's runtime type. If no instance
        /// field has that name, GetField returns null and the GetValue call then throws
        /// NullReferenceException.
        /// </summary>
        public static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);

        /// <summary>
        /// Builds the option over a fresh copy of the parameters and runs it. It returns the same
        /// list object so a test can see which parameters the option consumed. For example, "0" and
        /// "[ProjectId=1]" come back as just "0". The caller holds the Dialogs object open so that
        /// any message box shown during the option gets answered.
        /// </summary>
        static List<string> Perform(string option, Dialogs dialogs, params string[] parameters)
        {
            CLS_MenuOptions options = new CLS_MenuOptions(option) { ParameterList = new List<string>(parameters) };
            options.PerformOption();
            return options.ParameterList;
        }

        [Fact]
        public void ProjectSelection_SetsTheProjectsDatabasesAndDropsItsParameter()
        {
            // Without data the project holds only the three empty XML databases, which is enough
            // to test selection.
            string folder = TestData.CreateProject(withData: false);
            using (Dialogs dialogs = new Dialogs())
                Assert.Equal(new[] { "0" }, Perform("NONE", dialogs, "0", "[ProjectId=1]"));

            Assert.Equal("System", CONFIG.DbSystem);
            // The Server attribute "db" in Projects.sys ends up as the db folder inside the
            // project folder. With an empty User and Password, the connection string uses
            // integrated security.
            Assert.Equal(string.Format("Persist Security Info=False; Integrated Security=True; Initial Catalog=Estuder; Server={0}", Path.Combine(folder, "db")), CONFIG.EstuderConnectionString);
            // Both of the program's global connection strings follow the selected project's
            // Estuder and System strings.
            Assert.Equal(CONFIG.EstuderConnectionString, CONFIG.CONN_STRING_SIST);
            Assert.Equal(CONFIG.SystemConnectionString, CONFIG.CONN_STRING_BOOK);
            Assert.Equal("AuditaNet", CONFIG.CLAVE_SISTEMA);

            // Gives the project a user and password and selects it again. The Pass connection
            // string then switches to the uid/pwd form built from those values.
            File.WriteAllText(Path.Combine(folder, "Projects.sys"), TestData.Projects.Replace("User=\"\" Password=\"\"", "User=\"sa\" Password=\"clave\""));
            TestData.Select(folder);
            Assert.Equal(string.Format("server={0};uid=sa;pwd=clave;database=Pass", Path.Combine(folder, "db")), CONFIG.PassConnectionString);
        }

        [Fact]
        public void ProjectSelection_UnknownProjectIsRefusedByTheLicenceServiceAndEndsTheProgram()
        {
            string folder = TestData.CreateProject(withData: false);
            // Runs in a child process because the refusal ends the program. Launcher adds the
            // ADMIN ADMIN credentials in front of these arguments. Projects.sys only names project
            // 1, so project 9 is not found.
            string output = Launcher.Run(folder, "ANAA", "1", "[ProjectId=9]");

            Assert.Contains("MESSAGE: No fue posible encontrar al proyecto [9] especificado en el Projects.sys", output);
            // The program still exits with code 0 after the refusal.
            Assert.EndsWith("EXIT 0", output);
        }

        [Fact]
        public void ProjectSelection_MissingDatabaseEndsTheProgram()
        {
            string folder = TestData.CreateProject(withData: false);
            // Removing System.xml makes the project's System database impossible to open.
            File.Delete(Path.Combine(folder, "db", "System.xml"));

            Assert.Contains("MESSAGE: No fue posible contectarse al proyecto especificado: 1", Launcher.Run(folder, "ANAA", "[ProjectId=1]"));
        }

        [Fact]
        public void Chk_AsksAndRunsTheCheckWithProgress()
        {
            TestData.CreateProject(withData: false);
            using (Dialogs dialogs = new Dialogs())
            {
                // The default Dialogs reply is Yes, so the confirmation is accepted and the check
                // runs through to its closing message.
                Perform("CHK", dialogs, "[ProjectId=1]");
                Assert.Equal(new[] { "¿Confirma que desea ejecutar el proceso de verificación de tablas?", "Proceso de verificación de tablas terminado correctamente." }, dialogs.Messages);
            }
            // The check creates this report in the project's report store.
            Assert.NotNull(new CLS_ReportBAL().GetReport("AuditaNet_ResumenMensualxRangoMes"));
        }

        [Fact]
        public void Chk_AnsweredNoRunsNothing()
        {
            TestData.CreateProject(withData: false);
            using (Dialogs dialogs = new Dialogs { Reply = DialogResult.No })
            {
                Perform("CHK", dialogs, "[ProjectId=1]");
                // Answering No leaves only the confirmation question, and no completion message
                // follows.
                Assert.Single(dialogs.Messages);
            }
            // No Journal table in Estuder means the check created nothing.
            Assert.Null(SqlHelper.Open(CONFIG.EstuderConnectionString).Tables["Journal"]);
        }

        /// <summary>
        /// The pipe server must exist before the child starts, so the child can connect to
        /// "ConnectionServer". ReadToEnd returns only after the child closes its end. run.Result
        /// then waits for the exit code.
        /// </summary>
        static string ChkAuto(string folder)
        {
            using (NamedPipeServerStream server = new NamedPipeServerStream("ConnectionServer"))
            {
                Task<string> run = Task.Run(() => Launcher.Run(folder, "CHKAUTO", "[ProjectId=1]"));
                server.WaitForConnection();
                string sent = new StreamReader(server).ReadToEnd();
                Assert.EndsWith("EXIT 0", run.Result);
                return sent;
            }
        }

        [Fact]
        public void ChkAuto_SendsProgressOverThePipeAndEnds()
        {
            string folder = TestData.CreateProject(withData: false);
            string sent = ChkAuto(folder);

            // Everything the child sent arrives as one string, and the last progress mark is 99.
            Assert.StartsWith("[PROGRESS]", sent);
            Assert.EndsWith("[PROGRESS]99", sent);
            Assert.True(File.Exists(Path.Combine(folder, "auditanetICON.png")));
        }

        [Fact]
        public void ChkAuto_SendsTheErrorOfAFailedCheck()
        {
            string folder = TestData.CreateProject(withData: false);
            // A directory with the icon's file name stops the icon from being written, so the
            // check fails and sends its error over the pipe.
            Directory.CreateDirectory(Path.Combine(folder, "auditanetICON.png"));

            Assert.Contains("[ERROR]:ExecuteAssemblyBookStructure:", ChkAuto(folder));
        }

        static void OpenScreen(Action<xANC110012> check, params string[] parameters)
        {
            // Clears the saved grid layouts so the test can see the screen write them again.
            string temp = Path.Combine(Application.StartupPath, "Temp");
            if (Directory.Exists(temp)) Directory.Delete(temp, true);
            Screen.Run((f, dialogs) => check(f), parameters);
        }

        [Fact]
        public void Anaa_OpensTheAuditaNetScreenWithItsSettingsPermissionsLayoutsAndToday()
        {
            TestData.CreateProject();
            OpenScreen(f =>
            {
                Assert.EndsWith(" SAT", f.Text);
                Assert.Equal(xANC110012.SatelliteType.AuditaNET, f.CurrentSatellite);
                Assert.Equal("'Clientes','Proveedores','Recibos de Nómina'", Field<LabelControl>(f, "OrigenlabelControl").Text);
                Assert.Equal(BarItemVisibility.Never, Field<BarButtonItem>(f, "CancelarbarButtonItem").Visibility);
                Assert.Equal(BarItemVisibility.Always, Field<BarButtonItem>(f, "ValidarVsSATBarButtonItem").Visibility);
                Assert.Equal("AUDITANET", f.CurrentSettings.SatelliteName);
                // SelectedIndex counts from zero, so the current month sits at Month - 1.
                Assert.Equal(DateTime.Now.Year, Convert.ToInt32(f.AnioSpinEdit.EditValue));
                Assert.Equal(DateTime.Now.Month - 1, f.MonthComboBoxEdit.SelectedIndex);
                Assert.False(Field<ComboBoxEdit>(f, "MesFinalcomboBoxEdit").Visible);
                // One layout file per origin in the label, named with the project id 1.
                foreach (string origen in new[] { "Clientes", "Proveedores", "Recibos de Nómina" })
                    Assert.True(File.Exists(Path.Combine(Application.StartupPath, "Temp", "vxANC110012_1_" + origen + ".xml")));
            }, "[ProjectId=1]");
        }

        [Fact]
        public void Anaa_OpensGuardataInMonthRangeMode()
        {
            TestData.CreateProject();
            OpenScreen(f =>
            {
                // Called with the parameters "0" and "1", the screen opens as Guardata in
                // month-range mode.
                Assert.Equal(xANC110012.SatelliteType.Guardata, f.CurrentSatellite);
                Assert.DoesNotContain("SAT", f.Text);
                Assert.Equal(BarItemVisibility.Always, Field<BarButtonItem>(f, "CancelarbarButtonItem").Visibility);
                Assert.Equal("GUARDATA", f.CurrentSettings.SatelliteName);
                Assert.True(f.isByRangeOfMonths);
                Assert.True(Field<ComboBoxEdit>(f, "MesFinalcomboBoxEdit").Visible);
            }, "0", "1", "[ProjectId=1]");
        }
    }
}
