// Stand-in for Guardata's groups of vouchers (GuardataVeltevikCore, another product of the maker):
// table GruposNombres (Id, Nombre, Mes, Anio) names the groups and GruposComprobantes (GrupoId,
// ComprobanteId) holds their vouchers; a subclass points TableName at other tables (AuditaNET: *SAT).
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;

namespace GuardataVeltevikCore.EntityObjects
{
    public class CLS_GruposNombresInfo
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public int Mes { get; set; }
        public int Anio { get; set; }
    }
}

namespace GuardataVeltevikCore.BusinessLayer
{
    public class CLS_GruposNombresBAL
    {
        protected string TableName { get; set; } = "GruposNombres";

        DataTable Groups(DataSet ds) => SqlHelper.Table(ds, TableName, "Id:int", "Nombre", "Mes:int", "Anio:int");

        /// <summary>Creates a group; returns its Id.</summary>
        public int Save(string nombre, int mes, int anio)
        {
            DataSet ds = SqlHelper.Open(CONFIG.SystemConnectionString);
            DataRow row = Groups(ds).Rows.Add(null, nombre, mes, anio);
            SqlHelper.Save(CONFIG.SystemConnectionString, ds);
            return row.Field<int>("Id");
        }

        public List<CLS_GruposNombresInfo> GetEntityObjects()
        {
            return Groups(SqlHelper.Open(CONFIG.SystemConnectionString)).AsEnumerable().Select(r => new CLS_GruposNombresInfo
            {
                Id = r.Field<int>("Id"),
                Nombre = r.Field<string>("Nombre"),
                Mes = r.Field<int?>("Mes") ?? 0,
                Anio = r.Field<int?>("Anio") ?? 0
            }).ToList();
        }
    }

    public class CLS_GruposComprobantesBAL
    {
        protected string TableName { get; set; } = "GruposComprobantes";

        DataTable Members(DataSet ds) => SqlHelper.Table(ds, TableName, "GrupoId:int", "ComprobanteId:int");

        /// <summary>Makes the vouchers the group's members, in place of those it had.</summary>
        public void Save(int grupoId, List<int> comprobanteIds)
        {
            DataSet ds = SqlHelper.Open(CONFIG.SystemConnectionString);
            DataTable members = Members(ds);
            foreach (DataRow r in members.AsEnumerable().Where(r => r.Field<int>("GrupoId") == grupoId).ToList())
                members.Rows.Remove(r);
            foreach (int id in comprobanteIds.Distinct())
                members.Rows.Add(grupoId, id);
            SqlHelper.Save(CONFIG.SystemConnectionString, ds);
        }

        public List<int> GetComprobantes(int grupoId)
        {
            return Members(SqlHelper.Open(CONFIG.SystemConnectionString)).AsEnumerable()
                .Where(r => r.Field<int>("GrupoId") == grupoId).Select(r => r.Field<int>("ComprobanteId")).ToList();
        }
    }
}
