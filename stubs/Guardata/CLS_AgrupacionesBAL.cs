// Stand-in for Guardata's agrupaciones (GuardataVeltevikCore, another product of the maker): the
// vouchers' classifications, table Agrupaciones (Id, Nombre, Origen) of the System database; a
// subclass points TableName at another table (AuditaNET: AgrupacionesSAT).
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;

namespace GuardataVeltevikCore.EntityObjects
{
    public class CLS_AgrupacionesInfo
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Origen { get; set; }
    }
}

namespace GuardataVeltevikCore.BusinessLayer
{
    public class CLS_AgrupacionesBAL
    {
        protected string TableName { get; set; } = "Agrupaciones";

        public List<CLS_AgrupacionesInfo> GetEntityObjects()
        {
            return SqlHelper.Table(SqlHelper.Open(CONFIG.SystemConnectionString), TableName, "Id:int", "Nombre", "Origen").AsEnumerable()
                .Select(r => new CLS_AgrupacionesInfo { Id = r.Field<int>("Id"), Nombre = r.Field<string>("Nombre"), Origen = r.Field<string>("Origen") }).ToList();
        }

        /// <summary>The agrupación of that Id; null when missing.</summary>
        public CLS_AgrupacionesInfo GetEntityObjects(int id) => GetEntityObjects().FirstOrDefault(a => a.Id == id);
    }
}
