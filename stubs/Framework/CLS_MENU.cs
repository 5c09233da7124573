// Stand-in for the maker's suite menu and client settings (Estuder CLS_MENU, CLS_MenuInfo,
// CLS_ClientConfiguration): the Estuder database's tables dbDBFILE01 (menu rows) and
// ConfiguracionCliente (Nombre, Valor).
using System.Data;
using System.Linq;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects
{
    public class CLS_MenuInfo
    {
        public int Id { get; set; }
        public string OptionName { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer
{
    public class CLS_MENU
    {
        public int CreateMenuItem(int ParentId, string Caption, string Description, string ProgramCode)
        {
            return AddRow(ParentId, Caption, Description, "MENU", 0, null, null, null, null, ProgramCode);
        }

        public int CreateMenuOption(int ParentId, string Caption, string Description, string OptionType, int OptionId,
            byte[] Icon, string UrlDocumentation, string ProgramCode, string Extra)
        {
            return AddRow(ParentId, Caption, Description, OptionType, OptionId, null, null, Icon, UrlDocumentation, ProgramCode);
        }

        public int CreateMenuOption(int ParentId, string Caption, string Description, string OptionType, string AssemblyPath, string Parameters,
            byte[] Icon, string UrlDocumentation, string ProgramCode, string Extra)
        {
            return AddRow(ParentId, Caption, Description, OptionType, 0, AssemblyPath, Parameters, Icon, UrlDocumentation, ProgramCode);
        }

        /// <summary>A new menu row with the values after its Id, in column order; returns the Id.</summary>
        static int AddRow(params object[] values)
        {
            DataSet ds = SqlHelper.Open(CONFIG.EstuderConnectionString);
            DataTable menu = SqlHelper.Table(ds, "dbDBFILE01", "Id:int", "ParentId:int", "OptionName", "Description", "OptionType", "OptionId:int",
                "ARCHIVO01", "PARAM01", "Icon:bytes", "UrlDocumentation", "ProgramCode");
            DataRow row = menu.Rows.Add(new object[] { null }.Concat(values).ToArray());
            SqlHelper.Save(CONFIG.EstuderConnectionString, ds);
            return row.Field<int>("Id");
        }
    }

    public class CLS_ClientConfiguration
    {
        /// <summary>Stores the file as the suite's background image (key BackgroundImage).</summary>
        public void InstallBackgroundImage(string file)
        {
            DataSet ds = SqlHelper.Open(CONFIG.EstuderConnectionString);
            DataTable settings = SqlHelper.Table(ds, "ConfiguracionCliente", "Nombre", "Valor");
            DataRow row = settings.AsEnumerable().FirstOrDefault(r => r["Nombre"].ToString() == "BackgroundImage") ?? settings.Rows.Add("BackgroundImage");
            row["Valor"] = file;
            SqlHelper.Save(CONFIG.EstuderConnectionString, ds);
        }
    }
}
