/*
 * Reads the user, the password and a menu option from the command line into gUsuario and
 * CLS_MenuOptions, passes the remaining arguments on as parameters, and runs that option.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AuditaNETVeltevik.Classes;
using LORVAVEX.EVRERA.GLOBAL;

namespace AuditaNETVeltevik
{
    static class Program
    {
        /// <summary>
        /// The suite's menu starts the program as: AuditaNETVeltevik.exe USER PASSWORD OPTION [params…].
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // This must run before any window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            // A missing argument becomes an empty string rather than failing; for example, a run
            // with only USER gives an empty password and an empty option.
            gUsuario.Usuario = args.Length > 0 ? args[0] : string.Empty;
            gUsuario.Password = args.Length > 1 ? args[1] : string.Empty;
            CLS_MenuOptions options = new CLS_MenuOptions(args.Length > 2 ? args[2] : string.Empty);
            options.ParameterList = args.Skip(3).ToList();
            options.PerformOption();
        }
    }
}
