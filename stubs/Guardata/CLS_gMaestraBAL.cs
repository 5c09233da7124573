// Stand-in for Guardata's business layer of the vouchers' book (GuardataVeltevikCore, another product
// of the maker). It reads and writes through gMaestraDAL, so AuditaNET's CLS_gMaestraSAT_BAL, which
// hands it the SAT DAL, works on gMaestraSAT with the same code. The tax queries are computed from the
// book's tax rows (<book>Impuestos: ID, Tipo, Impuesto, Tasa, Importe).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GuardataVeltevikCore.DataLayer;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;

namespace GuardataVeltevikCore.BusinessLayer
{
    public class CLS_gMaestraBAL
    {
        protected CLS_gMaestraDAL gMaestraDAL = new CLS_gMaestraDAL();

        public virtual DataTable GetResumenMensual(int Anio, int Mes, bool MostrarCancelados, string Origen)
        {
            return GetResumenMensualByRangeMonths(Anio, Mes, Mes, MostrarCancelados, Origen);
        }

        public virtual DataTable GetResumenMensualByRangeMonths(int Anio, int MesInicial, int MesFinal, bool MostrarCancelados, string Origen)
        {
            Hashtable parametros = new Hashtable();
            parametros.Add("@ANIO", Anio);
            parametros.Add("@MESINICIAL", MesInicial);
            parametros.Add("@MESFINAL", MesFinal);
            parametros.Add("@Cancelados", MostrarCancelados ? 1 : 0);
            parametros.Add("@Origen", string.IsNullOrEmpty(Origen) ? "'Clientes','Proveedores','Recibos de Nómina'" : Origen);
            parametros.Add("@Iniciales", gUsuario.Iniciales);
            return SqlHelper.GetTableFromStoredProcedure("usp_RPT_GUARDATA_RESUMENMENSUALXRANGOMES", parametros, CONFIG.SystemConnectionString, 999);
        }

        public List<CLS_gMaestraInfo> GetEntityObjectsbyMesAño(int Mes, int Anio, bool WithXML, CLS_gMaestraInfo.FieldNames Fields, int Satelite, string Origen)
        {
            return GetEntityObjectsbyRangeMonths(Mes, Mes, Anio, WithXML, Fields, Satelite, Origen);
        }

        /// <summary>Vouchers of the year and months of one origin (given bare or quoted, as 'Clientes').</summary>
        public List<CLS_gMaestraInfo> GetEntityObjectsbyRangeMonths(int MesInicial, int MesFinal, int Anio, bool WithXML, CLS_gMaestraInfo.FieldNames Fields, int Satelite, string Origen)
        {
            string origen = Origen.Trim().Trim('\'');
            return gMaestraDAL.Select(x => x.Año == Anio && x.Mes >= MesInicial && x.Mes <= MesFinal && (x.Origen ?? "").Trim() == origen, Fields, WithXML);
        }

        public CLS_gMaestraInfo GetEntityObject(int ID) => gMaestraDAL.Select(x => x.ID == ID).FirstOrDefault();

        public string GetXML(int ID) => GetEntityObject(ID)?.XML;

        public string GetGenericXML(string uuid) => gMaestraDAL.Select(x => x.uuid == uuid).FirstOrDefault()?.XML;

        public int Save(CLS_gMaestraInfo info, object Impuestos, object Conceptos) => gMaestraDAL.Save(info);

        /// <summary>Writes the voucher's cancellation fields (Cancelado, Informacion, FechaCambioEstatus) to its row.</summary>
        public bool CancelOnSatellite(CLS_gMaestraInfo info, CLS_gMaestraInfo.FieldNames Fields)
        {
            CLS_gMaestraInfo stored = gMaestraDAL.Select(x => x.ID == info.ID, Fields).FirstOrDefault();
            if (stored == null) return false;
            stored.Cancelado = info.Cancelado;
            stored.Informacion = info.Informacion;
            stored.FechaCambioEstatus = info.FechaCambioEstatus == DateTime.MinValue ? DateTime.Now : info.FechaCambioEstatus;
            gMaestraDAL.Save(stored, Fields);
            return true;
        }

