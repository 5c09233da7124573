/*
 * A Windows Forms timer ticks every 50 ms and scans the visible modal forms to answer them.
 * Message boxes and file or folder dialogs are recognised by their internal type names and read or
 * set through private fields. Any other form goes, once, to the handler registered for its type
 * with On. Pump keeps the message loop running for code that shows no modal form of its own, so
 * the timer still fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AuditaNET.Tests
{
    /// <summary>
    /// Plays the person at the screen: answers each modal message box (recording its text), picks
    /// Folder/File in the folder and file dialogs, and hands other modal forms to the test.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Called with each recorded message as soon as it is added.
        /// </summary>
        public Action<string> Said = m => { };
        public DialogResult Reply = DialogResult.Yes;
        public string Folder, File;
        readonly Dictionary<Type, Action<Form>> handlers = new Dictionary<Type, Action<Form>>();
        /// <summary>
        /// This timer fires only while a message loop runs, as inside ShowDialog or Pump.
        /// </summary>
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

        public Dialogs()
        {
            timer.Tick += (s, e) => Answer();
            timer.Start();
        }

        public Dialogs On<T>(Action<T> handler) where T : Form
        {
            // A second handler for the same form type replaces the first.
            handlers[typeof(T)] = f => handler((T)f);
            return this;
        }

        void Answer()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList())
            {
                object Field(string name) => f.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f);
                if (f.GetType().Name == "MessageBoxForm")
                {
                    // A message of a file dialog itself (e.g. a missing start folder) is the dialog's, not the program's.
                    if (!Application.OpenForms.Cast<Form>().Any(d => d.GetType().Name == "DialogForm"))
                    {
                        Messages.Add((string)Field("msgbox_text"));
                        Said(Messages.Last());
                    }
                    // Boxes with only an OK button get OK; any other box gets Reply.
                    f.DialogResult = (MessageBoxButtons)Field("msgbox_buttons") == MessageBoxButtons.OK ? DialogResult.OK : Reply;
                }
                else if (f.GetType().Name == "DialogForm")
                {
                    object owner = Field("owner");
                    if (owner is FolderBrowserDialog fb && Folder != null) fb.SelectedPath = Folder;
                    if (owner is FileDialog && File != null)
                    {
                        // While a message box is open the file name is not typed; a later tick
                        // retries.
                        if (Application.OpenForms.Cast<Form>().Any(m => m.GetType().Name == "MessageBoxForm")) continue;
                        ((Control)Private(owner, "fileNameComboBox")).Text = File;
                        // The click is posted so it runs after the text is set, and is skipped if
                        // the dialog has closed in the meantime.
                        f.BeginInvoke((Action)(() => { if (f.Visible) ((Button)Private(owner, "openSaveButton")).PerformClick(); }));
                    }
                    else
                        f.DialogResult = owner is FolderBrowserDialog && Folder != null ? DialogResult.OK : DialogResult.Cancel;
                }
                else if (handlers.TryGetValue(f.GetType(), out Action<Form> handler))
                {
                    // Each handler runs once, and is posted so that it runs after this scan
                    // instead of inside it.
                    handlers.Remove(f.GetType());
                    f.BeginInvoke(handler, f);
                }
            }
        }

        /// <summary>
        /// Looks the field up on FileDialog itself, since GetField on a derived type does not
        /// return the private fields of its base.
        /// </summary>
        static object Private(object o, string name) => typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>Runs the message loop until the condition holds.</summary>
        public static void Pump(Func<bool> until, int timeoutMs = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!until())
            {
                // Fails the test once the timeout, 15 seconds by default, has passed.
                Assert.True(DateTime.Now < end, "timed out waiting");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose() => timer.Dispose();
    }
}
