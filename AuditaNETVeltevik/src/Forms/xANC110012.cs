/*
 * Loads a monthly or month-range summary into a pivot control and then, when the pivot's focus
 * changes, loads the matching records and tax amounts into a grid. The work runs on two background
 * channels: callback runs the summary query and reports to Callback_GralCallBack, and callback2
 * runs SearchData and reports to Callback_GralCallBack2. Each worker reports back through
 * FireEvent with a StepCustom of MESSAGE, FINISHED or ERROR, and the handlers update the controls.
 * While a load runs, bEnableEvents is false, the pivot is disabled and the loading splash is
 * shown; the completion and error paths set these back. The year and months chosen in the search
 * click are kept in form fields and read again when the detail load starts.
 */
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraPivotGrid;
using LORVAVEX.MINETRA;
using GuardataVeltevikCore.BusinessLayer;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.MINETRA.WinForms.Common;
using LORVAVEX.EVRERA;
using LORVAVEX.EVRERA.BackgroundTask;
using LORVAVEX.EVRERA.Controls;
using LORVAVEX.EVRERA.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AuditaNETVeltevik.Controls;
using CLS_gMaestraInfo = GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo;
using CLS_gMaestraBAL = GuardataVeltevikCore.BusinessLayer.CLS_gMaestraBAL;

