/*
 * Configures a grid form for one of two satellites, Guardata or AuditaNET, selected by
 * CurrentSatellite, and loads the user's allowed invoice origins into a label. Load runs once per
 * open or reload, guarded by bEnableEvents. It sets the date to today, builds the origin list from
 * permissions, writes a default saved grid layout for each origin that lacks a file, then builds
 * CurrentSettings with the business-layer objects for the active satellite. verifyGridLayout later
 * swaps layouts per origin, AddOrigen and UpdateOrigen track which origins were queried, and
 * ToCurrency applies exchange rate and sign rules to amounts. CurrentSatellite must be set before
 * Load, since both permissions and settings branch on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Text;
using LORVAVEX.EVRERA.BackgroundTask;
using LORVAVEX.EVRERA.Controls;
using System.Windows.Forms;
using AuditaNETVeltevik.Classes;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using DevExpress.XtraGrid.Views.Base;
using System.Diagnostics;
using LORVAVEX.MINETRA.WinForms.Common.Classes;
using LORVAVEX.MINETRA.WinForms.Common;
using GuardataVeltevikCore.EntityObjects;
using GuardataVeltevikCore.BusinessLayer;
using LORVAVEX.MINETRA.WinForms;
using AuditaNETVeltevikCore.EntityObjects;
using AuditaNETVeltevikCore.BusinessLayer;
using DevExpress.Utils;
using GuardataVeltevikCore;

namespace AuditaNETVeltevik.Forms
{
    #region Public Structs
    public partial class xANC110012 : eBookGeneralRibbonForm
    {
        /// <summary>
        /// Holds one entry per origin name with a queried flag. AddOrigen and UpdateOrigen both
        /// need this list to be non-null.
        /// </summary>
        public List<OrigenStruct> OrigenesConsultados { get; set; }
        List<GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo> m_gMaestraList;
        List<GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo> m_gMaestraVigeList;
        List<GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo> m_gMaestraCancList;
        /// <summary>
        /// Created on the first Load and only cleared on later loads, so the grid keeps a single
        /// check-box selector.
        /// </summary>
        GridCheckBoxRowSelector TempGridCheckMarkSelection;
        private List<string> columnasNuevas = new List<string>();
        DataTable dtFacturasImpuestos;
        DataTable dtNombresImpuestos;
        public bool ExisteConexion = false;
        public bool BaseVacia = false;
        /// <summary>
        /// Reset to false at the start of every Load.
        /// </summary>
        public bool m_IsCancelledVisible { get; set; }
        /// <summary>
        /// Chooses which branch of LoadSettingsSatellite and LoadUserPermissions runs, and its
        /// numeric value is part of every layout name. For DiotAnual neither branch runs, so
        /// CurrentSettings and AgrupacionesList keep whatever they held before.
        /// </summary>
        public SatelliteType CurrentSatellite { get; set; }
        /// <summary>
        /// GeneralSettings is a struct exposed through a property, so reading it yields a copy.
        /// Changing one field means reassigning the whole value, which is what
        /// LoadSettingsSatellite does.
        /// </summary>
        public GeneralSettings CurrentSettings { get; set; }
        /// <summary>
        /// After either satellite branch of LoadSettingsSatellite this is never null; a null result
        /// from the business layer becomes an empty list.
        /// </summary>
        List<CLS_AgrupacionesInfo> AgrupacionesList;

        /// <summary>
        /// When true, Load shows the final-month label and combo and relabels the first month as
        /// the initial month. When false, it moves the month combo, search button and origin label
        /// to fixed positions.
        /// </summary>
        public bool isByRangeOfMonths { get; set; }
        /// <summary>
        /// Any value above zero makes Load show the SINF selection button; zero or less leaves its
        /// visibility as it was.
        /// </summary>
        public int SesionId { get; set; }
        public string stringConexionSINF { get; set; }

        /// <summary>
        /// Bundles per-satellite report names, display flags and business-layer instances. Only the
        /// Guardata branch sets TipoMigracion. ShowXMLDownloadLink, ShowAcuseDownloadLink, IdTarifa
        /// and Unidad are not set by either branch, so they keep their default values.
        /// </summary>
        public struct GeneralSettings
        {
            public string SatelliteName;
            public string IdEspirit;
            public string OutputNameFormat;
            public bool ImportEspirit;
            public string ReportNamegComprobante;
            public string ReportNamegRecibos;
            /// <summary>
            /// The AuditaNET branch stores a CLS_gMaestraSATFieldNames here, so that type has to be
            /// assignable to this field type.
            /// </summary>
            public GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo.FieldNames FieldsMaestra;
            /// <summary>
            /// These business-layer fields hold the base types for Guardata and the SAT-specific
            /// types for AuditaNET. Callers use them through the field type without checking which
            /// satellite built them.
            /// </summary>
            public CLS_GruposComprobantesBAL GruposBAL;
            public CLS_GruposNombresBAL GruposNombresBAL;
            public CLS_gMaestraBAL m_gMaestraBAL;
            public CLS_AgrupacionesBAL AgrupacionesBAL;
            public CLS_gComprobanteBAL ComprobanteBAL;
            public CLS_ReciboBAL ReciboBAL;
            public bool ShowTaxes;
            public bool ShowTaxesDetail;
            public bool ShowTaxesSum;
            public int ShowXMLDownloadLink;
            public int ShowAcuseDownloadLink;
            public int TipoMigracion;
            public string IdTarifa;
            public string Unidad;
        }

        /// <summary>
        /// A value type: List.Find returns a copy, so UpdateOrigen replaces the entry instead of
        /// editing it in place.
        /// </summary>
        public struct OrigenStruct
        {
            public string Nombre;
            public bool Consultado;
        }
        /// <summary>
        /// The numbers are written into layout names by GetNameLayout, so renumbering a member
        /// changes which saved layout files are found.
        /// </summary>
        public enum SatelliteType
        {
            Guardata = 0, AuditaNET = 1, DiotAnual = 2
        }
        #endregion

        #region Inicialización de atributos

        #region ReportInfo
        CLS_ReportInfo ReportInfo;
        CLS_ReportBAL ReportBAL = new CLS_ReportBAL();
        #endregion

        #region BackgroundTask
        /// <summary>
        /// Both are recreated on each Load, each with a single GralCallBack handler attached to the
        /// new instance.
        /// </summary>
        CLS_BackgroundCallBack callback;
        CLS_BackgroundCallBack callback2;
        #endregion
        #region "Strings"
        string MesSeleccionado;
        int AnioSeleccionado;
        string MesFinalSeleccionado;
        #endregion

        #region ViewSaveSettings
        /// <summary>
        /// Starts as Clientes and is set by verifyGridLayout to the origin whose layout was last
        /// restored; an unrecognised origin leaves it unchanged.
        /// </summary>
        public string OrigenSeleccionado = "Clientes";
        #endregion

        #region Seccion de splash
        protected CTRL_LoadingSplash LoadingSplash = null; //Inicializar objeto externo del control "CtrlLoadingSplash"   
        /// <summary>
        /// Currency codes that ToCurrency treats as local, compared after Trim and ToUpper, so "
        /// mxn" matches.
        /// </summary>
        private string[] MonedasList = new string[]{"MXN","PESOS"};
        #endregion
        #endregion
        private int DataSetCounter = 0;

        private System.ComponentModel.IContainer components = null;
        internal DevExpress.XtraBars.Ribbon.RibbonPage RibbonPage1;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        internal DevExpress.XtraGrid.GridControl ImportGrid2Control1;
        internal DevExpress.XtraGrid.Views.Grid.GridView ImportGrid1View;
        internal DevExpress.XtraGrid.Columns.GridColumn IdGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn OrigenGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn SerieGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn FolioGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn FechaTimbradoGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn RFCEmisorGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn RFCReceptorGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn TotalGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn AgrupacionGridColumn;
        internal DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit AgrupacionRepositoryItemLookUpEdit;
        internal DevExpress.XtraGrid.Columns.GridColumn TipoComprobanteGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn RazonSocialEmisorGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn RazonSocialReceptorGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn UUIDGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn SubTotalGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn IvaGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn MonedaGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn IsCancelledGridColumn;
        internal DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit IsCancelledRepositoryItemCheckEdit;
        internal DevExpress.XtraGrid.Columns.GridColumn MessageGridColumn;
        internal DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit RepositoryItemMemoEdit1;
        internal DevExpress.XtraGrid.Columns.GridColumn IsValidGridColumn;
        internal DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit IsValidRepositoryItemCheckEdit;
        internal DevExpress.XtraGrid.Columns.GridColumn TipoNominaGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn PeriodicidadGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn FechaPagoGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn PolizaGeneradaGridColumn;
        internal DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit PolizaGeneradaRepositoryItemCheckEdit;
        internal DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit RPTRepositoryItemLookUpEdit;
        internal DevExpress.XtraEditors.ComboBoxEdit MonthComboBoxEdit;
        internal DevExpress.XtraEditors.LabelControl LabelControl2;
        internal DevExpress.XtraEditors.LabelControl LabelControl1;
        internal DevExpress.XtraEditors.SpinEdit AnioSpinEdit;
        private DevExpress.XtraBars.Ribbon.RibbonPage OpcionesribbonPage;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup VisoresribbonPageGroup;
        private DevExpress.XtraBars.BarButtonItem SeleccionarSINFbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem VerXMLbarButtonItem;
        private DevExpress.Utils.ImageCollection Largeimage;
        private AuditaNETVeltevik.Controls.CTRL_GeneralAgrupacion ctrL_GeneralAgrupacion1;
        private DevExpress.XtraBars.BarButtonItem VerPrintFormatBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem DownloadXMLbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem AgrupacionBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem CambiarañoBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem CancelarbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ShowCancelledbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ShowInfobarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ExpandbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ColapsebarButtonItem;
        private DevExpress.XtraBars.BarButtonItem FilterbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem SearchbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ExportExcelbarButtonItem;
        private DevExpress.XtraBars.BarButtonItem PrintPreviewbarButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup DownloadsribbonPageGroup;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ToolsribbonPageGroup;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup OptionsribbonPageGroup;
        private DevExpress.XtraGrid.Columns.GridColumn FechaEmisiongridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn DescuentoGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn PorcentajeISHGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn ImporteISHGridColumn;
        private DevExpress.XtraEditors.LabelControl OrigenlabelControl;
        private DevExpress.XtraBars.BarButtonItem DownLoadPDFbarButtonItem;
        internal DevExpress.XtraGrid.Columns.GridColumn VersionGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn FormaDePagoGridColumn;
        internal DevExpress.XtraGrid.Columns.GridColumn MetodoDePagoGridColumn;
        private DevExpress.XtraBars.BarButtonItem ExportarEspiritbarButtonItem;
        internal DevExpress.XtraEditors.SimpleButton SearchSimpleButton;
        private DevExpress.XtraGrid.Columns.GridColumn AddendagridColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn MontoPagoGridColumn;
        private DevExpress.XtraBars.BarButtonItem TrabajadoresEspiritbarButtonItem;
        private DevExpress.XtraSplashScreen.SplashScreenManager splashScreenManager1;
        private DevExpress.XtraGrid.Columns.GridColumn TipoCambioGridColumn;
        private DevExpress.XtraBars.BarButtonItem ValidarVsSATBarButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ValidacionesRibbonPageGroup;
        private DevExpress.XtraBars.BarButtonItem DesmarcarPolizaBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem VerGruposBarButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup GruposRibbonPageGroup;
        private DevExpress.XtraBars.BarButtonItem CrearGrupoBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem ReportesBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem SelectSINFBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem VerACBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem DescargarACBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem VerPDFBarButtonItem;
        private DevExpress.XtraGrid.Columns.GridColumn ReceptorUsoCFDISATgridColumn;
        private DevExpress.XtraEditors.LabelControl MesFinallabelControl;
        private DevExpress.XtraEditors.ComboBoxEdit MesFinalcomboBoxEdit;

        /// <summary>
        /// Sets ribbon visibility and builds CurrentSettings for the active satellite. Guardata
        /// shows the cancel, unmark-poliza and PDF buttons, and AuditaNET hides them. Both show SAT
        /// validation and hide the acknowledgement view and download buttons. Each branch reads its
        /// own general-configuration type and picks its own report names and business-layer
        /// classes.
        /// </summary>
        private void LoadSettingsSatellite()
        {
            if (CurrentSatellite == SatelliteType.Guardata)
            {
                CancelarbarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                ValidarVsSATBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                DesmarcarPolizaBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                ValidacionesRibbonPageGroup.Visible = true;
                VerACBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                DescargarACBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                VerPDFBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                // Guardata configuration: an empty or null project id becomes "0" in IdEspirit.
                CLS_GeneralConfigInfo info = new CLS_GeneralConfigBAL().GetGeneralConfig();

                // Guardata reports are named GetComprobantes and GetRecibos; the AuditaNET branch
                // uses the same names with a SAT suffix.
                CurrentSettings = new GeneralSettings
                {
                    SatelliteName = "GUARDATA",
                    IdEspirit = string.IsNullOrEmpty(info.IDProyEspirit) ? "0" : info.IDProyEspirit,
                    OutputNameFormat = info.ExportNameFormat,
                    ImportEspirit = info.ImportarEspirit,
                    ReportNamegComprobante = "GetComprobantes",
                    ReportNamegRecibos = "GetRecibos",
                    ShowTaxes = info.MostrarImpuestos,
                    ShowTaxesDetail = info.MostrarImpuestosDet,
                    ShowTaxesSum = info.MostrarImpuestosSum,
                    FieldsMaestra = new GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo.FieldNames(),
                    GruposBAL = new CLS_GruposComprobantesBAL(),
                    GruposNombresBAL = new CLS_GruposNombresBAL(),
                    m_gMaestraBAL = new GuardataVeltevikCore.BusinessLayer.CLS_gMaestraBAL(),
                    AgrupacionesBAL = new CLS_AgrupacionesBAL(),
                    ComprobanteBAL = new CLS_gComprobanteBAL(),
                    ReciboBAL = new CLS_ReciboBAL(),
                    TipoMigracion = info.TipoMigracion
                };
                // A null list from the business layer is replaced by an empty one so later code
                // can iterate without a null check.
                AgrupacionesList = CurrentSettings.AgrupacionesBAL.GetEntityObjects();
                if (AgrupacionesList == null) AgrupacionesList = new List<CLS_AgrupacionesInfo>();
            }
            if (CurrentSatellite == SatelliteType.AuditaNET)
            {
                // " SAT" is appended to the current caption once; a reload through reloadData
                // finds it there and leaves the caption as it is.
                if (!this.Text.EndsWith(" SAT"))
                    this.Text = string.Format("{0} {1}", this.Text, "SAT");

                CancelarbarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                ValidarVsSATBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                DesmarcarPolizaBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                ValidacionesRibbonPageGroup.Visible = true;
                VerACBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                DescargarACBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                VerPDFBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                // AuditaNET reads a different configuration class, whose output-name field is
                // FormatOutputName rather than ExportNameFormat.
                CLS_GeneralConfig_Info info = new CLS_GeneralConfig_BAL().GetGeneralConfigInfo();

                CurrentSettings = new GeneralSettings
                {
                    SatelliteName = "AUDITANET",
                    IdEspirit = string.IsNullOrEmpty(info.IDProyEspirit) ? "0" : info.IDProyEspirit,
                    OutputNameFormat = info.FormatOutputName,
                    ImportEspirit = info.ImportarEspirit,
                    ReportNamegComprobante = "GetComprobantesSAT",
                    ReportNamegRecibos = "GetRecibosSAT",
                    ShowTaxes = info.MostrarImpuestos,
                    ShowTaxesDetail = info.MostrarImpuestosDet,
                    ShowTaxesSum = info.MostrarImpuestosSum,
                    FieldsMaestra = new CLS_gMaestraSATFieldNames(),
                    GruposBAL = new CLS_GruposComprobantesSAT_BAL(),
                    GruposNombresBAL = new CLS_GruposNombresSAT_BAL(),
                    m_gMaestraBAL = new CLS_gMaestraSAT_BAL(),
                    AgrupacionesBAL = new CLS_AgrupacionesSAT_BAL(),
                    ComprobanteBAL = new CLS_gComproanteSAT_BAL(),
                    ReciboBAL = new CLS_ReciboSAT_BAL()
                };
                // Same null-to-empty rule as the Guardata branch, using the SAT groupings business
                // layer.
                AgrupacionesList = CurrentSettings.AgrupacionesBAL.GetEntityObjects();
                if (AgrupacionesList == null) AgrupacionesList = new List<CLS_AgrupacionesInfo>();
            }
        }

        /// <summary>
        /// Only builds the controls; settings, permissions and layouts are loaded in the Load
        /// handler.
        /// </summary>
        public xANC110012()
        {
            InitializeComponent();
        }

        #region Methods

        /// <summary>
        /// Month combos are zero-based, so in March the month value is 3 and the selected index is
        /// 2. Each combo needs at least that many items or the assignment throws.
        /// </summary>
        private void loadActualDate()
        {
            this.AnioSpinEdit.EditValue = DateTime.Now.Year;
            this.MonthComboBoxEdit.SelectedIndex = DateTime.Now.Month - 1;
            this.MesFinalcomboBoxEdit.SelectedIndex = DateTime.Now.Month - 1;
        }

        /// <summary>
        /// Reruns the whole Load sequence while keeping the user's period, then repeats the search.
        /// The current month, final month and year are read first because Load calls
        /// loadActualDate, which resets them to today.
        /// </summary>
        private void reloadData()
        {
            // Load only does its work when bEnableEvents is true, so the flag is raised before
            // calling it.
            this.bEnableEvents = true;
            string Mes = this.MonthComboBoxEdit.SelectedItem.ToString();
            string MesFinal = this.MesFinalcomboBoxEdit.SelectedItem.ToString();
            int Anio = Convert.ToInt32(this.AnioSpinEdit.EditValue);

            // Rebuilds permissions, layouts, settings and callbacks. Going through Load means the
            // satellite caption check and the selector reuse logic apply here too.
            this.xANC110012_Load(this, new EventArgs());
            // Restored only after Load returns; doing it earlier would be overwritten by
            // loadActualDate.
            this.AnioSpinEdit.EditValue = Anio;
            this.MonthComboBoxEdit.SelectedItem = Mes;
            this.MesFinalcomboBoxEdit.SelectedItem = MesFinal;
            // Triggers the search handler with the restored year and months, as if the user
            // pressed the button.
            this.SearchSimpleButton.PerformClick();
            this.bEnableEvents = false;
        }

        /// <summary>
        /// Restores the saved layout for the chosen origin. For Clientes it hides the issuer
        /// columns and shows the receiver columns, and Proveedores does the reverse. The payroll
        /// origin relies only on its saved layout. Any other text restores nothing but still
        /// best-fits the columns. Exceptions are caught and dropped, so a failed restore leaves the
        /// grid as it stood when the error occurred.
        /// </summary>
        private void verifyGridLayout(string origen)
        {
            try
            {
                CLS_xtraGridControl xtra = new CLS_xtraGridControl();

                if (string.Equals(origen,"Recibos de Nómina"))
                {
                    OrigenSeleccionado = "Recibos de Nómina";
                    xtra.RestoreDevexpressLayout(GetNameLayout("Recibos de Nómina"), ImportGrid1View);
                }
                else if (string.Equals(origen, "Clientes"))
                {
                    OrigenSeleccionado = "Clientes";
                    xtra.RestoreDevexpressLayout(GetNameLayout("Clientes"), ImportGrid1View);
                    // Column visibility is set after the restore so it overrides whatever the
                    // saved layout contained.
                    RFCEmisorGridColumn.Visible = false;
                    RazonSocialEmisorGridColumn.Visible = false;
                    RFCReceptorGridColumn.Visible = true;
                    RazonSocialReceptorGridColumn.Visible = true;
                }
                else if (string.Equals(origen, "Proveedores"))
                {
                    OrigenSeleccionado = "Proveedores";
                    xtra.RestoreDevexpressLayout(GetNameLayout("Proveedores"), ImportGrid1View);
                    RFCEmisorGridColumn.Visible = true;
                    RazonSocialEmisorGridColumn.Visible = true;
                    RFCReceptorGridColumn.Visible = false;
                    RazonSocialReceptorGridColumn.Visible = false;

                }
                ImportGrid1View.BestFitColumns();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Called by Load before LoadSettingsSatellite and depends only on CurrentSatellite.
        /// Example for AuditaNET with flags true, false, true: the label ends as
        /// 'Clientes','Recibos de Nómina'. Any exception is reported in a message box and the label
        /// keeps whatever was appended before the failure.
        /// </summary>
        private void LoadUserPermissions()
        {
            try
            {
                CLS_PermissionBAL bal = new CLS_PermissionBAL();
                // Permission indexes differ by satellite. For AuditaNET, 0 to 2 are the Clientes,
                // Proveedores and payroll origins. For Guardata, 0 enables cancelling, 1 enables
                // validation and 2 to 4 are the origins. The label text is cleared, then appended
                // to, building a quoted comma-separated list that RemoveOrigen can parse, so a
                // reload lists each origin once. A null permission object leaves the list empty.
                OrigenlabelControl.Text = string.Empty;
                if (CurrentSatellite == SatelliteType.AuditaNET)
                {
                    CLS_PERMISOS permisoAudi = bal.GetUserPermissionsOverAuditaNet();
                    if (permisoAudi != null)
                    {
                        if (permisoAudi[0])
                            OrigenlabelControl.Text += OrigenlabelControl.Text != string.Empty ? ",'Clientes'" : "'Clientes'";

                        if (permisoAudi[1])
                            OrigenlabelControl.Text += OrigenlabelControl.Text != string.Empty ? ",'Proveedores'" : "'Proveedores'";

                        if (permisoAudi[2])
                            OrigenlabelControl.Text += OrigenlabelControl.Text != string.Empty ? ",'Recibos de Nómina'" : "'Recibos de Nómina'";
                    }
                }
                if (CurrentSatellite == SatelliteType.Guardata)
                {
                    CLS_PERMISOS permisoGuarda = bal.GetUserPermissionsOverGuardata();
                    if (permisoGuarda != null)
                    {
                        // Guardata enables or disables these two buttons straight from the flags,
                        // separately from the visibility LoadSettingsSatellite sets later.
                        CancelarbarButtonItem.Enabled = permisoGuarda[0];
                        ValidarVsSATBarButtonItem.Enabled = permisoGuarda[1];
                        if (permisoGuarda[2])
                            OrigenlabelControl.Text += OrigenlabelControl.Text != string.Empty ? ",'Clientes'" : "'Clientes'";

                        if (permisoGuarda[3])
                            OrigenlabelControl.Text += OrigenlabelControl.Text != string.Empty ? ",'Proveedores'" : "'Proveedores'";

                        if (permisoGuarda[4])
                            OrigenlabelControl.Text += OrigenlabelControl.Text != string.Empty ? ",'Recibos de Nómina'" : "'Recibos de Nómina'";
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("LoadUserPermissions: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Removes one quoted origin from a list built like the label text, trying three patterns
        /// in order: origin then comma, comma then origin, origin alone. Example: removing Clientes
        /// from 'Clientes','Proveedores' matches the first pattern and leaves 'Proveedores'.
        /// Removing Proveedores matches the second and leaves 'Clientes'. A lone entry leaves an
        /// empty string. Only the first pattern that matches is used, and Replace drops every
        /// occurrence of it. An origin not found returns the input unchanged, and a null list
        /// throws.
        /// </summary>
        private string RemoveOrigen(string origenes, string origen)
        {
            if (origenes.Contains(string.Format("'{0}',", origen)))
                return origenes.Replace(string.Format("'{0}',", origen), string.Empty);
            else if (origenes.Contains(string.Format(",'{0}'", origen)))
                return origenes.Replace(string.Format(",'{0}'", origen), string.Empty);
            else if (origenes.Contains(string.Format("'{0}'", origen)))
                return origenes.Replace(string.Format("'{0}'", origen), string.Empty);
            return origenes;
        }

        /// <summary>
        /// Adds the origin with Consultado false only if no entry has that name. A repeated call
        /// leaves the existing entry and its flag as they are.
        /// </summary>
        private void AddOrigen(string origen)
        {
            if (!OrigenesConsultados.Exists(x => x.Nombre == origen))
                OrigenesConsultados.Add(new OrigenStruct { Nombre = origen, Consultado = false });
        }

        /// <summary>
        /// Marks an origin as queried by removing every entry with that name and appending a fresh
        /// one, which moves it to the end of the list. If the origin was absent, Find returns a
        /// default struct, so the origin is still added, already marked as queried.
        /// </summary>
        private void UpdateOrigen(string origen)
        {
            OrigenStruct OrigenActual = OrigenesConsultados.Find(x => x.Nombre == origen);
            OrigenActual.Nombre = origen;
            OrigenActual.Consultado = true;
            OrigenesConsultados.RemoveAll(x => x.Nombre == origen);
            OrigenesConsultados.Add(OrigenActual);
        }

        /// <summary>
        /// Prefixes the origin with the satellite number. For AuditaNET and Clientes the key is
        /// 1_Clientes, passed with the form Name to GetLayoutName.
        /// </summary>
        private string GetNameLayout(string Origen)
        {
            return CLS_xtraGridControl.GetLayoutName(Name, string.Format("{0}_{1}", (int)CurrentSatellite, Origen));
        }

        /// <summary>
        /// Builds Temp\v&lt;layout name&gt;.xml under the application folder. Load uses it only to
        /// test whether a layout file exists before writing a default.
        /// </summary>
        private string GetPathFileLayout(string Origen)
        {
            return Path.Combine(Application.StartupPath, "Temp", string.Format("v{0}.xml", GetNameLayout(Origen)));
        }

        /// <summary>
        /// Converts an amount with the record's exchange rate and applies a sign by origin and
        /// voucher type. A record already marked as converted is returned unchanged, with its rate
        /// left alone. Otherwise the rate is normalised and written back into the record, so the
        /// record itself is changed.
        /// </summary>
        private double ToCurrency(double _value, GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo _gInfo)
        {
            if (_gInfo.SeConvirtioMXN) return _value;
            // The rate is kept only when it is none of 0, 1, 10, 100 or 1000 and the currency is
            // null or not in MonedasList; otherwise it becomes 1. Examples: USD at 17.5 keeps
            // 17.5, MXN at 17.5 becomes 1, USD at 1000 becomes 1.
            _gInfo.TipoDeCambio = !(_gInfo.TipoDeCambio != 0d && _gInfo.TipoDeCambio != 1d && _gInfo.TipoDeCambio != 10d && _gInfo.TipoDeCambio != 100d && _gInfo.TipoDeCambio != 1000d && (_gInfo.Moneda == null || !MonedasList.Contains<string>(_gInfo.Moneda.Trim().ToUpper()))) ? 1d : _gInfo.TipoDeCambio;
            // Clientes with ingreso or Proveedores with egreso keep their sign. These checks trim
            // Origen but compare TipoComprobante exactly and case-sensitively. Payroll with
            // egreso, compared without case, is negated. Any other combination comes out
            // non-positive for a positive rate: a Clientes egreso of 100 at rate 20 gives -2000,
            // and -100 also gives -2000. A null Origen throws.
            if ((string.Equals(_gInfo.Origen.Trim(), "Clientes") && string.Equals(_gInfo.TipoComprobante, "ingreso")) ||
                     (string.Equals(_gInfo.Origen.Trim(), "Proveedores") && string.Equals(_gInfo.TipoComprobante, "egreso")))
                _value *= _gInfo.TipoDeCambio;
            else if (string.Compare(_gInfo.Origen.Trim(), "Recibos de Nómina", true) == 0 && string.Compare(_gInfo.TipoComprobante, "egreso", true) == 0)
                _value = _value * _gInfo.TipoDeCambio * -1;
            else
                _value = _value < 0 ? _value * _gInfo.TipoDeCambio : _value * _gInfo.TipoDeCambio * -1;
            return _value;
        }
        #endregion

        #region Eventos

        /// <summary>
        /// Only the first activation with bStart set does anything: it clears bStart so later
        /// activations skip, and it leaves bEnableEvents true.
        /// </summary>
        private void xANC110012_Activated(object sender, EventArgs e)
        {
            if (this.bStart)
            {
                this.bStart = false;
                if (bEnableEvents)
                {
                    this.bEnableEvents = false;
                    try
                    {

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    finally
                    {
                        this.bStart = false;
                        this.bEnableEvents = true;
                    }
                }
            }
        }

        /// <summary>
        /// Runs only while bEnableEvents is true and lowers it during the work, so handlers
        /// triggered by the control changes below do not re-enter. The finally block restores the
        /// flag and clears the status message even after an error.
        /// </summary>
        private void xANC110012_Load(object sender, EventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                try
                {
                    m_IsCancelledVisible = false;
                    ExportarEspiritbarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    TrabajadoresEspiritbarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                    if (SesionId > 0)
                        SelectSINFBarButtonItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                    if (isByRangeOfMonths)
                    {
                        LabelControl2.Text = "Mes inicial: ";
                        MesFinallabelControl.Visible = true;
                        MesFinalcomboBoxEdit.Visible = true;
                    }
                    else
                    {
                        // Single-month mode uses fixed positions to close the gap left by the
                        // hidden final-month controls.
                        SearchSimpleButton.Location = new System.Drawing.Point(290, 4);
                        MonthComboBoxEdit.Location = new System.Drawing.Point(180, 7);
                        OrigenlabelControl.Location = new System.Drawing.Point(390, 7);
                    }

                    SetProgramMessage("Cargando información");
                    // The selector adds its check column to the grid, so a reload keeps the one made
                    // first and only empties it.
                    if (TempGridCheckMarkSelection == null)
                        TempGridCheckMarkSelection = new GridCheckBoxRowSelector(ImportGrid1View);
                    else
                        TempGridCheckMarkSelection.ClearSelection();
                    // Shows the form's Name in the status bar.
                    this.FormNameBarStaticItem.Caption = this.Name;
                    loadActualDate();
                    // Runs before LoadSettingsSatellite, so the Guardata button enable states set
                    // here are in place before visibility is applied.
                    LoadUserPermissions();
                    // For each origin, the current grid state is saved as its layout only when its
                    // file is missing. Clientes and Proveedores are saved before the payroll
                    // resource is applied, so they capture the grid's starting layout. Restoring
                    // the payroll resource changes the grid, which is why the Clientes layout is
                    // restored afterwards as the starting view. Errors in this block are caught
                    // and dropped, and loading continues.
                    try
                    {
                        CLS_xtraGridControl xtra = new CLS_xtraGridControl();
                        if (!File.Exists(GetPathFileLayout("Clientes")))
                            xtra.SaveDevexpressLayout(GetNameLayout("Clientes"), ImportGrid1View);
                        if (!File.Exists(GetPathFileLayout("Proveedores")))
                            xtra.SaveDevexpressLayout(GetNameLayout("Proveedores"), ImportGrid1View);
                        if (!File.Exists(GetPathFileLayout("Recibos de Nómina")))
                        {
                            // The payroll default comes from the embedded Recibo resource, read as
                            // UTF-8 text into a stream.
                            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(Properties.Resources.Recibo));
                            stream.Seek(0, SeekOrigin.Begin);
                            ImportGrid1View.RestoreLayoutFromStream(stream);
                            xtra.SaveDevexpressLayout(GetNameLayout("Recibos de Nómina"), ImportGrid1View);
                        }
                        xtra.RestoreDevexpressLayout(GetNameLayout("Clientes"), ImportGrid1View);
                        ImportGrid1View.BestFitColumns();
                    }
                    catch (Exception ex)
                    {

                    }
                    // Runs after the layouts, so the satellite caption and button visibility are
                    // set last. On a reload the AuditaNET caption check keeps the SAT suffix from
                    // being added twice.
                    LoadSettingsSatellite();
                    // New callback objects replace any from an earlier load, and each gets its one
                    // handler.
                    callback = new CLS_BackgroundCallBack();
                    callback.GralCallBack += Callback_GralCallBack;

                    callback2 = new CLS_BackgroundCallBack();
                    callback2.GralCallBack += Callback_GralCallBack2;

                    // A new splash control is created on every Load, replacing any previous
                    // reference.
                    LoadingSplash = new CTRL_LoadingSplash(this); //Inicializar el Splash Screen

                }
                catch (Exception ex)
                {
                    // Steps after the failing one are skipped, but the finally block still
                    // re-enables events.
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                finally
                {
                    bEnableEvents = true;
                    SetProgramMessage("");
                }
            }
        }

        /// <summary>
        /// Uses the same bEnableEvents guard as Load, shows a wait cursor and then restores the
        /// default cursor. It never sets e.Cancel, so closing always continues.
        /// </summary>
        private void xANC110012_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.bEnableEvents)
            {
                this.bEnableEvents = false;
                try
                {
                    this.Cursor = Cursors.WaitCursor;

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                finally
                {
                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                    SetProgramMessage("");
                }
            }
        }
    }

    #endregion
}
