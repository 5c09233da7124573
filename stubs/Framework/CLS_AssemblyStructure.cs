// Stand-in for the maker's structure check of an assembly (eBook CLS_AssemblyStructure): registers
// the assembly in the Estuder database's Ensamblados table and creates the tables of its default
// books in the System database, reporting each step in ProgressTable and through ProgressPercent.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    public class CLS_BookStructure
    {
        public string BookName { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public delegate void ProgressPercentEventHandler(int Percent);

    public abstract class CLS_AssemblyStructure
    {
        /// <summary>One row (Paso, Estado) for each step done.</summary>
        public DataTable ProgressTable { get; } = new DataTable("Progress");

        public event ProgressPercentEventHandler ProgressPercent;

        protected CLS_AssemblyStructure()
        {
            ProgressTable.Columns.Add("Paso");
            ProgressTable.Columns.Add("Estado");
        }

        public abstract string GetAssemblyName();
        public abstract string GetAssemblyDescription();
        public abstract System.Drawing.Image GetAssemblyIcon();
        public abstract string GetAssemblyUrl();
        public abstract List<CLS_BookStructure> GetDefaultBookStruct();

        /// <summary>Registers or updates the assembly, creates each default book's table; returns the assembly's Id.</summary>
        public virtual int ExecuteAssemblyBookStructure()
        {
            List<CLS_BookStructure> books = GetDefaultBookStruct() ?? new List<CLS_BookStructure>();
            string name = GetAssemblyName();
            DataSet estuder = SqlHelper.Open(CONFIG.EstuderConnectionString);
            DataTable assemblies = SqlHelper.Table(estuder, "Ensamblados", "Id:int", "Nombre", "Descripcion", "Url", "Fecha:date");
            DataRow row = assemblies.AsEnumerable().FirstOrDefault(r => r["Nombre"].ToString() == name) ?? assemblies.Rows.Add();
            row["Nombre"] = name;
            row["Descripcion"] = GetAssemblyDescription();
            row["Url"] = GetAssemblyUrl();
            row["Fecha"] = DateTime.Now;
            SqlHelper.Save(CONFIG.EstuderConnectionString, estuder);
            Step("Registro del ensamblado " + name, 1, books.Count + 1);

            for (int i = 0; i < books.Count; i++)
            {
                DataSet system = SqlHelper.Open(CONFIG.SystemConnectionString);
                SqlHelper.Table(system, books[i].BookName, "Id:int");
                SqlHelper.Save(CONFIG.SystemConnectionString, system);
                Step("Estructura del libro " + books[i].BookName, i + 2, books.Count + 1);
            }
            return row.Field<int>("Id");
        }

        void Step(string paso, int done, int total)
        {
            ProgressTable.Rows.Add(paso, "Correcto");
            ProgressPercent?.Invoke(done * 90 / total);
        }
    }
}