namespace AuditaNETVeltevik.Forms
{
    public partial class xANC110012 : eBookGeneralRibbonForm
    {
        #region INITIALIZE
        /// <summary>
        /// Validates the chosen year and months, saves them in form fields and starts the summary
        /// query on a background thread. The result arrives later in Callback_GralCallBack.
        /// </summary>
        private void SearchSimpleButton_Click(object sender, EventArgs e)
        {
            // bEnableEvents works as a re-entry guard. It is cleared before any work, and every
            // early return and the catch set it back.
            if (bEnableEvents)
            {
                bEnableEvents = false;
                try
                {
                    // A new query starts only when no earlier summary thread is still alive.
                    // Otherwise the click does nothing more.
                    if (callback.ThreadToRun == null || callback.ThreadToRun.IsAlive == false)
                    {
                        // The year must be 2011 or later. Lower years show a notice and leave the
                        // form ready for another try.
                        if (Convert.ToInt32(AnioSpinEdit.EditValue) < 2011)
                        {
                            MessageBox.Show("Debe establecer un año superior al 2010.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            bEnableEvents = true;
                            return;
                        }

                        // If no month item is selected, SelectedItem.ToString() throws, and the
                        // catch below reports the exception and restores the form.
                        if (string.IsNullOrEmpty(MonthComboBoxEdit.SelectedItem.ToString()))
                        {
                            MessageBox.Show("Debe establecer un mes.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            bEnableEvents = true;
                            return;
                        }

                        LoadingSplash.Show("Espere un momento", "Cargando resumen mensual...");
                        // These fields are read again by
                        // ctrL_GeneralAgrupacion1_FocuserRowChanged, so the detail load uses the
                        // months of the last search, not whatever the combos show later.
                        MesSeleccionado = MonthComboBoxEdit.SelectedItem.ToString();
                        MesFinalSeleccionado = MesFinalcomboBoxEdit.SelectedItem.ToString();
                        AnioSeleccionado = Convert.ToInt32(AnioSpinEdit.EditValue);
                        // Month numbers come from each item's position in its combo plus one. For
                        // example, the third item gives 3.
                        int Anio = AnioSeleccionado, Mes = MonthComboBoxEdit.Properties.Items.IndexOf(MesSeleccionado) + 1, mesFinal = MesFinalcomboBoxEdit.Properties.Items.IndexOf(MesFinalSeleccionado) + 1;
                        string Origen = OrigenlabelControl.Text;
                        // The pivot is disabled so its focus events cannot start a detail load
                        // while the summary is still loading.
                        ctrL_GeneralAgrupacion1.pivot.Enabled = false;
                        this.SetProgramMessage("Cargando resumen mensual...");

                        if (isByRangeOfMonths)
                        {
                            // A range search needs the end month to be no earlier than the start
                            // month. For example, start 5 and end 3 throw here, and the catch
                            // shows the message and turns events, the pivot and the status back.
                            if (mesFinal < Mes)
                                throw new Exception("El mes final no puede ser menor que el mes inicial.");
                            // Anio, Mes, mesFinal and Origen are locals captured by the lambda, so
                            // the worker gets the values read here and not the live controls.
                            callback.RunMethod(new Thread(() => this.SearchSummaryByRangeOfMonths(CurrentSettings.m_gMaestraBAL, Anio, Mes, mesFinal, this.m_IsCancelledVisible, Origen)));
                        }
                        else
                        {
                            callback.RunMethod(new Thread(() => this.SearchMonthlySummary(CurrentSettings.m_gMaestraBAL, Anio, Mes, this.m_IsCancelledVisible, Origen)));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Undoes each step the try may already have taken: the event guard, the
                    // splash, the disabled pivot and the status text.
                    bEnableEvents = true;
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    LoadingSplash.Hide();
                    ctrL_GeneralAgrupacion1.pivot.Enabled = true;
                    this.SetProgramMessage(string.Empty);
                }
            }
        }

        #endregion

        #region EVENTOS
        /// <summary>
        /// Starts the background detail load for the groups now selected in the pivot. Results go
        /// to Callback_GralCallBack2.
        /// </summary>
        private void ctrL_GeneralAgrupacion1_FocuserRowChanged(object sender, EventArgs e)
        {
            try
            {
                // Runs only when no earlier detail thread is alive, so two SearchData runs never
                // overlap on callback2.
                if (callback2.ThreadToRun == null || callback2.ThreadToRun.IsAlive == false)
                {
                    bEnableEvents = false;
                    ctrL_GeneralAgrupacion1.pivot.Enabled = false;
                    LoadingSplash.Show("Espere un momento", "Cargando comprobantes del mes y año seleccionado...");
                    string origenes = OrigenlabelControl.Text;
                    List<int> AgrupacionIdList = ctrL_GeneralAgrupacion1.AgrupacionIdList;
                    // The months are rebuilt from the fields saved by the last search click, using
                    // the same position-plus-one rule.
                    int Anio = AnioSeleccionado,
                        Mes = MonthComboBoxEdit.Properties.Items.IndexOf(MesSeleccionado) + 1,
                        mesFinal = MesFinalcomboBoxEdit.Properties.Items.IndexOf(MesFinalSeleccionado) + 1;
                    // Form members are copied into locals before the thread starts. The lists are
                    // the same objects, not copies, so changes made through them are visible on
                    // both sides.
                    GeneralSettings CurrentSettings_ = CurrentSettings;
                    SatelliteType CurrentSatellite_ = CurrentSatellite;
                    List<OrigenStruct> OrigenesConsultados_ = OrigenesConsultados;
                    bool IsCancelledVisible = m_IsCancelledVisible;
                    List<CLS_AgrupacionesInfo> AgrupacionesList_ = AgrupacionesList;
                    this.SetProgramMessage("Cargando comprobantes del mes y año seleccionado...");
                    callback2.RunMethod(new Thread(() => this.SearchData(origenes, AgrupacionIdList, AgrupacionesList_, OrigenesConsultados_, CurrentSettings_, Anio, Mes, mesFinal, CurrentSatellite_, IsCancelledVisible)));
                }
            }
            catch (Exception ex)
            {
                // Only the event guard is set back here. The pivot stays disabled and the splash
                // stays shown, as set above.
                bEnableEvents = true;
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
		/// <summary>
		/// Runs on the worker thread. It fetches the single-month summary and passes the table, or
		/// a message prefixed with the method name, to Callback_GralCallBack.
		/// </summary>
		private void SearchMonthlySummary(CLS_gMaestraBAL gMaestraBAL, int Anio, int Mes, bool MostrarCancelados, string Origen)
        {
            try
            {
                DataTable dtImportSummary = gMaestraBAL.GetResumenMensual(Anio, Mes, MostrarCancelados, Origen);
                callback.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED", Obj = dtImportSummary });
            }
            catch (Exception ex)
            {
                callback.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "ERROR", MssgError = string.Format("SearchMonthlySummary: {0}", ex.Message) });
            }
        }

        /// <summary>
        /// Works like SearchMonthlySummary, but for the months MesInicial to MesFinal of one year.
        /// </summary>
        private void SearchSummaryByRangeOfMonths(CLS_gMaestraBAL gMaestraBAL, int Anio, int MesInicial, int MesFinal, bool MostrarCancelados, string Origen)
        {
            try
            {
                DataTable dtImportSummary = gMaestraBAL.GetResumenMensualByRangeMonths(Anio, MesInicial, MesFinal, MostrarCancelados, Origen);
                callback.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED", Obj = dtImportSummary });
            }
            catch (Exception ex)
            {
                callback.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "ERROR", MssgError = string.Format("SearchSummaryByRangeOfMonths: {0}", ex.Message) });
            }
        }

        /// <summary>
        /// Runs on the worker thread. It narrows the origin list to the selected groups, fetches
        /// the records and optional tax tables for each origin not yet queried, and hands
        /// everything to Callback_GralCallBack2 in one dictionary.
        /// </summary>
        private void SearchData(string origenes, List<int> AgrupacionIdList, List<CLS_AgrupacionesInfo> AgrupacionesList
            , List<OrigenStruct> OrigenesConsultados, GeneralSettings CurrentSettings, int Anio, int MesInicial, int MesFinal,
            SatelliteType CurrentSatellite, bool IsCancelledVisible)
        {
            try
            {

                // An origin flag becomes true when any selected group id matches an
                // AgrupacionesList entry with that origin name.
                bool Clientes = false, Proveedores = false, RecibosNomina = false;
                foreach (int Agrupacion in AgrupacionIdList)
                {
                    if (AgrupacionesList.Exists(x => x.Origen == "Clientes" && x.Id == Agrupacion)) Clientes = true;
                    if (AgrupacionesList.Exists(x => x.Origen == "Proveedores" && x.Id == Agrupacion)) Proveedores = true;
                    if (AgrupacionesList.Exists(x => x.Origen == "Recibos de Nómina" && x.Id == Agrupacion)) RecibosNomina = true;
                }

                // Unselected origins are removed from the comma-separated origenes string.
                // Selected ones go through AddOrigen instead.
                if (!Clientes) origenes = RemoveOrigen(origenes, "Clientes");
                else AddOrigen("Clientes");
                if (!Proveedores) origenes = RemoveOrigen(origenes, "Proveedores");
                else AddOrigen("Proveedores");
                if (!RecibosNomina) origenes = RemoveOrigen(origenes, "Recibos de Nómina");
                else AddOrigen("Recibos de Nómina");

                // These locals share names with form members but are new for each run.
                // Callback_GralCallBack2 merges them into the form's own collections.
                List<CLS_gMaestraInfo> m_gMaestraCancList = new List<CLS_gMaestraInfo>(), m_gMaestraVigeList = new List<CLS_gMaestraInfo>();
                DataTable dtNombresImpuestos = new DataTable(), dtFacturasImpuestos = new DataTable();

                // If every origin was removed, no query runs, and the dictionary below still
                // carries four empty results.
                if (!string.IsNullOrEmpty(origenes))
                {
                    callback2.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "MESSAGE", StrValue = "Obtener información del mes y año seleccionados..." });
                    string[] splitted = origenes.Split(',');
                    for (int i = 0; i < splitted.Length; i++)
                    {
                        string origen = splitted[i];
                        // Quotes are stripped only for the comparison. For example, 'Clientes'
                        // matches the entry named Clientes, and the unstripped item is still
                        // passed to the data calls. Only origins present in OrigenesConsultados
                        // with Consultado false are fetched.
                        if (OrigenesConsultados.Exists(x => x.Nombre == origen.Replace("'", string.Empty) && x.Consultado == false))
                        {
                            UpdateOrigen(origen.Replace("'", string.Empty));
                            List<CLS_gMaestraInfo> gMaestralist;
                            // isByRangeOfMonths is read here from the form at run time; it is not
                            // one of the values snapshotted before the thread started.
                            if (isByRangeOfMonths)
                            {
                                gMaestralist = CurrentSettings.m_gMaestraBAL.GetEntityObjectsbyRangeMonths(MesInicial, MesFinal, Anio, false, CurrentSettings.FieldsMaestra, Convert.ToInt32(CurrentSatellite), origen);
                            }
                            else
                            {
                                gMaestralist = CurrentSettings.m_gMaestraBAL.GetEntityObjectsbyMesAño(MesInicial, Anio, false, CurrentSettings.FieldsMaestra, Convert.ToInt32(CurrentSatellite), origen);
                            }

                            // The records are split on Cancelado into active and cancelled lists.
                            // The handler later decides whether cancelled ones are shown.
                            m_gMaestraVigeList.AddRange(gMaestralist.FindAll(x => !x.Cancelado));
                            m_gMaestraCancList.AddRange(gMaestralist.FindAll(x => x.Cancelado == true));

                            // Tax data is fetched only when ShowTaxes is set. ShowTaxesSum takes
                            // precedence over ShowTaxesDetail, and the 3_3 variants are used for
                            // any satellite other than AuditaNET.
                            if (CurrentSettings.ShowTaxes)
                            {
                                callback2.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "MESSAGE", StrValue = "Cargando Impuestos..." });
                                DataTable dtImpuestos = new DataTable();
                                if (isByRangeOfMonths)
                                {
                                    if (CurrentSettings.ShowTaxesSum)
                                        dtImpuestos = CurrentSatellite == SatelliteType.AuditaNET ? CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAñoSumByRangeMonths(MesInicial, MesFinal, Anio, origen) : CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAñoSumByRangeMonths3_3(MesInicial, MesFinal, Anio, origen);
                                    else if (CurrentSettings.ShowTaxesDetail)
                                        dtImpuestos = CurrentSatellite== SatelliteType.AuditaNET ? CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyRangeMesAño(MesInicial, MesFinal, Anio, origen) : CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyRangeMesAño3_3(MesInicial, MesFinal, Anio, origen);
                                }
                                else
                                {

                                    if (CurrentSettings.ShowTaxesSum)
                                        dtImpuestos = CurrentSatellite == SatelliteType.AuditaNET ? CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAñoSum(MesInicial, Anio, origen) : CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAñoSum3_3(MesInicial, Anio, origen);
                                    else if (CurrentSettings.ShowTaxesDetail)
                                        dtImpuestos = CurrentSatellite == SatelliteType.AuditaNET ? CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAño(MesInicial, Anio, origen) : CurrentSettings.m_gMaestraBAL.GetFacturasAndImpuestosbyMesAño3_3(MesInicial, Anio, origen);
                                }
                                // Empty or null tax results are skipped, so the two tax tables
                                // grow only from origins that returned rows.
                                if (dtImpuestos != null && dtImpuestos.Rows.Count > 0)
                                {
                                    // ToTable(true, "IMP") keeps one row per distinct IMP value.
                                    // For example, rows IVA, IVA, ISR give two name rows.
                                    DataTable dtImpNombres = dtImpuestos.DefaultView.ToTable(true, "IMP");
                                    if (dtImpNombres != null)
                                        dtNombresImpuestos.Merge(dtImpNombres);
                                    dtFacturasImpuestos.Merge(dtImpuestos);
                                }
                            }

                        }
                    }
                }

