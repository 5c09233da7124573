/*
 * Drives the voucher screen's change jobs through its own buttons. Most tests open the screen with
 * Screen.Run, using a Dialogs object that answers and records its message boxes and hands named
 * dialog forms to handlers registered with On. The tests press bar buttons by field name and,
 * after some presses, call Wait before asserting. Results are checked in three places: the message
 * texts, the two voucher books read back through their DALs, and system tables reopened through
 * SqlHelper. SelectForSinf uses Screen.Open instead, so it can show the form as a modal dialog
 * started with its own session settings.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using AuditaNETVeltevik.Forms;
using AuditaNETVeltevik.Forms.Clasificaciones;
using AuditaNETVeltevik.Forms.Grupos;
using AuditaNETVeltevikCore.DataLayer;
using DevExpress.XtraBars;
using GuardataVeltevikCore.DataLayer;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;
using Xunit;
using static AuditaNET.Tests.TestData;

namespace AuditaNET.Tests
{
    /// <summary>The screen's jobs that change vouchers, and its dialogs.</summary>
    public class ChangeTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a project that
        /// CreateProject has just written.
        /// </summary>
        public ChangeTests() => CreateProject();

        /// <summary>
        /// Sat reads a voucher from the SAT book and Guardata reads one from the other book; Single
        /// makes the lookup fail when the ID is missing or repeated.
        /// </summary>
        static CLS_gMaestraInfo Sat(int id) => new CLS_gMaestraSAT_DAL().Select(x => x.ID == id).Single();
        static CLS_gMaestraInfo Guardata(int id) => new CLS_gMaestraDAL().Select(x => x.ID == id).Single();
        /// <summary>
        /// The system database is opened anew on each call, so a table read after a press shows
        /// what the job saved.
        /// </summary>
        static DataTable Table(string name) => SqlHelper.Open(CONFIG.SystemConnectionString).Tables[name];

        [Fact]
        public void Cancel_MarksTheSelectedVouchersLogsThemAndSearchesAgainButNotWithSelectAll()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                f.Select(1);
                f.Press("CancelarbarButtonItem");
                f.Wait();
                // The confirmation is answered with Dialogs.Reply, which defaults to Yes, so the
                // cancel goes ahead.
                Assert.Equal("Confirma que desea cancelar los documentos seleccionados?", dialogs.Messages.Single());
                Assert.True(Guardata(1).Cancelado);
                Assert.Equal("Cancelado", Guardata(1).Informacion);
                Assert.Equal("Canceladas", Table("Bitacora").Rows[0]["Proceso"]);
                // The job searches again, so cancelled voucher 1 is gone and only voucher 2 is
                // listed.
                Assert.Equal(new[] { 2 }, f.Rows().Select(x => x.ID));

                // With the select-all box set, pressing Cancel again adds no message (Single still
                // holds) and leaves voucher 2 uncancelled.
                f.Selector().SelectAll();
                f.Press("CancelarbarButtonItem");
                Assert.Single(dialogs.Messages);
                Assert.False(Guardata(2).Cancelado);
            }, "0", "[ProjectId=1]");
        }

        [Fact]
        public void ValidateVsSat_UpdatesVouchersThatDisagreeWithSatAndCountsTheUnknown()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Press("ValidarVsSATBarButtonItem");
                // Pressing before any search or selection only produces the warning, recorded at
                // index 0.
                Assert.Equal("No se ha seleccionado ningún comprobante para validar.", dialogs.Messages[0]);

                f.Search(Year, Month);
                f.Press("ShowCancelledbarButtonItem");
                f.Wait();
                f.Select(1, 2, 3);
                var shown = f.Rows();
                f.Press("ValidarVsSATBarButtonItem");
                f.Wait();
                // Ordered by ID, the three vouchers end as not cancelled, cancelled and not
                // cancelled. The summary at index 1 counts one voucher cancelled in SAT and one in
                // the system.
                Assert.Equal(new[] { false, true, false }, f.Rows().OrderBy(x => x.ID).Select(x => x.Cancelado));
                // No row object from before the job is still listed, so the grid was loaded anew
                // rather than edited in place.
                Assert.DoesNotContain(f.Rows(), x => shown.Contains(x));
                Assert.False(f.View().IsFindPanelVisible);
                // Replace turns the platform's newline into \r\n, so the expected text holds on
                // systems whose newline is \n alone.
                Assert.StartsWith("El proceso de validación ha finalizado, se encontraron: \r\n1 comprobantes cancelados en SAT.\r\n1 comprobantes cancelados en el Sistema.\r\n0 comprobantes NO", dialogs.Messages[1].Replace(Environment.NewLine, "\r\n"));
                Assert.False(Sat(1).Cancelado);
                Assert.True(Sat(2).Cancelado);
                Assert.False(Sat(3).Cancelado);
                Assert.Equal("Documento Válido", Sat(3).Informacion);

                // A voucher that SAT knows adds nothing to the not-found count, while voucher 5,
                // pressed without Wait, is counted as one not found.
                f.Choose(3);
                f.Select(4);
                f.Press("ValidarVsSATBarButtonItem");
                f.Wait();
                Assert.Contains("0 comprobantes NO encontrados", dialogs.Messages[2]);
                f.Choose(5);
                f.Select(5);
                f.Press("ValidarVsSATBarButtonItem");
                Assert.Contains("1 comprobantes NO encontrados", dialogs.Messages[3]);
            }, "1", "[ProjectId=1]");
        }

        [Fact]
        public void UnmarkPoliza_ClearsTheMarkOfTheSelectedVouchers()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                f.Choose(3);
                f.Select(4);
                f.Press("DesmarcarPolizaBarButtonItem");
                Assert.False(Guardata(4).PolizaGenerada);
                Assert.Equal(0, f.Selector().SelectedCount);
            }, "0", "[ProjectId=1]");
        }

        [Fact]
        public void ChangeYear_MovesTheSelectedVouchersAndSearchesAgainWithTheSameDates()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                // The handler is registered before the press; Dialogs runs it once when the year
                // dialog opens, sets 2025 and accepts.
                dialogs.On<xANC150010>(d => { d.AnioNumericUpDown.Value = 2025; d.AceptarButton.PerformClick(); });
                f.Select(2);
                f.Press("CambiarañoBarButtonItem");
                f.Wait();
                Assert.Equal(2025, Sat(2).Año);
                AssertKeeps(Sat(2), "SAT", "Año");
                // The search controls keep the searched year and month, and the combo index is
                // zero-based (month 3 would be index 2). Voucher 2 has left the listed year, so
                // only voucher 1 remains.
                Assert.Equal(Year, Convert.ToInt32(f.AnioSpinEdit.EditValue));
                Assert.Equal(Month - 1, f.MonthComboBoxEdit.SelectedIndex);
                Assert.Equal(new[] { 1 }, f.Rows().Select(x => x.ID));
            }, "1", "[ProjectId=1]");
        }

        [Fact]
        public void AssignAgrupacion_ListsTheOriginsAgrupacionesAndSavesTheChosenOne()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                string[] listed = null;
                dialogs.On<xANC140010>(d =>
                {
                    // The list is captured before its first entry is chosen; that entry, Ventas
                    // nacionales, is the agrupacion whose id 1 is saved on voucher 2.
                    listed = d.AgrupacionesListBox.Items.Cast<CLS_AgrupacionesInfo>().Select(a => a.Nombre).ToArray();
                    d.AgrupacionesListBox.SelectedIndex = 0;
                    d.AsignarButton.PerformClick();
                });
                f.Select(2);
                f.Press("AgrupacionBarButtonItem");
                Assert.Equal(new[] { "Ventas nacionales", "Ventas exportación" }, listed);
                Assert.Equal(1, Sat(2).AgrupacionId);
                AssertKeeps(Sat(2), "SAT", "AgrupacionId");
                // The job clears the selection once the agrupacion is saved.
                Assert.Equal(0, f.Selector().SelectedCount);
            }, "1", "[ProjectId=1]");
        }

        [Fact]
        public void Groups_AreCreatedFromTheSelectionAndListedWithTheirVouchers()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                f.Press("CrearGrupoBarButtonItem");
                // With nothing selected, the job refuses with this message.
                Assert.StartsWith("Debe seleccionar al menos un Comprobante para hacer el Grupo.", dialogs.Messages.Single());

                dialogs.On<xANC300010>(d => { d.NombreTextBox.Text = "Revisión"; d.GuardarButton.PerformClick(); });
                f.Select(1, 2);
                f.Press("CrearGrupoBarButtonItem");
                DataRow grupo = Table("GruposNombresSAT").Rows[0];
                Assert.Equal("Revisión", grupo["Nombre"]);
                // The group is stored with the month of the search.
                Assert.Equal(Month, grupo["Mes"]);
                // The voucher ids are sorted first, so the order in which rows were written does
                // not matter.
                Assert.Equal(new[] { 1, 2 }, Table("GruposComprobantesSAT").Rows.Cast<DataRow>().Select(r => (int)r["ComprobanteId"]).OrderBy(x => x));

                string[] grupos = null;
                int vouchers = 0;
                dialogs.On<xANC290010>(d =>
                {
                    grupos = d.GruposListBox.Items.Cast<CLS_GruposNombresInfo>().Select(g => g.Nombre).ToArray();
                    d.GruposListBox.SelectedIndex = 0;
                    // Rows are counted after the first group is chosen, so the count is that
                    // group's two vouchers.
                    vouchers = d.ComprobantesGrid.Rows.Count;
                    d.Close();
                });
                f.Press("VerGruposBarButtonItem");
                Assert.Equal(new[] { "Revisión" }, grupos);
                Assert.Equal(2, vouchers);
            }, "1", "[ProjectId=1]");
        }

        [Fact]
        public void ClassificationReport_ShowsTheOneChosenAgrupacionsVouchersTotalled()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                f.Choose(1);
                string total = null, title = null;
                dialogs.On<xANC320010>(d => { total = d.TotalLabel.Text; title = d.Text; d.Close(); });
                f.Press("ReportesBarButtonItem");
                // The expected text is built with the same N2 format, so thousands and decimal
                // marks follow the current culture, e.g. 1,160.00 in English.
                Assert.Equal(string.Format("1 comprobantes   Total: {0:N2}", 1160), total);
                Assert.StartsWith("AuditaNET - Ventas nacionales", title);
            }, "1", "[ProjectId=1]");
        }

        [Fact]
        public void SelectForSinf_WritesTheSessionVariablesOfTheOneSelectedVoucherAndCloses()
        {
            // Screen.Open takes the code that shows the form: here a modal xANC110012 for the
            // AuditaNET satellite, with session 7 and the pass connection.
            Screen.Open((f, dialogs) =>
            {
                Assert.Equal(BarItemVisibility.Always, f.Field<BarButtonItem>("SelectSINFBarButtonItem").Visibility);
                f.Search(Year, Month);
                f.Select(1, 2);
                f.Press("SelectSINFBarButtonItem");
                // Two selected vouchers are refused with a message; with only voucher 2 selected,
                // the press writes the session variables and hides the form.
                Assert.Equal("Solo se puede seleccionar un XML, favor de verificar.", dialogs.Messages.Single());
                f.Select(2);
                f.Press("SelectSINFBarButtonItem");
                Assert.False(f.Visible);
            }, () => new xANC110012 { CurrentSatellite = xANC110012.SatelliteType.AuditaNET, SesionId = 7, stringConexionSINF = CONFIG.PassConnectionString }.ShowDialog());

            // Each row is joined as session|field|value, giving the ID, RFCEmisor, UUID and TOTAL
            // fields of voucher 2 under session 7.
            DataTable vars = SqlHelper.Open(CONFIG.PassConnectionString).Tables["SesionVariables"];
            Assert.Equal(new[] { "7|ID_FIELD|2", "7|RFCEmisor_FIELD|EMP010101AAA", "7|UUID_FIELD|" + Uuid("SAT", 2), "7|TOTAL_FIELD|2320" },
                vars.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }
    }
}
