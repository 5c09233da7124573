// Stand-in for the maker's connection holder of the structure check: opens the stores of the
// project's databases, keeps their changes in memory, writes them on CloseWithCommit and drops
// them on CloseWithRollBack.
using System.Collections.Generic;
using System.Data;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer
{
    public class CLS_CHKConnections
    {
        readonly Dictionary<string, DataSet> stores = new Dictionary<string, DataSet>();

        /// <summary>The open stores; null where the database does not exist.</summary>
        public DataSet SystemConnection { get; private set; }
        public DataSet EstuderConnection { get; private set; }
        public DataSet PassConnection { get; private set; }

        public void StartConnectionsAndTransactions()
        {
            SystemConnection = Start(CONFIG.SystemConnectionString);
            EstuderConnection = Start(CONFIG.EstuderConnectionString);
            PassConnection = Start(CONFIG.PassConnectionString);
        }

        DataSet Start(string connectionString)
        {
            if (!SqlHelper.VerifyDatabaseConnection(connectionString)) return null;
            string path = SqlHelper.GetDatabasePath(connectionString);
            if (!stores.ContainsKey(path)) stores[path] = SqlHelper.Open(connectionString);
            return stores[path];
        }

        internal DataSet Find(string path) => stores.TryGetValue(path, out DataSet ds) ? ds : null;

        public void CloseWithCommit()
        {
            foreach (var store in stores) SqlHelper.Write(store.Key, store.Value);
            Close();
        }

        public void CloseWithRollBack() => Close();

        void Close()
        {
            stores.Clear();
            if (SqlHelper.CHKConnections == this) SqlHelper.CHKConnections = null;
        }
    }
}