                // The handler reads these four keys, so their names must match those used in
                // Callback_GralCallBack2.
                var dictionary = new Dictionary<string, object>();
                dictionary.Add("VIGENTES_LIST", m_gMaestraVigeList);
                dictionary.Add("CANCELADOS_LIST", m_gMaestraCancList);
                dictionary.Add("NOMBRES_IMPUESTOS", dtNombresImpuestos);
                dictionary.Add("FACTURAS_IMPUESTOS", dtFacturasImpuestos);
                callback2.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED", Obj = dictionary });
            }
            catch (Exception ex)
            {
                callback2.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "ERROR", MssgError = string.Format("SearchData: {0}", ex.Message) });
            }
        }

        /// <summary>
        /// Handles reports from the summary worker and loads the summary table into the pivot.
        /// </summary>
        private void Callback_GralCallBack(object sender, CLS_BackgroundResponse e)
        {
            try
            {
                switch (e.Response.StepCustom)
                {
                    // On error, the splash, status text, pivot and event guard are all set back so
                    // the user can search again.
                    case "ERROR":
                        this.SetProgramMessage(string.Empty);
                        LoadingSplash.Hide();
                        MessageBox.Show(string.Format("El proceso terminó con error: {0}", e.Response.MssgError), "Información", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        ctrL_GeneralAgrupacion1.pivot.Enabled = true;
                        bEnableEvents = true;
                        break;

                    case "MESSAGE":
                        this.SetProgramMessage(e.Response.StrValue);
                        break;

                    // Unlike the ERROR branch, FINISHED leaves the splash, the disabled pivot and
                    // the event guard as they are. The FINISHED branch of Callback_GralCallBack2
                    // sets those back.
                    case "FINISHED":
                        // A new summary resets the accumulated records, the queried-origins list
                        // and the tax tables, so later detail loads start from empty collections.
                        m_gMaestraCancList = new List<CLS_gMaestraInfo>();
                        m_gMaestraVigeList = new List<CLS_gMaestraInfo>();
                        OrigenesConsultados = new List<OrigenStruct>();
                        dtNombresImpuestos = new DataTable();
                        dtFacturasImpuestos = new DataTable();
                        // The pivot control gets the year and month read from the controls at this
                        // moment.
                        ctrL_GeneralAgrupacion1.m_anio = Convert.ToInt32(AnioSpinEdit.EditValue);
                        ctrL_GeneralAgrupacion1.m_Mes = MonthComboBoxEdit.SelectedItem.ToString();
                        ctrL_GeneralAgrupacion1.IsCancelledVisible = this.m_IsCancelledVisible;
                        // The as cast passes null if Obj is not a DataTable.
                        ctrL_GeneralAgrupacion1.LoadPivotGridData(e.Response.Obj as DataTable);
                        ctrL_GeneralAgrupacion1.FocusedCellChanged();
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Callback_GralCallBack: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Handles reports from SearchData: it adds tax columns to the grid, merges the new records
        /// into the form's lists and binds the filtered, sorted result.
        /// </summary>
        private void Callback_GralCallBack2(object sender, CLS_BackgroundResponse e)
        {
            try
            {
                switch (e.Response.StepCustom)
                {
                    // This branch sets back the event guard but not the pivot's Enabled state.
                    case "ERROR":
                        this.SetProgramMessage(string.Empty);
                        LoadingSplash.Hide();
                        MessageBox.Show(string.Format("El proceso terminó con error: {0}", e.Response.MssgError), "Información", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        bEnableEvents = true;
                        break;

                    case "MESSAGE":
                        this.SetProgramMessage(e.Response.StrValue);
                        break;

                    case "FINISHED":
                        try
                        {
                            // The grid is unbound first, so an early exception leaves it empty
                            // rather than showing stale rows.
                            ImportGrid2Control1.DataSource = null;

                            if (ctrL_GeneralAgrupacion1.AgrupacionIdList.Count == 0)
                                TrabajadoresEspiritbarButtonItem.Enabled = false;

                            // Both tax tables are merged into the form-level tables, so tax names
                            // gathered by earlier runs since the last summary remain.
                            Dictionary<string, object> lists = e.Response.Obj as Dictionary<string, object>;
                            dtNombresImpuestos.Merge(lists["NOMBRES_IMPUESTOS"] as DataTable);
                            dtFacturasImpuestos.Merge(lists["FACTURAS_IMPUESTOS"] as DataTable);

                            if (dtNombresImpuestos != null && dtNombresImpuestos.Rows.Count > 0)
                            {
                                foreach (DataRow impuesto in dtNombresImpuestos.Rows)
                                {
                                    string impNombre = impuesto["IMP"].ToString();
                                    int columnAbsoluteIndex = 0;
                                    // Columns are searched from the end, so the last column with
                                    // that FieldName is chosen. Its AbsoluteIndex is kept for
                                    // removal.
                                    foreach (GridColumn item in ImportGrid1View.Columns.Reverse())
                                    {
                                        if (impNombre == item.FieldName)
                                        {
                                            columnAbsoluteIndex = item.AbsoluteIndex;
                                            break;
                                        }
                                    }

                                    // Zero means no match, so a matching column at absolute index
                                    // 0 is not removed.
                                    if (columnAbsoluteIndex != 0)
                                    {
                                        ImportGrid1View.Columns.RemoveAt(columnAbsoluteIndex);
                                    }

                                    // Each tax name gets a fresh unbound decimal column. Its value
                                    // comes from ImportGrid1View_CustomUnboundColumnData, and it
                                    // shows as currency with a sum total.
                                    GridColumn impuestoColumn = ImportGrid1View.Columns.AddField(impNombre);
                                    impuestoColumn.Name = impNombre;
                                    impuestoColumn.Caption = impNombre;
                                    impuestoColumn.Visible = true;
                                    impuestoColumn.FieldName = impNombre;
                                    impuestoColumn.UnboundType = DevExpress.Data.UnboundColumnType.Decimal;
                                    impuestoColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                                    impuestoColumn.DisplayFormat.FormatString = "c2";
                                    impuestoColumn.SummaryItem.FieldName = impuestoColumn.FieldName;
                                    impuestoColumn.SummaryItem.DisplayFormat = "{0:C}";
                                    impuestoColumn.SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;

                                    // The handler is subscribed once per tax name on each run.
                                    ImportGrid1View.CustomUnboundColumnData += ImportGrid1View_CustomUnboundColumnData;
                                    // columnasNuevas records the field name of every tax column
                                    // added here.
                                    columnasNuevas.Add(impuestoColumn.FieldName);
                                }
                            }

                            // These locals shadow the form fields. The new records are appended to
                            // the fields, which grow until the next summary resets them.
                            List<CLS_gMaestraInfo> m_gMaestraVigeList = lists["VIGENTES_LIST"] as List<CLS_gMaestraInfo>;
                            List<CLS_gMaestraInfo> m_gMaestraCancList = lists["CANCELADOS_LIST"] as List<CLS_gMaestraInfo>;

                            if (m_gMaestraVigeList != null && m_gMaestraVigeList.Count > 0)
                                this.m_gMaestraVigeList.AddRange(m_gMaestraVigeList);

                            if (m_gMaestraCancList != null && m_gMaestraCancList.Count > 0)
                                this.m_gMaestraCancList.AddRange(m_gMaestraCancList);

                            // The bound list holds active records with ID above zero, plus
                            // cancelled ones only when m_IsCancelledVisible is true.
                            m_gMaestraList = new List<CLS_gMaestraInfo>();
                            if (this.m_gMaestraVigeList != null && this.m_gMaestraVigeList.Count > 0)
                                m_gMaestraList = this.m_gMaestraVigeList.FindAll(x => x.ID > 0);

                            if (this.m_gMaestraCancList != null && this.m_gMaestraCancList.Count > 0)
                                if (this.m_IsCancelledVisible == true)
                                    m_gMaestraList.AddRange(this.m_gMaestraCancList);

                            // Sorting by ID ascending puts records from all origins in one order
                            // before they are grouped.
                            m_gMaestraList.Sort((x, y) => x.ID.CompareTo(y.ID));

                            // Records are bound only when there is data and at least one selected
                            // group. Otherwise the grid stays unbound from above.
                            if (m_gMaestraList != null && m_gMaestraList.Count > 0 && ctrL_GeneralAgrupacion1.AgrupacionIdList != null && ctrL_GeneralAgrupacion1.AgrupacionIdList.Count > 0)
                            {
                                this.Cursor = Cursors.WaitCursor;
                                string origen = string.Empty, tipoComprobante = string.Empty;
                                TempGridCheckMarkSelection.ClearSelection();

                                List<CLS_gMaestraInfo> sourceList = new List<CLS_gMaestraInfo>();

                                // Reverse works in place on the list the property returns, and the
                                // loop then walks the groups in that reversed order.
                                ctrL_GeneralAgrupacion1.AgrupacionIdList.Reverse();
                                foreach (int Agrupacion in ctrL_GeneralAgrupacion1.AgrupacionIdList)
                                {
                                    List<CLS_gMaestraInfo> m_gMaestraSublist = m_gMaestraList.FindAll(x => x.AgrupacionId == Agrupacion);
                                    if (m_gMaestraSublist != null && m_gMaestraSublist.Count > 0)
                                    {
                                        foreach (CLS_gMaestraInfo gData in m_gMaestraSublist)
                                        {
                                            // The button state is set for each record, so the last
                                            // record processed decides whether it ends enabled.
                                            if (gData.Origen.Trim() == "Recibos de Nómina" && string.Equals(gData.TipoComprobante, "egreso"))
                                                TrabajadoresEspiritbarButtonItem.Enabled = true;
                                            else
                                                TrabajadoresEspiritbarButtonItem.Enabled = false;

                                            // Amounts are passed through ToCurrency and the record
                                            // is flagged SeConvirtioMXN before it is added to the
                                            // bound list.
                                            gData.Total = ToCurrency(gData.Total, gData);
                                            gData.Subtotal = ToCurrency(gData.Subtotal, gData);
                                            gData.Iva = ToCurrency(gData.Iva, gData);
                                            gData.Descuento = ToCurrency(gData.Descuento, gData);
                                            gData.SeConvirtioMXN = true;
                                                sourceList.Add(gData);
                                            // origen keeps the last record's value, and it is the
                                            // one passed to verifyGridLayout.
                                            origen = gData.Origen;
                                            tipoComprobante = gData.TipoComprobante.Trim().ToUpper();
                                        }
                                    }
                                }

                                if (!string.IsNullOrEmpty(origen))
                                {
                                    verifyGridLayout(origen);
                                }

                                // The grid shows only records whose AgrupacionId is among the
                                // selected groups. Records from other groups stay in the form
                                // lists but are not bound.
                                ImportGrid2Control1.DataSource = sourceList;
                                ImportGrid1View.ExpandAllGroups();
                            }

                            // The worker button stays visible only when ImportEspirit is set.
                            // Otherwise both Espirit buttons are hidden.
                            if (CurrentSettings.ImportEspirit)
                                TrabajadoresEspiritbarButtonItem.Visibility = BarItemVisibility.Always;
                            else
                            {
                                ExportarEspiritbarButtonItem.Visibility = BarItemVisibility.Never;
                                TrabajadoresEspiritbarButtonItem.Visibility = BarItemVisibility.Never;
                            }
                        }
                        finally
                        {
                            // Runs on success and on failure of the FINISHED work, so the pivot,
                            // splash, status and event guard are always set back after a detail
                            // load.
                            this.bEnableEvents = true;
                            this.SetProgramMessage(string.Empty);
                            ctrL_GeneralAgrupacion1.pivot.Enabled = true;
                            LoadingSplash.Hide();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Catches errors from the switch outside the inner try, for example in the ERROR
                // or MESSAGE branches, and sets back the splash, status and guard.
                this.SetProgramMessage(string.Empty);
                LoadingSplash.Hide();
                MessageBox.Show(string.Format("Callback_GralCallBack2: {0}", ex.Message), "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.bEnableEvents = true;
            }
            finally
            {
                // The wait cursor set during binding is always cleared, whichever branch ran.
                this.Cursor = Cursors.Default;
            }
        }
        #endregion


        /// <summary>
        /// Sends the checked grid rows to the xANC140010 dialog, together with the current
        /// settings.
        /// </summary>
        private void AgrupacionBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (this.bEnableEvents)
            {
                // Inside this branch the flag is true, so negating it sets it to false. The
                // finally sets it back to true.
                bEnableEvents = !bEnableEvents;
                this.Cursor = Cursors.WaitCursor;

                try
                {
                    // Nothing happens unless at least one row is checked.
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                        List<GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo> gMaestraInfoList = new List<GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo>();
                        // Rows are cast to the CLS_gMaestraInfo type the dialog expects, the
                        // same type as the grid lists.
                        for (int index = 0; index < TempGridCheckMarkSelection.SelectedCount; index++)
                            gMaestraInfoList.Add(TempGridCheckMarkSelection.GetSelectedRow(index) as GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo);

                        // Rows that are not CLS_gMaestraInfo still add a null entry, so this count
                        // equals the number of checked rows.
                        if (gMaestraInfoList.Count > 0)
                        {
                            // The dialog is shown modally and disposed by the using block when it
                            // closes.
                            using (var frmImportsParties = new xANC140010())
                            {
                                frmImportsParties.gMaestraInfoList = gMaestraInfoList;
                                frmImportsParties.CurrentSettings = CurrentSettings;
                                frmImportsParties.ShowDialog();
                            }
                            // Checks are cleared after the dialog closes, so the same rows are not
                            // sent again by mistake.
                            TempGridCheckMarkSelection.ClearSelection();
                        }
                    }
                }
                catch (Exception ex) { MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); }
                finally { bEnableEvents = true; this.Cursor = Cursors.Default; }
            }
        }
    }
}
