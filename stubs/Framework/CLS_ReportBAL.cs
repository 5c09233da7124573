// Stand-in for the maker's report catalog (eBook CLS_ReportBAL, its CLS_ReportDAL and entities): the
// System database's tables Reportes (Id, Nombre, Descripcion, Tipo, SQLStatement, ActualizarPorChk)
// and ReportesPreguntas (ReporteId, FilterName, FilterPrompt, FieldType, CompareOperator, Obligatorio).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    public class CLS_ReportInfo
    {
        public enum eReportType { SQLScript, CrystalReport }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public eReportType ReportType { get; set; }
        public string SQLStatement { get; set; }
        public bool ActualizarPorChk { get; set; } = true;
    }

    public class CLS_ReportQuestionInfo
    {
        public string FilterName { get; set; }
        public string FilterPrompt { get; set; }
        public string FieldType { get; set; }
        public string CompareOperator { get; set; }
        public bool Obligatorio { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer
{
    public class CLS_ReportDAL
    {
        static DataTable Reports(DataSet ds) => SqlHelper.Table(ds, "Reportes", "Id:int", "Nombre", "Descripcion", "Tipo", "SQLStatement", "ActualizarPorChk:bool");

        static DataTable Questions(DataSet ds) => SqlHelper.Table(ds, "ReportesPreguntas", "ReporteId:int", "FilterName", "FilterPrompt", "FieldType", "CompareOperator", "Obligatorio:bool");

        public CLS_ReportInfo GetReport(string name) => Find(r => string.Equals(r["Nombre"].ToString(), name, StringComparison.OrdinalIgnoreCase));

        public CLS_ReportInfo GetReport(int id) => Find(r => r.Field<int>("Id") == id);

        static CLS_ReportInfo Find(Func<DataRow, bool> match)
        {
            DataRow r = Reports(SqlHelper.Open(CONFIG.SystemConnectionString)).AsEnumerable().FirstOrDefault(match);
            if (r == null) return null;
            Enum.TryParse(r["Tipo"].ToString(), out CLS_ReportInfo.eReportType type);
            return new CLS_ReportInfo
            {
                Id = r.Field<int>("Id"),
                Name = r.Field<string>("Nombre"),
                Description = r.Field<string>("Descripcion"),
                ReportType = type,
                SQLStatement = r.Field<string>("SQLStatement"),
                ActualizarPorChk = r["ActualizarPorChk"] as bool? ?? true
            };
        }

        /// <summary>Inserts the report, or updates the row of its Id, and replaces its questions; returns its Id.</summary>
        public int Save(CLS_ReportInfo report, List<CLS_ReportQuestionInfo> questions)
        {
            DataSet ds = SqlHelper.Open(CONFIG.SystemConnectionString);
            DataTable reports = Reports(ds), prompts = Questions(ds);
            DataRow row = reports.AsEnumerable().FirstOrDefault(r => r.Field<int>("Id") == report.Id) ?? reports.Rows.Add();
            row["Nombre"] = report.Name;
            row["Descripcion"] = report.Description;
            row["Tipo"] = report.ReportType.ToString();
            row["SQLStatement"] = report.SQLStatement;
            row["ActualizarPorChk"] = report.ActualizarPorChk;
            int id = row.Field<int>("Id");
            foreach (DataRow q in prompts.AsEnumerable().Where(q => q.Field<int>("ReporteId") == id).ToList())
                prompts.Rows.Remove(q);
            foreach (CLS_ReportQuestionInfo q in questions ?? new List<CLS_ReportQuestionInfo>())
                prompts.Rows.Add(id, q.FilterName, q.FilterPrompt, q.FieldType, q.CompareOperator, q.Obligatorio);
            SqlHelper.Save(CONFIG.SystemConnectionString, ds);
            return id;
        }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_ReportBAL
    {
        readonly CLS_ReportDAL reportDAL = new CLS_ReportDAL();

        /// <summary>The report of that name; null when there is none.</summary>
        public CLS_ReportInfo GetReport(string name) => reportDAL.GetReport(name);

        public int Save(CLS_ReportInfo report, List<CLS_ReportQuestionInfo> questions) => reportDAL.Save(report, questions);

        /// <summary>The Crystal file of a report: &lt;folder&gt;/&lt;id&gt;.rpt.</summary>
        public string GetRPTFilePath(string folder, int reportId) => Path.Combine(folder, reportId + ".rpt");
    }
}
