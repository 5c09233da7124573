/*
 * Data access for the SAT master book: it names the book, maps its fields to the SAT column names
 * and runs the two monthly summary stored procedures. Both summary methods build a Hashtable of
 * parameters and fill in a default origin list when none is given. They add the logged-in user's
 * initials from the global user object and read a DataTable over the system connection string.
 */
using System.Data;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;
using System.Collections;
using GuardataVeltevikCore.EntityObjects;
using AuditaNETVeltevikCore.EntityObjects;

namespace AuditaNETVeltevikCore.DataLayer
{
    public class CLS_gMaestraSAT_DAL : GuardataVeltevikCore.DataLayer.CLS_gMaestraDAL
    {
        private string HeaderTableName = string.Empty;
        private CLS_gMaestraSATFieldNames fieldname = new CLS_gMaestraSATFieldNames();

        #region Propiedades

        public override string BookName
        {
            get
            {
                return "gMaestraSAT";
            }
        }

        /// <summary>
        /// Returns this instance's CLS_gMaestraSATFieldNames object, so code working through the
        /// base FieldNames type gets the SAT column names.
        /// </summary>
        public override CLS_gMaestraInfo.FieldNames FieldName
        {
            get
            {
                return this.fieldname;
            }
        }
        #endregion

        public DataTable GetResumenMensualByRangeMonths(int Anio, int MesInicial, int MesFinal, bool MostrarCancelados, string Origen)
        {
            Hashtable parametros = new Hashtable();
            // A null or empty origin becomes one string holding three quoted, comma-separated
            // names, sent as a single parameter value; a caller-supplied Origen is passed
            // unchanged.
            if (string.IsNullOrEmpty(Origen))
                Origen = "'Clientes','Proveedores','Recibos de Nómina'";

            parametros.Add("@ANIO", Anio);
            parametros.Add("@MESINICIAL", MesInicial);
            parametros.Add("@MESFINAL", MesFinal);
            // The flag is sent as an int: true becomes 1 and false becomes 0.
            parametros.Add("@Cancelados", MostrarCancelados ? 1 : 0);
            parametros.Add("@Origen", Origen);
            parametros.Add("@Iniciales", LORVAVEX.EVRERA.GLOBAL.gUsuario.Iniciales);
            return SqlHelper.GetTableFromStoredProcedure("usp_RPT_AUDITANET_RESUMENMENSUALXRANGOMES", parametros, LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString, 999);
        }

        public DataTable GetResumenMensual(int Anio, int Mes, bool MostrarCancelados, string Origen)
        {
            Hashtable parametros = new Hashtable();
            if (string.IsNullOrEmpty(Origen))
                Origen = "'Clientes','Proveedores','Recibos de Nómina'";
            
            // These names (@Anio, @Mes) differ from the range method's (@ANIO, @MESINICIAL,
            // @MESFINAL); each set has to match the parameters of the stored procedure its method
            // calls.
            parametros.Add("@Anio", Anio);
            parametros.Add("@Mes", Mes);
            parametros.Add("@Cancelados", MostrarCancelados ? 1 : 0);
            parametros.Add("@Origen", Origen);
            parametros.Add("@Iniciales", LORVAVEX.EVRERA.GLOBAL.gUsuario.Iniciales);
            return SqlHelper.GetTableFromStoredProcedure("usp_RPT_AuditaNet_ResumenMensual", parametros, LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString, 999);
        }
    }
}
