using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using AuditaNETVeltevik.Classes;

namespace AuditaNET.Tests
{
    /// <summary>
    /// Starts AuditaNETVeltevik.exe's own Main in a process of its own, with a person at the screen who
    /// answers its message boxes (REPLY=No says No) and prints them, for the jobs that end the process.
    /// </summary>
    public static class Launcher
    {
        public static void Main(string[] args)
        {
            using (Dialogs dialogs = new Dialogs { Reply = Environment.GetEnvironmentVariable("REPLY") == "No" ? DialogResult.No : DialogResult.Yes })
            {
                dialogs.Said = m => Console.WriteLine("MESSAGE: " + m);
                typeof(CLS_MenuOptions).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
        }

        /// <summary>Runs AuditaNETVeltevik.exe USER PASSWORD args… in the folder; returns what it printed.</summary>
        public static string Run(string folder, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" ADMIN ADMIN {1}", typeof(Launcher).Assembly.Location, string.Join(" ", args)))
            {
                WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true,
            };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + "EXIT " + process.ExitCode;
            }
        }
    }
}
