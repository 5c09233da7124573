// Stand-in for DevExpress XtraSplashScreen (DevExpress can't be had here): the wait form is a small
// borderless window, shown without blocking, with a caption and a description.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraSplashScreen
{
    public class WaitForm : Form
    {
        readonly Label caption = new Label { Dock = DockStyle.Top, Height = 24, Text = "Espere un momento" };
        readonly Label description = new Label { Dock = DockStyle.Fill, Text = "Cargando..." };

        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(320, 80);
            Padding = new Padding(12);
            BackColor = SystemColors.Info;
            caption.Font = new Font(Font, FontStyle.Bold);
            Controls.Add(description);
            Controls.Add(caption);
        }

        public void SetCaption(string text)
        {
            caption.Text = text;
            Refresh();
        }

        public void SetDescription(string text)
        {
            description.Text = text;
            Refresh();
        }
    }

    /// <summary>Shows a wait form (a WaitForm type) over its parent while work runs.</summary>
    public class SplashScreenManager
    {
        readonly Form parent;
        readonly Type waitFormType;
        WaitForm form;

        /// <summary>
        /// The fade-in and fade-out flags are ignored in this stub, unlike DevExpress, which fades
        /// the wait form in and out when they are set.
        /// </summary>
        public SplashScreenManager(Form parent, Type waitFormType, bool useFadeIn, bool useFadeOut)
        {
            this.parent = parent;
            this.waitFormType = waitFormType;
        }

        /// <summary>The manager of the form ShowForm showed; null when none is shown.</summary>
        public static SplashScreenManager Default { get; private set; }

        public bool IsSplashFormVisible => form != null && !form.IsDisposed && form.Visible;

        public void ShowWaitForm()
        {
            if (IsSplashFormVisible)
                return;
            form = (WaitForm)Activator.CreateInstance(waitFormType);
            Rectangle area = parent != null && parent.Visible ? parent.Bounds : Screen.PrimaryScreen.WorkingArea;
            form.Location = new Point(area.X + (area.Width - form.Width) / 2, area.Y + (area.Height - form.Height) / 2);
            // This stub shows the form on the calling thread, unlike DevExpress, which runs the
            // wait form on its own thread so that it keeps repainting while the caller is busy.
            form.Show();
            form.Refresh();
        }

        public void SetWaitFormCaption(string caption) => form?.SetCaption(caption);
        public void SetWaitFormDescription(string description) => form?.SetDescription(description);

        public void CloseWaitForm()
        {
            if (form != null && !form.IsDisposed)
                form.Close();
            form = null;
        }

        public static void ShowForm(Form parent, Type formType, bool useFadeIn, bool useFadeOut, bool throwException)
        {
            if (Default != null && Default.IsSplashFormVisible)
            {
                if (throwException)
                    throw new InvalidOperationException("Splash Form has already been displayed");
                return;
            }
            Default = new SplashScreenManager(parent, formType, useFadeIn, useFadeOut);
            Default.ShowWaitForm();
        }

        public static void CloseForm()
        {
            Default?.CloseWaitForm();
            Default = null;
        }
    }
}
