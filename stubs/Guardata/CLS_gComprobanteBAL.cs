// Stand-in for Guardata's signed-voucher details and payroll receipts (GuardataVeltevikCore, another
// product of the maker): table gComprobante (Id = the voucher's ID, SelloCFD) and the name of the
// receipts' table Recibo; a subclass points TableName at other tables (AuditaNET: *SAT).
using System.Data;
using System.Linq;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;

namespace GuardataVeltevikCore.EntityObjects
{
    public class CLS_gComprobanteInfo
    {
        public int Id { get; set; }
        public string SelloCFD { get; set; }
    }
}

namespace GuardataVeltevikCore.BusinessLayer
{
    public class CLS_gComprobanteBAL
    {
        protected string TableName { get; set; } = "gComprobante";

        /// <summary>The details of the voucher of that ID; null when missing.</summary>
        public CLS_gComprobanteInfo GetEntityObject(int id)
        {
            DataRow r = SqlHelper.Table(SqlHelper.Open(CONFIG.SystemConnectionString), TableName, "Id:int", "SelloCFD").AsEnumerable()
                .FirstOrDefault(x => x.Field<int>("Id") == id);
            return r == null ? null : new CLS_gComprobanteInfo { Id = id, SelloCFD = r.Field<string>("SelloCFD") };
        }
    }

    /// <summary>Payroll receipts; the program only holds an instance.</summary>
    public class CLS_ReciboBAL
    {
        protected string TableName { get; set; } = "Recibo";
    }
}
