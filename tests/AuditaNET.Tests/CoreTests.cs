/*
 * Tests the core layer without the screen: the structure check run by ChkAuditaNET, the monthly
 * and month-range summaries, the SAT voucher lists of CLS_gMaestraSAT_BAL, and the menu entries
 * the check creates. Each test writes a fresh project with TestData.CreateProject, with or without
 * vouchers, calls the business class directly, and reads back the Estuder and system databases
 * through SqlHelper to see what was stored or left untouched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AuditaNETVeltevikCore.BusinessLayer;
using AuditaNETVeltevikCore.EntityObjects;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;
using Xunit;

namespace AuditaNET.Tests
{
    public class CoreTests
    {
        const string ReportName = "AuditaNet_ResumenMensualxRangoMes";

        static DataTable Table(string connectionString, string name) => SqlHelper.Open(connectionString).Tables[name];

        [Fact]
        public void StructureCheck_JournalsColumnsRegistersReportAndIconInOneCommit()
        {
            // withData false writes the databases without vouchers; the returned folder is where
            // the icon is expected.
            string folder = TestData.CreateProject(withData: false);
            ChkAuditaNET chk = new ChkAuditaNET();
            List<int> percents = new List<int>();
            // Each progress percent the check raises is recorded, so the test can see the event
            // fired.
            chk.ProgressPercent += p => percents.Add(p);

            chk.ExecuteAssemblyBookStructure();

            DataRow journal = Table(CONFIG.EstuderConnectionString, "Journal").Rows.Cast<DataRow>().Single();
            // The single journal row records the column added to the Estuder database.
            Assert.Contains("ADD[BackupFrecuency]", journal["Statement"].ToString());
            Assert.Equal("Estuder", journal["Database"]);
            CLS_ReportInfo report = new CLS_ReportBAL().GetReport(ReportName);
            Assert.StartsWith("SELECT\t\tSUM(C.Num) AS Num,", report.SQLStatement);
            Assert.True(new[] { "@ANIO", "@MESINICIAL", "@MESFINAL", "@CANCELADOS", "@ORIGEN" }.All(report.SQLStatement.Contains));
            // The registered questions are the five parameters checked above plus @INICIALES, in
            // this order.
            Assert.Equal(new[] { "@ANIO", "@MESINICIAL", "@MESFINAL", "@CANCELADOS", "@ORIGEN", "@INICIALES" },
                Table(CONFIG.SystemConnectionString, "ReportesPreguntas").Rows.Cast<DataRow>().Select(r => r["FilterName"].ToString()));
            string icon = Path.Combine(folder, "auditanetICON.png");
            Assert.True(File.Exists(icon));
            Assert.Equal(icon, Table(CONFIG.EstuderConnectionString, "ConfiguracionCliente").Rows[0]["Valor"]);
            Assert.NotEmpty(chk.ProgressTable.Rows);
            Assert.NotEmpty(percents);

            // A second run must not add the report again: only one Reportes row carries its name
            // afterwards.
            chk.ExecuteAssemblyBookStructure();
            Assert.Single(Table(CONFIG.SystemConnectionString, "Reportes").Rows.Cast<DataRow>(), r => r["Nombre"].ToString() == ReportName);
        }

        [Fact]
        public void StructureCheck_LeavesAReportNotUpdatedByTheCheck()
        {
            TestData.CreateProject(withData: false);
            CLS_ReportBAL reports = new CLS_ReportBAL();
            // The report is saved first with ActualizarPorChk false and its own statement; the
            // check must then keep both its id and its text.
            int id = reports.Save(new CLS_ReportInfo { Name = ReportName, SQLStatement = "propio", ActualizarPorChk = false }, new List<CLS_ReportQuestionInfo>());

            new ChkAuditaNET().ExecuteAssemblyBookStructure();

            CLS_ReportInfo report = reports.GetReport(ReportName);
            Assert.Equal(id, report.Id);
            Assert.Equal("propio", report.SQLStatement);
        }

        [Fact]
        public void StructureCheck_RollsBackEverythingWhenAStepFails()
        {
            string folder = TestData.CreateProject(withData: false);
            // A folder at the icon's path makes writing the icon fail, so one step of the check
            // throws.
            Directory.CreateDirectory(Path.Combine(folder, "auditanetICON.png"));

            Exception error = Assert.ThrowsAny<Exception>(() => new ChkAuditaNET().ExecuteAssemblyBookStructure());

            // The error comes back with the method name as prefix. Nothing of the run remains:
            // there is no journal table and no report, and the check's connection set is null.
            Assert.StartsWith("ExecuteAssemblyBookStructure:", error.Message);
            Assert.Null(Table(CONFIG.EstuderConnectionString, "Journal"));
            Assert.Null(new CLS_ReportBAL().GetReport(ReportName));
            Assert.Null(SqlHelper.CHKConnections);
        }

        [Fact]
        public void StructureCheck_WithoutDatabasesReturnsZeroAndChangesNothing()
        {
            string folder = TestData.CreateProject(withData: false);
            // With the db folder gone, the check returns 0 and writes no icon.
            Directory.Delete(Path.Combine(folder, "db"), true);

            Assert.Equal(0, new ChkAuditaNET().ExecuteAssemblyBookStructure());
            Assert.False(File.Exists(Path.Combine(folder, "auditanetICON.png")));
        }

        /// <summary>
        /// Keys summary rows by AgrupacionId; ToDictionary throws on a repeated key, so this also
        /// checks there is one row per agrupacion.
        /// </summary>
        static Dictionary<int, DataRow> ByAgrupacion(DataTable summary) => summary.Rows.Cast<DataRow>().ToDictionary(r => (int)r["AgrupacionId"]);

        [Fact]
        public void MonthlySummary_SumsPerAgrupacionAndOriginOfTheMonth()
        {
            TestData.CreateProject();
            // false leaves cancelled vouchers out, and an empty string sets no origin filter, as
            // the next test shows by changing each.
            var rows = ByAgrupacion(new CLS_gMaestraSAT_BAL().GetResumenMensual(TestData.Year, TestData.Month, false, ""));

            Assert.Equal(new[] { 1, 2, 3, 4 }, rows.Keys.OrderBy(k => k));
            Assert.Equal("Ventas nacionales", rows[1]["Agrupacion"]);
            Assert.Equal(1, rows[1]["Num"]);
            Assert.Equal(1160m, rows[1]["Total"]);
            Assert.Equal("Recibos de Nómina", rows[4]["Origen"]);
            Assert.Equal(5000m, rows[4]["Subtotal"]);
            Assert.Equal(320m, rows[3]["Iva"]);
        }

        [Fact]
        public void MonthlySummary_CountsCancelledOnlyWhenAskedAndKeepsTheGivenOrigins()
        {
            TestData.CreateProject();
            CLS_gMaestraSAT_BAL bal = new CLS_gMaestraSAT_BAL();

            // Counting cancelled vouchers raises agrupacion 1 from the one voucher seen above to
            // two.
            Assert.Equal(2, ByAgrupacion(bal.GetResumenMensual(TestData.Year, TestData.Month, true, ""))[1]["Num"]);
            // Origins are given quoted, as in 'Proveedores', and with that origin only agrupacion
            // 3 is left.
            Assert.Equal(new[] { 3 }, ByAgrupacion(bal.GetResumenMensual(TestData.Year, TestData.Month, false, "'Proveedores'")).Keys);
        }

        [Fact]
        public void MonthRangeSummary_SumsTheMonthsOfTheRangeOnly()
        {
            TestData.CreateProject();
            CLS_gMaestraSAT_BAL bal = new CLS_gMaestraSAT_BAL();

            // Worked numbers: agrupacion 1 totals 1160 in Month and 1000 in Month + 1, so the
            // two-month range gives 2160 and the one-month range gives 1000.
            Assert.Equal(2160m, ByAgrupacion(bal.GetResumenMensualByRangeMonths(TestData.Year, TestData.Month, TestData.Month + 1, false, ""))[1]["Total"]);
            Assert.Equal(1000m, ByAgrupacion(bal.GetResumenMensualByRangeMonths(TestData.Year, TestData.Month + 1, TestData.Month + 1, false, ""))[1]["Total"]);
        }

        [Fact]
        public void SatVoucherLists_ReadTheSatBookBySatColumnNames()
        {
            TestData.CreateProject();
            // GetEntityObjectsbyMesAño takes the month before the year, while the range method
            // takes both months and then the year.
            List<CLS_gMaestraInfo> month = new CLS_gMaestraSAT_BAL().GetEntityObjectsbyMesAño(TestData.Month, TestData.Year, false, new CLS_gMaestraSATFieldNames(), 1, "'Clientes'");
            List<CLS_gMaestraInfo> range = new CLS_gMaestraSAT_BAL().GetEntityObjectsbyRangeMonths(TestData.Month, TestData.Month + 1, TestData.Year, false, new CLS_gMaestraSATFieldNames(), 1, "'Clientes'");

            // The month holds vouchers 1 to 3 in ID order, cancelled voucher 3 included; the range
            // adds one more voucher from the next month.
            Assert.Equal(new[] { 1, 2, 3 }, month.Select(x => x.ID));
            Assert.Equal(TestData.Uuid("SAT", 2), month[1].uuid);
            Assert.Equal(20d, month[1].TipoDeCambio);
            Assert.True(month[2].Cancelado);
            Assert.Equal(4, range.Count);
            DataTable book = Table(CONFIG.SystemConnectionString, "gMaestraSAT");
            // The SAT book's columns carry SAT-suffixed names, and these lists are read by those
            // names.
            Assert.True(new[] { "Num_doc", "AnioSAT", "MesSAT", "OrigenSAT", "FechaActualizacionSAT", "ObservacionesSAT1" }.All(book.Columns.Contains));
        }

        [Fact]
        public void MenuEntries_ReturnTheEntryWithTheSameCaptionElseCreateIt()
        {
            TestData.CreateProject(withData: false);
            ChkAuditaNET chk = new ChkAuditaNET();
            CLS_MENU menu = new CLS_MENU();
            // With a null list the item is created; its id is then put in a list under the caption
            // AuditaNET.
            int item = chk.CreateMenuItem(menu, null, 0, "AuditaNET", "Auditoría", "Auditanet");
            List<CLS_MenuInfo> menus = new List<CLS_MenuInfo> { new CLS_MenuInfo { Id = item, OptionName = "AuditaNET" } };

            // A caption already in the list returns the listed id instead of creating a new entry,
            // for items and options alike.
            Assert.Equal(item, chk.CreateMenuItem(menu, menus, 0, "AuditaNET", "", "Auditanet"));
            Assert.Equal(item, chk.CreateMenuOption(menu, menus, item, "AuditaNET", "", "FORM", 7, null, "", "Auditanet"));
            // These calls use two overloads: an EXE option with the program and its parameters,
            // and a FORM option with a number. Verificación is not listed, so it is created under
            // the item.
            int option = chk.CreateMenuOption(menu, menus, item, "Comprobantes", "", "EXE", "AuditaNETVeltevik.exe", "&USR &PASS ANAA 1", null, "", "Auditanet");
            int byId = chk.CreateMenuOption(menu, menus, item, "Verificación", "", "FORM", 7, null, "", "Auditanet");

            DataTable rows = Table(CONFIG.EstuderConnectionString, "dbDBFILE01");
            // There are three rows: the item, Comprobantes and Verificación; the two lookups added
            // none.
            Assert.Equal(3, rows.Rows.Count);
            Assert.Equal("&USR &PASS ANAA 1", rows.Select("Id=" + option)[0]["PARAM01"]);
            Assert.Equal(item, rows.Select("Id=" + byId)[0]["ParentId"]);
        }
    }
}
