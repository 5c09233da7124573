// Stand-in for Guardata's data access of the vouchers' book (GuardataVeltevikCore, another product of
// the maker): every read and write is built from BookName and FieldName, so a subclass that names
// another book and its columns (AuditaNET's gMaestraSAT) is served by the same code.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;

namespace GuardataVeltevikCore.DataLayer
{
    public class CLS_gMaestraDAL
    {
        private readonly CLS_gMaestraInfo.FieldNames fieldName = new CLS_gMaestraInfo.FieldNames();

        public virtual string BookName => "gMaestra";

        public virtual CLS_gMaestraInfo.FieldNames FieldName => fieldName;

        /// <summary>Each entity property with its column under the given names.</summary>
        static IEnumerable<(PropertyInfo Property, string Column)> Map(CLS_gMaestraInfo.FieldNames names) =>
            typeof(CLS_gMaestraInfo.FieldNames).GetProperties().Select(p => (typeof(CLS_gMaestraInfo).GetProperty(p.Name), (string)p.GetValue(names)));

        /// <summary>The book's table in the System database, created with a column per field when missing.</summary>
        public DataTable Book(DataSet ds, CLS_gMaestraInfo.FieldNames names = null)
        {
            return SqlHelper.Table(ds, BookName, Map(names ?? FieldName).Select(m => m.Column + Kind(m.Property.PropertyType)).ToArray());
        }

        static string Kind(Type t) => t == typeof(int) ? ":int" : t == typeof(double) ? ":double" : t == typeof(bool) ? ":bool" : t == typeof(DateTime) ? ":date" : "";

        public List<CLS_gMaestraInfo> Select(Func<CLS_gMaestraInfo, bool> where, CLS_gMaestraInfo.FieldNames names = null, bool withXML = true)
        {
            names = names ?? FieldName;
            DataTable book = Book(SqlHelper.Open(CONFIG.SystemConnectionString), names);
            List<CLS_gMaestraInfo> list = new List<CLS_gMaestraInfo>();
            foreach (DataRow row in book.Rows)
            {
                CLS_gMaestraInfo info = new CLS_gMaestraInfo();
                foreach (var m in Map(names))
                    if (row[m.Column] != DBNull.Value && (withXML || m.Property.Name != "XML"))
                        m.Property.SetValue(info, row[m.Column]);
                if (where(info)) list.Add(info);
            }
            return list;
        }

        /// <summary>Amounts that the screen converts in place for display (SeConvirtioMXN), with the rate it adjusts.</summary>
        static readonly string[] DisplayAmounts = { "Total", "Subtotal", "Iva", "Descuento", "TipoDeCambio" };

        /// <summary>
        /// Inserts the voucher, or updates the row of its ID; returns the ID. An update keeps the stored XML
        /// when the voucher carries none (it was read without it), and the stored amounts when the voucher's
        /// were converted for display.
        /// </summary>
        public int Save(CLS_gMaestraInfo info, CLS_gMaestraInfo.FieldNames names = null)
        {
            names = names ?? FieldName;
            DataSet ds = SqlHelper.Open(CONFIG.SystemConnectionString);
            DataTable book = Book(ds, names);
            DataRow row = book.AsEnumerable().FirstOrDefault(r => Convert.ToInt32(r[names.ID]) == info.ID);
            bool stored = row != null;
            if (row == null)
            {
                if (info.ID <= 0) info.ID = SqlHelper.NextId(book, names.ID);
                row = book.Rows.Add();
            }
            foreach (var m in Map(names))
            {
                object value = m.Property.GetValue(info);
                if (stored && ((m.Property.Name == "XML" && value == null) || (info.SeConvirtioMXN && DisplayAmounts.Contains(m.Property.Name))))
                    continue;
                row[m.Column] = value == null || (value is DateTime d && d == DateTime.MinValue) ? DBNull.Value : value;
            }
            SqlHelper.Save(CONFIG.SystemConnectionString, ds);
            return info.ID;
        }
    }
}
