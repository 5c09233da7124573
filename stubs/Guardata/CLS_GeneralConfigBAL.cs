// Stand-in for Guardata's general settings (GuardataVeltevikCore, another product of the maker): the
// first row of table GeneralConfig, a column per setting, the defaults when there is none; a subclass
// points TableName at another table (AuditaNET: GeneralConfigSAT).
using System;
using System.Data;
using System.Reflection;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;

namespace GuardataVeltevikCore.EntityObjects
{
    public class CLS_GeneralConfigInfo
    {
        public string IDProyEspirit { get; set; }
        public string ExportNameFormat { get; set; }
        public bool ImportarEspirit { get; set; }
        public bool MostrarImpuestos { get; set; }
        public bool MostrarImpuestosDet { get; set; }
        public bool MostrarImpuestosSum { get; set; }
        public int TipoMigracion { get; set; }
    }
}

namespace GuardataVeltevikCore.BusinessLayer
{
    public class CLS_GeneralConfigBAL
    {
        protected string TableName { get; set; } = "GeneralConfig";

        public CLS_GeneralConfigInfo GetGeneralConfig() => Fill(new CLS_GeneralConfigInfo());

        /// <summary>Sets each setting of the entity from its column in the table's first row.</summary>
        protected T Fill<T>(T info) where T : CLS_GeneralConfigInfo
        {
            DataTable config = SqlHelper.Table(SqlHelper.Open(CONFIG.SystemConnectionString), TableName, "IDProyEspirit", "ExportNameFormat",
                "ImportarEspirit:bool", "MostrarImpuestos:bool", "MostrarImpuestosDet:bool", "MostrarImpuestosSum:bool", "TipoMigracion:int");
            if (config.Rows.Count > 0)
                foreach (PropertyInfo p in typeof(CLS_GeneralConfigInfo).GetProperties())
                    if (config.Rows[0][p.Name] != DBNull.Value)
                        p.SetValue(info, config.Rows[0][p.Name]);
            return info;
        }
    }
}
