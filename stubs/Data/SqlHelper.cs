// Stand-in for the maker's SQL Server data access (SQL Server can't be had here). A connection
// string's server names a folder on this machine and its database a file <database>.xml in it,
// holding a System.Data.DataSet written with its schema. Stand-in code reads and writes rows in C#.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer;

namespace LORVAVEX.EVRERA.DataAccess
{
    public static class SqlHelper
    {
        /// <summary>Open transaction of the structure check: while set, its stores serve every call.</summary>
        public static CLS_CHKConnections CHKConnections { get; set; }

        /// <summary>The file of the database a connection string names.</summary>
        public static string GetDatabasePath(string connectionString)
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder { ConnectionString = connectionString ?? "" };
            string server = Value(b, "server", "data source"), database = Value(b, "database", "initial catalog");
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(database))
                throw new Exception("La cadena de conexión no indica servidor y base de datos.");
            return Path.Combine(server, database + ".xml");
        }

        static string Value(DbConnectionStringBuilder b, params string[] keys)
        {
            foreach (string k in keys)
                if (b.TryGetValue(k, out object v)) return v.ToString().Trim();
            return null;
        }

        public static bool VerifyDatabaseConnection(string connectionString)
        {
            try { return File.Exists(GetDatabasePath(connectionString)); }
            catch { return false; }
        }

        /// <summary>The store of a database: the open transaction's copy, or the file's contents.</summary>
        public static DataSet Open(string connectionString)
        {
            string path = GetDatabasePath(connectionString);
            DataSet held = CHKConnections?.Find(path);
            if (held != null) return held;
            if (!File.Exists(path))
                throw new Exception(string.Format("No se puede abrir la base de datos '{0}'.", path));
            DataSet ds = new DataSet(Path.GetFileNameWithoutExtension(path));
            ds.ReadXml(path, XmlReadMode.ReadSchema);
            return ds;
        }

        /// <summary>Writes a store back, unless the open transaction holds it (written on commit).</summary>
        public static void Save(string connectionString, DataSet ds)
        {
            string path = GetDatabasePath(connectionString);
            if (CHKConnections?.Find(path) == ds) return;
            Write(path, ds);
        }

        internal static void Write(string path, DataSet ds)
        {
            ds.AcceptChanges();
            ds.WriteXml(path, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// The table of a store, created when missing, with the columns named: "Name" (text) or
        /// "Name:int", ":double", ":bool", ":date", ":bytes". A first int column named Id counts up.
        /// </summary>
        public static DataTable Table(DataSet ds, string name, params string[] columns)
        {
            DataTable t = ds.Tables[name] ?? ds.Tables.Add(name);
            foreach (string spec in columns)
            {
                string[] p = spec.Split(':');
                if (t.Columns.Contains(p[0])) continue;
                Type type = p.Length == 1 ? typeof(string) : p[1] == "int" ? typeof(int) : p[1] == "double" ? typeof(double)
                    : p[1] == "bool" ? typeof(bool) : p[1] == "date" ? typeof(DateTime) : typeof(byte[]);
                DataColumn c = t.Columns.Add(p[0], type);
                if (p[0] == "Id" && type == typeof(int))
                {
                    c.AutoIncrement = true;
                    c.AutoIncrementSeed = t.Rows.Count == 0 ? 1 : t.AsEnumerable().Max(r => r.Field<int>("Id")) + 1;
                }
            }
            return t;
        }

        /// <summary>Next Id of a table whose Id column is not counted by the store.</summary>
        public static int NextId(DataTable t, string column = "Id")
        {
            return t.Rows.Count == 0 ? 1 : t.AsEnumerable().Max(r => Convert.ToInt32(r[column])) + 1;
        }

        /// <summary>
        /// T-SQL can't run here: the statement is recorded, with its database, in that database's
        /// journal table, and that is its whole effect.
        /// </summary>
        public static int ExecuteNonQuery(string statement, string connectionString)
        {
            DataSet ds = Open(connectionString);
            Table(ds, "Journal", "Id:int", "Database", "Statement", "Fecha:date").Rows.Add(null, ds.DataSetName, statement, DateTime.Now);
            Save(connectionString, ds);
            return -1;
        }

        /// <summary>The stored procedures the project calls, written in C#; an unknown name throws as SQL Server would.</summary>
        public static DataTable GetTableFromStoredProcedure(string procedure, Hashtable parameters, string connectionString, int timeout)
        {
            Func<DataSet, Hashtable, DataTable> proc;
            if (!StoredProcedures.TryGetValue(procedure, out proc))
                throw new Exception(string.Format("Could not find stored procedure '{0}'.", procedure));
            return proc(Open(connectionString), parameters);
        }

        public static readonly Dictionary<string, Func<DataSet, Hashtable, DataTable>> StoredProcedures =
            new Dictionary<string, Func<DataSet, Hashtable, DataTable>>(StringComparer.OrdinalIgnoreCase)
            {
                { "usp_RPT_AuditaNet_ResumenMensual", (ds, p) => SummaryProcedures.Resumen(ds, SummaryProcedures.Sat, p["@Anio"], p["@Mes"], p["@Mes"], p["@Cancelados"], p["@Origen"]) },
                { "usp_RPT_AUDITANET_RESUMENMENSUALXRANGOMES", (ds, p) => SummaryProcedures.Resumen(ds, SummaryProcedures.Sat, p["@ANIO"], p["@MESINICIAL"], p["@MESFINAL"], p["@Cancelados"], p["@Origen"]) },
                { "usp_RPT_GUARDATA_RESUMENMENSUALXRANGOMES", (ds, p) => SummaryProcedures.Resumen(ds, SummaryProcedures.Guardata, p["@ANIO"], p["@MESINICIAL"], p["@MESFINAL"], p["@Cancelados"], p["@Origen"]) },
            };
    }
}
