using System.Drawing;
using System.Windows.Forms;
using AuditaNETVeltevik.Controls;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraSplashScreen;
using LORVAVEX.MINETRA.WinForms;

namespace AuditaNETVeltevik.Forms
{
    partial class xANC110010_MISATIX
    {
        private SplashScreenManager splashScreenManager1;
        private ComboBoxEdit MonthComboBoxEdit;
        private SpinEdit AnioSpinEdit;
        private CTRL_GeneralAgrupacion ctrL_GeneralAgrupacion1;
        private SimpleButton SearchSimpleButton;
        private GridView ImportGrid1View;
        private GridControl ImportGrid2Control1;
        private BarButtonItem CrearGrupoBarButtonItem, ReportesBarButtonItem, SelectSINFBarButtonItem, VerXMLbarButtonItem, VerACBarButtonItem,
            VerPrintFormatBarButtonItem, VerPDFBarButtonItem, DownloadXMLbarButtonItem, DownLoadPDFbarButtonItem, DescargarACBarButtonItem,
            ExpandbarButtonItem;

        public xANC110010_MISATIX()
        {
            InitializeComponent();
        }

        /// <summary>The older copy of the vouchers screen: its buttons, month, year, summary and grid.</summary>
        private void InitializeComponent()
        {
            BarButtonItem Item(string caption, System.EventHandler<ItemClickEventArgs> click)
            {
                BarButtonItem item = new BarButtonItem(caption);
                item.ItemClick += click;
                return item;
            }

            splashScreenManager1 = new SplashScreenManager(this, typeof(WaitForm1), true, true);
            CrearGrupoBarButtonItem = Item("Crear grupo", CrearGrupoBarButtonItem_ItemClick);
            ReportesBarButtonItem = Item("Reportes", ReportesBarButtonItem_ItemClick);
            SelectSINFBarButtonItem = Item("Seleccionar SINF", SelectSINFBarButtonItem_ItemClick);
            VerXMLbarButtonItem = Item("Ver XML", VerXMLbarButtonItem_ItemClick);
            VerACBarButtonItem = Item("Ver acuse", VerACBarButtonItem_ItemClick);
            VerPrintFormatBarButtonItem = Item("Formato impresión", VerPrintFormatBarButtonItem_ItemClick);
            VerPDFBarButtonItem = Item("Ver PDF", VerPDFBarButtonItem_ItemClick);
            DownloadXMLbarButtonItem = Item("Descargar XML", DownloadXMLbarButtonItem_ItemClick);
            DownLoadPDFbarButtonItem = Item("Descargar PDF", DownLoadPDFbarButtonItem_ItemClick);
            DescargarACBarButtonItem = Item("Descargar acuse", DescargarACBarButtonItem_ItemClick);
            ExpandbarButtonItem = Item("Expandir", ExpandbarButtonItem_ItemClick);
            Ribbon.TabPages.Add(new RibbonPage("Opciones", new RibbonPageGroup("Comprobantes", VerXMLbarButtonItem, VerACBarButtonItem,
                VerPrintFormatBarButtonItem, VerPDFBarButtonItem, DownloadXMLbarButtonItem, DownLoadPDFbarButtonItem, DescargarACBarButtonItem,
                CrearGrupoBarButtonItem, ReportesBarButtonItem, SelectSINFBarButtonItem, ExpandbarButtonItem)));

            AnioSpinEdit = new SpinEdit { Location = new Point(8, 7), Width = 70 };
            MonthComboBoxEdit = new ComboBoxEdit { Location = new Point(90, 7), Width = 100 };
            MonthComboBoxEdit.Properties.Items.AddRange(new object[] { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio",
                "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" });
            SearchSimpleButton = new SimpleButton { Text = "Buscar", Location = new Point(200, 4), Size = new Size(90, 27) };
            Panel topPanel = new Panel { Dock = DockStyle.Top, Height = 36 };
            topPanel.Controls.AddRange(new Control[] { AnioSpinEdit, MonthComboBoxEdit, SearchSimpleButton });

            ImportGrid1View = new GridView();
            ImportGrid2Control1 = new GridControl { Dock = DockStyle.Fill, MainView = ImportGrid1View };
            ctrL_GeneralAgrupacion1 = new CTRL_GeneralAgrupacion { Dock = DockStyle.Left, Width = 400 };

            Name = "xANC110010_MISATIX";
            Text = "Comprobantes";
            ClientSize = new Size(1200, 720);
            Controls.Add(ImportGrid2Control1);
            Controls.Add(ctrL_GeneralAgrupacion1);
            Controls.Add(topPanel);
        }
    }
}
