// Stand-in for Guardata's log (GuardataVeltevikCore, another product of the maker): a row for each
// event in table Bitacora (Id, Fecha, Usuario, Proceso, Archivo, Ruta, Numero, Estado, Origen,
// Observaciones) of the System database; AuditaNET's log pushes to BitacoraSAT.
using System;
using System.Data;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;

namespace GuardataVeltevikCore.BusinessLayer
{
    public class CLS_BitacoraBAL
    {
        public static void PushBitacora(string Proceso, string Archivo, string Ruta, int Numero, string Estado, string Origen, string Observaciones)
        {
            Push("Bitacora", Proceso, Archivo, Ruta, Numero, Estado, Origen, Observaciones);
        }

        /// <summary>Logs the event, dated now and by the signed-in user, in the table named.</summary>
        protected static void Push(string tableName, string Proceso, string Archivo, string Ruta, int Numero, string Estado, string Origen, string Observaciones)
        {
            DataSet ds = SqlHelper.Open(CONFIG.SystemConnectionString);
            SqlHelper.Table(ds, tableName, "Id:int", "Fecha:date", "Usuario", "Proceso", "Archivo", "Ruta", "Numero:int", "Estado", "Origen", "Observaciones")
                .Rows.Add(null, DateTime.Now, gUsuario.Usuario, Proceso, Archivo, Ruta, Numero, Estado, Origen, Observaciones);
            SqlHelper.Save(CONFIG.SystemConnectionString, ds);
        }
    }
}