        public void DesmarcarPoliza(List<string> IDs)
        {
            foreach (CLS_gMaestraInfo info in gMaestraDAL.Select(x => IDs.Contains(x.ID.ToString())))
            {
                info.PolizaGenerada = false;
                info.FechaGeneracionPoliza = DateTime.MinValue;
                gMaestraDAL.Save(info);
            }
        }

        /// <summary>The format with each {Field} replaced by the voucher's value (e.g. "{RFCEmisor}_{Serie}{Folio}"); the UUID when empty.</summary>
        public string GetMaestraOutputFileName(CLS_gMaestraInfo info, string Format)
        {
            string name = string.IsNullOrEmpty(Format) ? info.uuid : Regex.Replace(Format, @"\{(\w+)\}",
                m => Convert.ToString(typeof(CLS_gMaestraInfo).GetProperty(m.Groups[1].Value)?.GetValue(info)));
            return string.Concat(name.Split(Path.GetInvalidFileNameChars())).Trim();
        }

        public DataTable GetFacturasAndImpuestosbyMesAño(int Mes, int Anio, string Origen) => Impuestos(Mes, Mes, Anio, Origen, false);
        public DataTable GetFacturasAndImpuestosbyMesAñoSum(int Mes, int Anio, string Origen) => Impuestos(Mes, Mes, Anio, Origen, true);
        public DataTable GetFacturasAndImpuestosbyRangeMesAño(int MesInicial, int MesFinal, int Anio, string Origen) => Impuestos(MesInicial, MesFinal, Anio, Origen, false);
        public DataTable GetFacturasAndImpuestosbyMesAñoSumByRangeMonths(int MesInicial, int MesFinal, int Anio, string Origen) => Impuestos(MesInicial, MesFinal, Anio, Origen, true);
        public DataTable GetFacturasAndImpuestosbyMesAño3_3(int Mes, int Anio, string Origen) => Impuestos(Mes, Mes, Anio, Origen, false);
        public DataTable GetFacturasAndImpuestosbyMesAñoSum3_3(int Mes, int Anio, string Origen) => Impuestos(Mes, Mes, Anio, Origen, true);
        public DataTable GetFacturasAndImpuestosbyRangeMesAño3_3(int MesInicial, int MesFinal, int Anio, string Origen) => Impuestos(MesInicial, MesFinal, Anio, Origen, false);
        public DataTable GetFacturasAndImpuestosbyMesAñoSumByRangeMonths3_3(int MesInicial, int MesFinal, int Anio, string Origen) => Impuestos(MesInicial, MesFinal, Anio, Origen, true);

        /// <summary>
        /// ID, IMP (tax name: "IVA Traslado" summed, or with its rate, "IVA Traslado 16%", in detail)
        /// and IMPORTE of the vouchers' tax rows.
        /// </summary>
        DataTable Impuestos(int MesInicial, int MesFinal, int Anio, string Origen, bool Sum)
        {
            HashSet<int> ids = new HashSet<int>(GetEntityObjectsbyRangeMonths(MesInicial, MesFinal, Anio, false, gMaestraDAL.FieldName, 0, Origen).Select(x => x.ID));
            DataTable taxes = SqlHelper.Table(SqlHelper.Open(CONFIG.SystemConnectionString), gMaestraDAL.BookName + "Impuestos", "ID:int", "Tipo", "Impuesto", "Tasa:double", "Importe:double");
            DataTable result = new DataTable("Impuestos");
            result.Columns.Add("ID", typeof(int));
            result.Columns.Add("IMP", typeof(string));
            result.Columns.Add("IMPORTE", typeof(double));
            foreach (var g in taxes.AsEnumerable().Where(r => ids.Contains(r.Field<int>("ID")))
                .GroupBy(r => new { ID = r.Field<int>("ID"), IMP = r["Impuesto"] + " " + r["Tipo"] + (Sum ? "" : " " + Math.Round(r.Field<double>("Tasa") * 100, 4) + "%") }))
                result.Rows.Add(g.Key.ID, g.Key.IMP, g.Sum(r => r.Field<double>("Importe")));
            return result;
        }
    }
}
