/*
 * Registers the monthly-summary-by-month-range SQL script report through CLS_ReportBAL. It reuses
 * the stored entry when one exists under the same name. The single method looks the report up by
 * name, overwrites its name, description, type and script text, and attaches six required filter
 * prompts. It saves only when the entry's ActualizarPorChk flag allows it, then returns an id.
 * ChkAuditaNET calls it during its structure check.
 */
using System.Collections.Generic;
using LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;

namespace AuditaNETVeltevikCore.BusinessLayer
{
    internal class CLS_Reports_BAL
    {
        /// <summary>
        /// The connection string is captured once, at construction; a later reassignment of
        /// CONFIG.SystemConnectionString is not seen by an existing instance.
        /// </summary>
        public CLS_Reports_BAL()
        {
            this.ConnectionString = CONFIG.SystemConnectionString;
        }

        public string ConnectionString { get; set; }

        /// <summary>
        /// When the report object ends with a positive Id, that Id is returned even after a save.
        /// Otherwise the result is Save's return value, or 0 when the flag blocked the save.
        /// Example: an existing report with Id 12 and ActualizarPorChk false returns 12 and writes
        /// nothing.
        /// </summary>
        public int GetOrCreateResumenMensualByDateRange()
        {
            int reportId = 0;
            string desReport = Properties.Resources.scr_AuditaNet_ResumenMensualxRangoMes;
            CLS_ReportBAL reportBal = new CLS_ReportBAL();
            string reportName = "AuditaNet_ResumenMensualxRangoMes";
            CLS_ReportInfo report = reportBal.GetReport(reportName);
            // A lookup that returns null or a non-positive Id counts as absent, so the report is
            // rebuilt from a new object instead of the returned one.
            if (report == null || !(report.Id > 0))
                report = new CLS_ReportInfo();

            report.Name = reportName;
            report.Description = "Reporte resumen mensual de comprobantes x rango mes descargados del SAT.";
            report.ReportType = CLS_ReportInfo.eReportType.SQLScript;
            // The script text comes from the assembly resources, so each save overwrites the
            // stored script with the version compiled into this assembly.
            report.SQLStatement = desReport;

            // All six filters are required and compare with '='. Apart from case, their names are
            // the same as the parameters CLS_gMaestraSAT_DAL passes to the range stored procedure:
            // @ANIO, @MESINICIAL, @MESFINAL, @Cancelados, @Origen and @Iniciales.
            List<CLS_ReportQuestionInfo> questions = new List<CLS_ReportQuestionInfo>();
            CLS_ReportQuestionInfo repQuest = new CLS_ReportQuestionInfo();
            repQuest.FilterName = "@ANIO";
            repQuest.FilterPrompt = "Año";
            repQuest.FieldType = "NUMERO";
            repQuest.CompareOperator = "=";
            repQuest.Obligatorio = true;
            questions.Add(repQuest);

            CLS_ReportQuestionInfo repQuest1 = new CLS_ReportQuestionInfo();
            repQuest1.FilterName = "@MESINICIAL";
            repQuest1.FilterPrompt = "Mes inicial";
            repQuest1.FieldType = "NUMERO";
            repQuest1.CompareOperator = "=";
            repQuest1.Obligatorio = true;
            questions.Add(repQuest1);

            CLS_ReportQuestionInfo repQuest2 = new CLS_ReportQuestionInfo();
            repQuest2.FilterName = "@MESFINAL";
            repQuest2.FilterPrompt = "Mes final";
            repQuest2.FieldType = "NUMERO";
            repQuest2.CompareOperator = "=";
            repQuest2.Obligatorio = true;
            questions.Add(repQuest2);

            CLS_ReportQuestionInfo repQuest3 = new CLS_ReportQuestionInfo();
            repQuest3.FilterName = "@CANCELADOS";
            repQuest3.FilterPrompt = "Cancelados";
            // A number rather than a yes/no field, as in the data layer, which sends the cancelled
            // flag as 1 or 0.
            repQuest3.FieldType = "NUMERO";
            repQuest3.CompareOperator = "=";
            repQuest3.Obligatorio = true;
            questions.Add(repQuest3);

            CLS_ReportQuestionInfo repQuest5 = new CLS_ReportQuestionInfo();
            repQuest5.FilterName = "@ORIGEN";
            repQuest5.FilterPrompt = "Origen";
            repQuest5.FieldType = "TEXTO";
            repQuest5.CompareOperator = "=";
            repQuest5.Obligatorio = true;
            questions.Add(repQuest5);

            CLS_ReportQuestionInfo repQuest6 = new CLS_ReportQuestionInfo();
            repQuest6.FilterName = "@INICIALES";
            repQuest6.FilterPrompt = "Iniciales";
            repQuest6.FieldType = "CLAVE";
            repQuest6.CompareOperator = "=";
            repQuest6.Obligatorio = true;
            questions.Add(repQuest6);
	
            // Save runs only when the stored entry permits updates from this check; otherwise the
            // question list built above is dropped.
            if (report.ActualizarPorChk) 
                reportId = reportBal.Save(report, questions);

            if (report.Id > 0) 
                reportId = report.Id;

            return reportId;
        }
    }
}
