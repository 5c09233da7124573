using System;
using System.Drawing;
using System.Windows.Forms;
using AuditaNETVeltevik.Controls;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraSplashScreen;
using LORVAVEX.MINETRA.WinForms;

namespace AuditaNETVeltevik.Forms
{
    partial class xANC110012
    {
        /// <summary>
        /// Ribbon of bar buttons; a top panel with the year, month (or month range) and search; the
        /// monthly summary on the left and the vouchers grid on the right.
        /// </summary>
        private void InitializeComponent()
        {
            BarButtonItem Item(string caption, EventHandler<ItemClickEventArgs> click)
            {
                BarButtonItem item = new BarButtonItem(caption);
                if (click != null)
                    item.ItemClick += click;
                return item;
            }
            GridColumn Column(string fieldName, string caption, int visibleIndex = -1) =>
                new GridColumn { FieldName = fieldName, Caption = caption, VisibleIndex = visibleIndex };

            components = new System.ComponentModel.Container();
            Largeimage = new ImageCollection();
            splashScreenManager1 = new SplashScreenManager(this, typeof(WaitForm1), true, true);

            VerXMLbarButtonItem = Item("Ver XML", VerXMLbarButtonItem_ItemClick);
            VerPrintFormatBarButtonItem = Item("Formato impresión", VerPrintFormatBarButtonItem_ItemClick);
            VerPDFBarButtonItem = Item("Ver PDF", VerPDFBarButtonItem_ItemClick);
            VerACBarButtonItem = Item("Ver acuse", VerACBarButtonItem_ItemClick);
            SelectSINFBarButtonItem = Item("Seleccionar SINF", SelectSINFBarButtonItem_ItemClick);
            SeleccionarSINFbarButtonItem = Item("Seleccionar SINF", null);
            DownloadXMLbarButtonItem = Item("Descargar XML", DownloadXMLbarButtonItem_ItemClick);
            DownLoadPDFbarButtonItem = Item("Descargar PDF", DownLoadPDFbarButtonItem_ItemClick);
            DescargarACBarButtonItem = Item("Descargar acuse", DescargarACBarButtonItem_ItemClick);
            ExportarEspiritbarButtonItem = Item("Exportar a Espirit", ExportarEspiritbarButtonItem_ItemClick);
            TrabajadoresEspiritbarButtonItem = Item("Trabajadores Espirit", TrabajadoresEspiritbarButtonItem_ItemClick);
            AgrupacionBarButtonItem = Item("Agrupación", AgrupacionBarButtonItem_ItemClick);
            CambiarañoBarButtonItem = Item("Cambiar año", CambiarañoBarButtonItem_ItemClick);
            CancelarbarButtonItem = Item("Cancelar", CancelarbarButtonItem_ItemClick);
            ShowCancelledbarButtonItem = Item("Mostrar canceladas", ShowCancelledbarButtonItem_ItemClick);
            ValidarVsSATBarButtonItem = Item("Validar vs SAT", ValidarVsSATBarButtonItem_ItemClick);
            DesmarcarPolizaBarButtonItem = Item("Desmarcar póliza", DesmarcarPolizaBarButtonItem_ItemClick);
            VerGruposBarButtonItem = Item("Ver grupos", VerGruposBarButtonItem_ItemClick);
            CrearGrupoBarButtonItem = Item("Crear grupo", CrearGrupoBarButtonItem_ItemClick);
            ReportesBarButtonItem = Item("Reportes", ReportesBarButtonItem_ItemClick);
            ShowInfobarButtonItem = Item("Vista previa", ShowInfobarButtonItem_ItemClick);
            ExpandbarButtonItem = Item("Expandir", ExpandbarButtonItem_ItemClick);
            ColapsebarButtonItem = Item("Colapsar", ColapsebarButtonItem_ItemClick);
            FilterbarButtonItem = Item("Filtro", FilterbarButtonItem_ItemClick);
            SearchbarButtonItem = Item("Buscar", SearchbarButtonItem_ItemClick);
            ExportExcelbarButtonItem = Item("Exportar a Excel", ExportExcelbarButtonItem_ItemClick);
            PrintPreviewbarButtonItem = Item("Vista de impresión", PrintPreviewbarButtonItem_ItemClick);
            SelectSINFBarButtonItem.Visibility = BarItemVisibility.Never;
            SeleccionarSINFbarButtonItem.Visibility = BarItemVisibility.Never;

            VisoresribbonPageGroup = new RibbonPageGroup("Visores", VerXMLbarButtonItem, VerPrintFormatBarButtonItem, VerPDFBarButtonItem,
                VerACBarButtonItem, SelectSINFBarButtonItem, SeleccionarSINFbarButtonItem);
            DownloadsribbonPageGroup = new RibbonPageGroup("Descargas", DownloadXMLbarButtonItem, DownLoadPDFbarButtonItem, DescargarACBarButtonItem,
                ExportarEspiritbarButtonItem, TrabajadoresEspiritbarButtonItem);
            OptionsribbonPageGroup = new RibbonPageGroup("Comprobantes", AgrupacionBarButtonItem, CambiarañoBarButtonItem, CancelarbarButtonItem,
                ShowCancelledbarButtonItem);
            ValidacionesRibbonPageGroup = new RibbonPageGroup("Validaciones", ValidarVsSATBarButtonItem, DesmarcarPolizaBarButtonItem) { Visible = false };
            GruposRibbonPageGroup = new RibbonPageGroup("Grupos", VerGruposBarButtonItem, CrearGrupoBarButtonItem, ReportesBarButtonItem);
            ToolsribbonPageGroup = new RibbonPageGroup("Vista", ShowInfobarButtonItem, ExpandbarButtonItem, ColapsebarButtonItem, FilterbarButtonItem,
                SearchbarButtonItem, ExportExcelbarButtonItem, PrintPreviewbarButtonItem);
            OpcionesribbonPage = new RibbonPage("Opciones", VisoresribbonPageGroup, DownloadsribbonPageGroup, OptionsribbonPageGroup,
                ValidacionesRibbonPageGroup, GruposRibbonPageGroup);
            RibbonPage1 = new RibbonPage("Herramientas", ToolsribbonPageGroup);
            Ribbon.TabPages.AddRange(new TabPage[] { OpcionesribbonPage, RibbonPage1 });

            string[] meses = { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" };
            LabelControl1 = new LabelControl { Text = "Año:", Location = new Point(8, 10) };
            AnioSpinEdit = new SpinEdit { Location = new Point(42, 7), Width = 70 };
            LabelControl2 = new LabelControl { Text = "Mes:", Location = new Point(125, 10) };
            MonthComboBoxEdit = new ComboBoxEdit { Location = new Point(205, 7), Width = 100 };
            MesFinallabelControl = new LabelControl { Text = "Mes final:", Location = new Point(315, 10), Visible = false };
            MesFinalcomboBoxEdit = new ComboBoxEdit { Location = new Point(375, 7), Width = 100, Visible = false };
            SearchSimpleButton = new SimpleButton { Text = "Buscar", Location = new Point(485, 4), Size = new Size(90, 27) };
            OrigenlabelControl = new LabelControl { Text = "", Location = new Point(585, 10) };
            MonthComboBoxEdit.Properties.Items.AddRange(meses);
            MesFinalcomboBoxEdit.Properties.Items.AddRange(meses);
            Panel topPanel = new Panel { Dock = DockStyle.Top, Height = 36 };
            topPanel.Controls.AddRange(new Control[] { LabelControl1, AnioSpinEdit, LabelControl2, MonthComboBoxEdit, MesFinallabelControl,
                MesFinalcomboBoxEdit, SearchSimpleButton, OrigenlabelControl });

            AgrupacionRepositoryItemLookUpEdit = new RepositoryItemLookUpEdit();
            RPTRepositoryItemLookUpEdit = new RepositoryItemLookUpEdit();
            IsCancelledRepositoryItemCheckEdit = new RepositoryItemCheckEdit();
            IsValidRepositoryItemCheckEdit = new RepositoryItemCheckEdit();
            PolizaGeneradaRepositoryItemCheckEdit = new RepositoryItemCheckEdit();
            repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
            RepositoryItemMemoEdit1 = new RepositoryItemMemoEdit();

            IdGridColumn = Column("ID", "ID");
            OrigenGridColumn = Column("Origen", "Origen");
            SerieGridColumn = Column("Serie", "Serie", 0);
            FolioGridColumn = Column("Folio", "Folio", 1);
            FechaEmisiongridColumn = Column("FechaFacturacion", "Fecha emisión", 2);
            FechaTimbradoGridColumn = Column("FechaTimbrado", "Fecha timbrado", 3);
            RFCEmisorGridColumn = Column("RFCEmisor", "RFC emisor", 4);
            RazonSocialEmisorGridColumn = Column("RazonSocialEmisor", "Razón social emisor", 5);
            RFCReceptorGridColumn = Column("RFCReceptor", "RFC receptor", 6);
            RazonSocialReceptorGridColumn = Column("RazonSocialReceptor", "Razón social receptor", 7);
            UUIDGridColumn = Column("uuid", "UUID", 8);
            SubTotalGridColumn = Column("Subtotal", "Subtotal", 9);
            DescuentoGridColumn = Column("Descuento", "Descuento", 10);
            IvaGridColumn = Column("Iva", "IVA", 11);
            TotalGridColumn = Column("Total", "Total", 12);
            MonedaGridColumn = Column("Moneda", "Moneda", 13);
            TipoCambioGridColumn = Column("TipoDeCambio", "Tipo de cambio", 14);
            IsCancelledGridColumn = Column("Cancelado", "Cancelado", 15);
            MessageGridColumn = Column("Informacion", "Información", 16);
            TipoComprobanteGridColumn = Column("TipoComprobante", "Tipo de comprobante");
            AgrupacionGridColumn = Column("AgrupacionId", "Agrupación");
            IsValidGridColumn = Column("IsValid", "Válido");
            TipoNominaGridColumn = Column("TipoNomina", "Tipo de nómina");
            PeriodicidadGridColumn = Column("PeriodicidadPago", "Periodicidad de pago");
            FechaPagoGridColumn = Column("FechaPago", "Fecha de pago");
            PolizaGeneradaGridColumn = Column("PolizaGenerada", "Póliza generada");
            PorcentajeISHGridColumn = Column("ISHPorcentaje", "% ISH");
            ImporteISHGridColumn = Column("ISHImporte", "Importe ISH");
            VersionGridColumn = Column("VersionCFDI", "Versión CFDI");
            FormaDePagoGridColumn = Column("FormaDePago", "Forma de pago");
            MetodoDePagoGridColumn = Column("MetodoDePago", "Método de pago");
            AddendagridColumn = Column("Addenda", "Addenda");
            MontoPagoGridColumn = Column("MontoPago", "Monto de pago");
            ReceptorUsoCFDISATgridColumn = Column("ReceptorUsoCFDI", "Uso CFDI");
            TipoComprobanteGridColumn.GroupIndex = 0;
            foreach (GridColumn date in new[] { FechaEmisiongridColumn, FechaTimbradoGridColumn, FechaPagoGridColumn })
            {
                date.DisplayFormat.FormatType = FormatType.DateTime;
                date.DisplayFormat.FormatString = "dd/MM/yyyy";
            }
            foreach (GridColumn amount in new[] { SubTotalGridColumn, IvaGridColumn, TotalGridColumn })
            {
                amount.SummaryItem.SummaryType = SummaryItemType.Sum;
                amount.SummaryItem.DisplayFormat = "{0:N2}";
            }
            UUIDGridColumn.SummaryItem.SummaryType = SummaryItemType.Count;
            UUIDGridColumn.SummaryItem.DisplayFormat = "{0} comprobantes";
            AgrupacionGridColumn.ColumnEdit = AgrupacionRepositoryItemLookUpEdit;
            IsCancelledGridColumn.ColumnEdit = IsCancelledRepositoryItemCheckEdit;
            IsValidGridColumn.ColumnEdit = IsValidRepositoryItemCheckEdit;
            PolizaGeneradaGridColumn.ColumnEdit = PolizaGeneradaRepositoryItemCheckEdit;
            AddendagridColumn.ColumnEdit = repositoryItemCheckEdit1;
            MessageGridColumn.ColumnEdit = RepositoryItemMemoEdit1;

            ImportGrid1View = new GridView { PreviewFieldName = "Informacion" };
            ImportGrid1View.Columns.AddRange(IdGridColumn, OrigenGridColumn, SerieGridColumn, FolioGridColumn, FechaEmisiongridColumn,
                FechaTimbradoGridColumn, RFCEmisorGridColumn, RazonSocialEmisorGridColumn, RFCReceptorGridColumn, RazonSocialReceptorGridColumn,
                UUIDGridColumn, SubTotalGridColumn, DescuentoGridColumn, IvaGridColumn, TotalGridColumn, MonedaGridColumn, TipoCambioGridColumn,
                IsCancelledGridColumn, MessageGridColumn, TipoComprobanteGridColumn, AgrupacionGridColumn, IsValidGridColumn, TipoNominaGridColumn,
                PeriodicidadGridColumn, FechaPagoGridColumn, PolizaGeneradaGridColumn, PorcentajeISHGridColumn, ImporteISHGridColumn,
                VersionGridColumn, FormaDePagoGridColumn, MetodoDePagoGridColumn, AddendagridColumn, MontoPagoGridColumn, ReceptorUsoCFDISATgridColumn);
            ImportGrid2Control1 = new GridControl { Dock = DockStyle.Fill, Name = "ImportGrid2Control1", MainView = ImportGrid1View };

            ctrL_GeneralAgrupacion1 = new CTRL_GeneralAgrupacion { Dock = DockStyle.Fill };
            splitContainerControl1 = new SplitContainerControl
            {
                Dock = DockStyle.Fill, Size = new Size(1200, 560), SplitterDistance = 400, FixedPanel = FixedPanel.Panel1
            };
            splitContainerControl1.Panel1.Controls.Add(ctrL_GeneralAgrupacion1);
            splitContainerControl1.Panel2.Controls.Add(ImportGrid2Control1);

            Name = "xANC110012";
            Text = "Comprobantes";
            ClientSize = new Size(1200, 720);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(splitContainerControl1);
            Controls.Add(topPanel);

            ImportGrid1View.CustomColumnDisplayText += ImportGrid1View_CustomColumnDisplayText;
            ImportGrid1View.RowStyle += ImportGrid1View_RowStyle;
            ImportGrid1View.Layout += ImportGrid1View_Layout;
            ctrL_GeneralAgrupacion1.FocuserRowChanged += ctrL_GeneralAgrupacion1_FocuserRowChanged;
            SearchSimpleButton.Click += SearchSimpleButton_Click;
            Activated += xANC110012_Activated;
            Load += xANC110012_Load;
            FormClosing += xANC110012_FormClosing;
        }
    }
}
