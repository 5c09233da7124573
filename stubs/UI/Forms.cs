// Stand-in for the maker's framework forms (LORVAVEX.MINETRA.WinForms): the ribbon form the screens
// derive from, the wait form and the progress form of the table check.
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraSplashScreen;

namespace LORVAVEX.MINETRA.WinForms
{
    /// <summary>
    /// Base of the screens: a ribbon on top, that the screen's designer part fills, and a status bar
    /// below with the form's name and the program's message.
    /// </summary>
    public class eBookGeneralRibbonForm : Form
    {
        readonly StatusStrip statusBar = new StatusStrip();
        readonly BarStaticItem messageItem = new BarStaticItem("");

        /// <summary>Cleared while a handler runs, so that events raised meanwhile are ignored.</summary>
        public bool bEnableEvents = true;

        /// <summary>True until the form is first activated.</summary>
        public bool bStart = true;

        public eBookGeneralRibbonForm()
        {
            ((ToolStripStatusLabel)messageItem.Link).Spring = true;
            statusBar.Items.AddRange(new[] { FormNameBarStaticItem.Link, messageItem.Link });
            Controls.Add(statusBar);
            Controls.Add(Ribbon);
        }

        public RibbonControl Ribbon { get; } = new RibbonControl();
        public BarStaticItem FormNameBarStaticItem { get; } = new BarStaticItem("");

        public void SetProgramMessage(string message)
        {
            messageItem.Caption = message;
            statusBar.Refresh();
        }

        /// <summary>Keeps the ribbon and status bar docked first, so the screen's controls fill the space between.</summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            statusBar.SendToBack();
            Ribbon.SendToBack();
        }
    }

    public class WaitForm1 : WaitForm { }

    /// <summary>Lists the steps of a progress table (columns Paso and Estado) while they are added and changed.</summary>
    public class xFrmProgress : Form
    {
        readonly DataTable table;
        readonly DataGridView grid;

        public xFrmProgress(DataTable progressTable)
        {
            table = progressTable;
            Text = "Verificación de tablas";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(560, 340);
            grid = new DataGridView
            {
                Dock = DockStyle.Fill, DataSource = table, ReadOnly = true, AllowUserToAddRows = false,
                RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = System.Drawing.SystemColors.Window
            };
            Controls.Add(grid);
            table.RowChanged += Table_RowChanged;
        }

        /// <summary>The work runs on the UI thread, so each change is painted at once.</summary>
        void Table_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (grid.RowCount > 0)
                grid.FirstDisplayedScrollingRowIndex = grid.RowCount - 1;
            grid.Refresh();
            Application.DoEvents();
        }

        protected override void Dispose(bool disposing)
        {
            table.RowChanged -= Table_RowChanged;
            base.Dispose(disposing);
        }
    }
}
