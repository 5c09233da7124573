// Stand-in for the SQL Server stored procedures of the monthly summaries (usp_RPT_AuditaNet_ResumenMensual,
// usp_RPT_AUDITANET_RESUMENMENSUALXRANGOMES and Guardata's usp_RPT_GUARDATA_RESUMENMENSUALXRANGOMES): the same sums as the report script,
// per agrupación and origin, over the book's rows.
using System;
using System.Data;
using System.Linq;

namespace LORVAVEX.EVRERA.DataAccess
{
    public static class SummaryProcedures
    {
        /// <summary>Book, agrupaciones table, then the columns: year, month, origin, cancelled, agrupación, total, subtotal, discount, IVA.</summary>
        public static readonly string[] Sat = { "gMaestraSAT", "AgrupacionesSAT", "AnioSAT", "MesSAT", "OrigenSAT", "CanceladoSAT", "AgrupacionIdSAT", "TotalSAT", "SubtotalSAT", "DescuentoSAT", "IvaSAT" };
        public static readonly string[] Guardata = { "gMaestra", "Agrupaciones", "Año", "Mes", "Origen", "Cancelado", "AgrupacionId", "Total", "Subtotal", "Descuento", "Iva" };

        public static DataTable Resumen(DataSet ds, string[] c, object anio, object mesInicial, object mesFinal, object cancelados, object origen)
        {
            DataTable result = new DataTable("Resumen");
            result.Columns.Add("AgrupacionId", typeof(int));
            result.Columns.Add("Agrupacion", typeof(string));
            result.Columns.Add("Origen", typeof(string));
            result.Columns.Add("Num", typeof(int));
            result.Columns.Add("Total", typeof(decimal));
            result.Columns.Add("Subtotal", typeof(decimal));
            result.Columns.Add("Iva", typeof(decimal));
            DataTable book = ds.Tables[c[0]];
            if (book == null) return result;
            DataTable agrupaciones = ds.Tables[c[1]];
            int year = Convert.ToInt32(anio), from = Convert.ToInt32(mesInicial), to = Convert.ToInt32(mesFinal);
            bool withCancelled = Convert.ToInt32(cancelados) == 1;
            string[] origins = Convert.ToString(origen).Split(',').Select(o => o.Trim().Trim('\'')).ToArray();
            var rows = book.AsEnumerable().Where(r => Number(r[c[2]]) == year && Number(r[c[3]]) >= from && Number(r[c[3]]) <= to
                && origins.Contains(Convert.ToString(r[c[4]]).Trim()) && (withCancelled || !(r[c[5]] is bool b && b)));
            foreach (var g in rows.GroupBy(r => new { Origen = Convert.ToString(r[c[4]]).Trim(), Id = Number(r[c[6]]) }).OrderBy(g => g.Key.Origen).ThenBy(g => g.Key.Id))
            {
                DataRow name = agrupaciones?.AsEnumerable().FirstOrDefault(a => Number(a["Id"]) == g.Key.Id);
                result.Rows.Add(g.Key.Id, name == null ? "Sin agrupación" : name["Nombre"], g.Key.Origen, g.Count(),
                    Math.Round(g.Sum(r => Amount(r[c[7]])), 2), Math.Round(g.Sum(r => Amount(r[c[8]]) - Amount(r[c[9]])), 2), Math.Round(g.Sum(r => Amount(r[c[10]])), 2));
            }
            return result;
        }

        static int Number(object v) => v == null || v == DBNull.Value ? 0 : Convert.ToInt32(v);
        static decimal Amount(object v) => v == null || v == DBNull.Value ? 0m : Math.Round(Convert.ToDecimal(v), 2);
    }
}
