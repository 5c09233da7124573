/*
 * Business layer for the master book that routes its work to the SAT data layer. The constructor
 * installs a CLS_gMaestraSAT_DAL as the inherited DAL. The two monthly summary overrides pass
 * their arguments straight through to that data layer.
 */
using System.Data;
using System.Windows.Forms;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.Clases;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.EVRERA.GLOBAL;
using GuardataVeltevikCore.EntityObjects;
using GuardataVeltevikCore.DataLayer;
using GuardataVeltevikCore.BusinessLayer;
using AuditaNETVeltevikCore.DataLayer;

namespace AuditaNETVeltevikCore.BusinessLayer
{
    public class CLS_gMaestraSAT_BAL : CLS_gMaestraBAL
    {
        public CLS_gMaestraSAT_BAL()
        {
            base.gMaestraDAL = new CLS_gMaestraSAT_DAL();
        }

        /// <summary>
        /// Each call builds its own data-layer instance instead of using base.gMaestraDAL; both
        /// objects report the same fixed BookName.
        /// </summary>
        public override DataTable GetResumenMensualByRangeMonths(int Anio, int MesInicial, int MesFinal, bool MostrarCancelados, string Origen)
        {
            CLS_gMaestraSAT_DAL myDal = new CLS_gMaestraSAT_DAL();
            return myDal.GetResumenMensualByRangeMonths(Anio, MesInicial, MesFinal, MostrarCancelados, Origen);
        }

        public override DataTable GetResumenMensual(int Anio, int Mes, bool MostrarCancelados, string Origen)
        {
            CLS_gMaestraSAT_DAL myDal = new CLS_gMaestraSAT_DAL();
            return myDal.GetResumenMensual(Anio, Mes, MostrarCancelados, Origen);
        }
    }
}
