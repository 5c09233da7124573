/*
 * Drives the vouchers screen against the sample project that TestData fills: its monthly and
 * month-range summaries, the vouchers loaded for each pivot row, the show-cancelled toggle, and
 * the grid tools. Each test opens the screen through Screen.Run, searches with Year and Month, and
 * picks pivot rows with Choose. Pivot rows come in a fixed order: 0 Clientes, 1 Ventas nacionales,
 * 2 Ventas exportación, 3 Proveedores, 4 Compras, 5 Recibos de Nómina, 6 Nómina quincenal. The
 * expected counts and amounts follow from the sample vouchers in TestData.Vouchers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using LORVAVEX.EVRERA.GLOBAL;
using Xunit;
using static AuditaNET.Tests.TestData;

namespace AuditaNET.Tests
{
    /// <summary>The vouchers screen's summaries, vouchers and grid tools, on the sample project's data.</summary>
    public class ScreenTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets a new project folder
        /// holding the sample data.
        /// </summary>
        public ScreenTests() => CreateProject();

        /// <summary>
        /// Column 0 of the pivot holds the row label, column 1 the voucher count, and the later
        /// columns hold amounts.
        /// </summary>
        static object Cell(AuditaNETVeltevik.Forms.xANC110012 f, int row, int column) => f.Pivot().pivot.Rows[row].Cells[column].Value;

        [Fact]
        public void MonthlySummary_RefusesOldYearsFillsThePivotAndLoadsTheFirstCell()
        {
            Screen.Run((f, dialogs) =>
            {
                // Wait stays off here because the search is refused and nothing loads, so waiting
                // for a reload would never end.
                f.Search(2010, Month, wait: false);
                Assert.Equal("Debe establecer un año superior al 2010.", dialogs.Messages.Single());

                f.Search(Year, Month);
                // Each origin row is followed by its agrupaciones, indented by four spaces, in the
                // order of the Agrupaciones table.
                Assert.Equal(new[] { "Clientes", "    Ventas nacionales", "    Ventas exportación", "Proveedores", "    Compras", "Recibos de Nómina", "    Nómina quincenal" },
                    f.Pivot().pivot.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                // Clientes counts vouchers 1 and 2. Voucher 3 is cancelled and voucher 6 falls in
                // the next month.
                Assert.Equal(2m, Cell(f, 0, 1));
                // The Clientes amount is 1000 + 160 = 1160 for voucher 1 plus 100 + 16 = 116 for
                // voucher 2, which gives 1276. These are unconverted totals.
                Assert.Equal(1276m, Cell(f, 0, 2));
                // The nómina amount comes from voucher 5: 5500 minus a discount of 500 gives 5000.
                Assert.Equal(5000m, Cell(f, 5, 3));
                // After the search the first cell is loaded, so the list holds the ids of the two
                // Clientes agrupaciones.
                Assert.Equal(new[] { 1, 2 }, f.Pivot().AgrupacionIdList.OrderBy(x => x));
                Assert.Equal(new[] { 2, 1 }, f.Rows().Select(x => x.ID));
            }, "1", "[ProjectId=1]");
        }

        [Fact]
        public void MonthlySummary_ShowsAnErrorOfTheProcedureAndStaysUsable()
        {
            // CONFIG.Server is the project's db folder. Moving System.xml away during the test
            // makes the summary procedure fail.
            string system = Path.Combine(CONFIG.Server, "System.xml");
            Screen.Run((f, dialogs) =>
            {
                File.Move(system, system + ".off");
                f.Search(Year, Month);
                Assert.StartsWith("El proceso terminó con error: SearchMonthlySummary:", dialogs.Messages.Single());

                File.Move(system + ".off", system);
                f.Search(Year, Month);
                // Seven rows: three origins plus four agrupaciones. This shows the failed search
                // left the screen usable.
                Assert.Equal(7, f.Pivot().pivot.Rows.Count);
            }, "1", "[ProjectId=1]");
        }

        [Fact]
        public void MonthRangeSummary_RefusesAFinalMonthBeforeTheInitialAndSumsTheRange()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month + 1, Month, wait: false);
                Assert.StartsWith("El mes final no puede ser menor que el mes inicial.", dialogs.Messages.Single());

                // The range runs from Month to Month + 1. Ventas nacionales then adds voucher 6 to
                // voucher 1, giving 2 vouchers and 1160 + 1000 = 2160.
                f.Search(Year, Month, Month + 1);
                Assert.Equal(2m, Cell(f, 1, 1));
                Assert.Equal(2160m, Cell(f, 1, 2));
                f.Choose(1);
                Assert.Equal(new[] { 1, 6 }, f.Rows().Select(x => x.ID));
            }, "1", "1", "[ProjectId=1]");
        }

        [Fact]
        public void Vouchers_LoadOncePerOriginInItsLayoutWithConvertedAmountsAndTaxes()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                // The first row is voucher 2. Its total of 116 USD times the exchange rate of 20
                // gives 2320.
                Assert.Equal(2320d, f.Rows()[0].Total);
                Assert.True(f.View().Columns["RFCReceptor"].Visible);
                Assert.False(f.View().Columns["RFCEmisor"].Visible);
                GridColumn iva = f.View().Columns["IVA Traslado"];
                // Grid row 1 is voucher 1, whose IVA row in gMaestraSATImpuestos is 160.
                Assert.Equal(160m, Convert.ToDecimal(f.View().GetRowCellValue(1, iva)));

                // Pivot row 3 is the Proveedores origin, which holds only voucher 4. Its 2000 +
                // 320 = 2320 shows as negative and in parentheses.
                f.Choose(3);
                Assert.Equal(-2320d, f.Rows().Single().Total);
                Assert.True(f.View().Columns["RFCEmisor"].Visible);
                Assert.Equal("($ 2,320.00)", f.View().GetRowCellDisplayText(0, f.View().Columns["Total"]));

                // Pivot row 5 is Recibos de Nómina with voucher 5. The nómina layout renames
                // Subtotal and hides Moneda.
                f.Choose(5);
                Assert.Equal(-5000d, f.Rows().Single().Total);
                Assert.Equal("Percepciones", f.View().Columns["Subtotal"].Caption);
                Assert.False(f.View().Columns["Moneda"].Visible);

                // Going back to Clientes brings back the same rows and the same converted total,
                // 116 × 20 = 2320.
                f.Choose(0);
                Assert.Equal(new[] { 2, 1 }, f.Rows().Select(x => x.ID));
                Assert.Equal(2320d, f.Rows()[0].Total);
            }, "1", "[ProjectId=1]");
        }

        [Fact]
        public void Vouchers_OnlyOfTheOriginsInTheLabel()
        {
            // Turns off the AuditaNET permission at index 0 before the screen opens. The
            // assertions below show that this drops Clientes from the label and the pivot.
            var permisos = LORVAVEX.EVRERA.DataAccess.SqlHelper.Open(CONFIG.PassConnectionString);
            permisos.Tables["Permisos"].Select("Programa='AuditaNET' AND Indice=0")[0]["Permitido"] = false;
            LORVAVEX.EVRERA.DataAccess.SqlHelper.Save(CONFIG.PassConnectionString, permisos);
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                Assert.Equal(new[] { "Proveedores", "    Compras", "Recibos de Nómina", "    Nómina quincenal" }, f.Pivot().pivot.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                // The first origin that loads is now Proveedores, whose only voucher is 4.
                Assert.Equal(new[] { 4 }, f.Rows().Select(x => x.ID));
            }, "1", "[ProjectId=1]");
        }

        [Fact]
        public void ShowCancelled_TogglesTheCaptionAndSearchesAgainWithCancelledInSalmon()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                f.Press("ShowCancelledbarButtonItem");
                f.Wait();
                Assert.Equal("Ocultar canceladas", f.Field<BarButtonItem>("ShowCancelledbarButtonItem").Caption);
                // With cancelled vouchers shown, Clientes also counts voucher 3, so the count
                // becomes 3.
                Assert.Equal(3m, Cell(f, 0, 1));
                Assert.Equal(new[] { 2, 1, 3 }, f.Rows().Select(x => x.ID));
                var colors = new Dictionary<int, Color>();
                // Records the back colour of each row handle as cells are formatted. The refresh
                // forces formatting, and the pump waits until row handle 2, which holds voucher 3,
                // has been painted.
                f.View().DisplayGrid.CellFormatting += (s, e) => colors[f.View().RowHandleAt(e.RowIndex)] = e.CellStyle.BackColor;
                f.View().DisplayGrid.Refresh();
                Dialogs.Pump(() => colors.ContainsKey(2));
                Assert.Equal(Color.Salmon, colors[2]);
                Assert.NotEqual(Color.Salmon, colors[0]);

                f.Press("ShowCancelledbarButtonItem");
                f.Wait();
                Assert.Equal("Mostrar canceladas", f.Field<BarButtonItem>("ShowCancelledbarButtonItem").Caption);
                // Hiding cancelled vouchers again drops voucher 3, leaving two rows.
                Assert.Equal(2, f.Rows().Count);
            }, "1", "[ProjectId=1]");
        }

        [Fact]
        public void GridTools_PreviewFiltersFindGroupsPrintExcelAndLayout()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                f.Press("ShowInfobarButtonItem");
                Assert.True(f.View().OptionsView.ShowPreview);
                f.Press("ShowInfobarButtonItem");
                Assert.False(f.View().OptionsView.ShowPreview);

                f.Press("FilterbarButtonItem");
                Assert.True(f.View().OptionsView.ShowAutoFilterRow);
                // The Folio filter "2" matches only voucher 2.
                f.View().Columns["Folio"].AutoFilterText = "2";
                Assert.Equal(1, f.View().RowCount);
                // Pressing the button again hides the filter row, and the grid returns to both
                // rows.
                f.Press("FilterbarButtonItem");
                Assert.Equal(2, f.View().RowCount);

                f.Press("SearchbarButtonItem");
                Assert.True(f.View().IsFindPanelVisible);
                // The find text is voucher 1's SAT uuid, so only that row matches.
                f.View().FindFilterText = TestData.Uuid("SAT", 1);
                Assert.Equal(1, f.View().RowCount);
                f.Press("SearchbarButtonItem");
                Assert.False(f.View().IsFindPanelVisible);
                Assert.Equal(2, f.View().RowCount);

                // The display grid's line count includes group rows, so collapsing the groups
                // lowers it and expanding restores it.
                int lines = f.View().DisplayGrid.Rows.Count;
                f.Press("ColapsebarButtonItem");
                Assert.True(f.View().DisplayGrid.Rows.Count < lines);
                f.Press("ExpandbarButtonItem");
                Assert.Equal(lines, f.View().DisplayGrid.Rows.Count);

                int forms = Application.OpenForms.Count;
                f.Press("PrintPreviewbarButtonItem");
                // The preview opens as a new form, taken here as the last open form. It is closed
                // so it does not stay on screen.
                Form preview = Application.OpenForms.Cast<Form>().Last();
                Assert.Equal(forms + 1, Application.OpenForms.Count);
                preview.Close();

                string[] files = Directory.GetFiles(Path.GetTempPath(), "*.xls");
                f.Press("ExportExcelbarButtonItem");
                // The export is found by comparing the temp folder's .xls files before and after.
                // Single requires exactly one new file.
                string excel = File.ReadAllText(Directory.GetFiles(Path.GetTempPath(), "*.xls").Except(files).Single());
                // The export follows the Clientes layout, which shows the receptor's RFC and hides
                // the emitter's.
                Assert.Contains("RFC receptor", excel);
                Assert.Contains(TestData.Uuid("SAT", 2), excel);
                Assert.DoesNotContain("RFC emisor", excel);

                f.View().Columns["Serie"].Visible = false;
                // Hiding a column writes the Clientes layout file straight away.
                Assert.Contains("FieldName=\"Serie\" Caption=\"Serie\" Visible=\"false\"", File.ReadAllText(Path.Combine(Application.StartupPath, "Temp", "vxANC110012_1_Clientes.xml")));
                // The Proveedores layout is separate and still shows Serie. Going back to Clientes
                // loads its saved layout, where Serie is hidden.
                f.Choose(3);
                Assert.True(f.View().Columns["Serie"].Visible);
                f.Choose(0);
                Assert.False(f.View().Columns["Serie"].Visible);
            }, "1", "[ProjectId=1]");
        }
    }
}
