// Stand-in for Guardata's QR codes of printed vouchers (GuardataVeltevikCore, another product of the
// maker): the SAT verification text of a voucher, kept in table QRCodes (SatId, Id, Texto) of the
// System database while its report renders.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;

namespace GuardataVeltevikCore.BusinessLayer
{
    public class CLS_QRCodeBAL
    {
        static DataTable Codes(DataSet ds) => SqlHelper.Table(ds, "QRCodes", "SatId:int", "Id:int", "Texto");

        /// <summary>Stores the voucher's SAT verification URL (UUID, RFCs, total, last 8 characters of the seal), in place of any it had.</summary>
        public void BuildAndInsertQRCode(int SatId, int Id, double Total, double TipoCambio, string Version, string Sello, string RFCEmisor,
            string RFCReceptor, string UUID, int x)
        {
            string sello = Sello ?? string.Empty;
            string texto = string.Format(CultureInfo.InvariantCulture, "https://verificacfdi.facturaelectronica.sat.gob.mx/default.aspx?id={0}&re={1}&rr={2}&tt={3}&fe={4}",
                UUID, RFCEmisor, RFCReceptor, Total, sello.Substring(Math.Max(0, sello.Length - 8)));
            DataSet ds = SqlHelper.Open(CONFIG.SystemConnectionString);
            Remove(Codes(ds), SatId, new[] { Id });
            Codes(ds).Rows.Add(SatId, Id, texto);
            SqlHelper.Save(CONFIG.SystemConnectionString, ds);
        }

        public void DeleteQRCode(int SatId, int Id) => Delete(SatId, new[] { Id });

        /// <summary>Removes the codes of the vouchers listed, e.g. "15,22,40".</summary>
        public void DeleteQRCode(int SatId, string Ids) =>
            Delete(SatId, Ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim())));

        static void Delete(int satId, IEnumerable<int> ids)
        {
            DataSet ds = SqlHelper.Open(CONFIG.SystemConnectionString);
            Remove(Codes(ds), satId, ids);
            SqlHelper.Save(CONFIG.SystemConnectionString, ds);
        }

        static void Remove(DataTable codes, int satId, IEnumerable<int> ids)
        {
            foreach (DataRow r in codes.AsEnumerable().Where(r => r.Field<int>("SatId") == satId && ids.Contains(r.Field<int>("Id"))).ToList())
                codes.Rows.Remove(r);
        }
    }
}
