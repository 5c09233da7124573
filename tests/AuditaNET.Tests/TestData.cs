/*
 * Builds a sample project in a new temp folder: a Projects.sys that names project 1, plus empty
 * Estuder, Pass and System XML databases in db/. CreateProject selects the project through the
 * program's NONE option before Fill runs, because Fill writes through the CONFIG connection
 * strings that the selection sets. Fill adds users, permissions, reports, agrupaciones, settings,
 * seals, taxes and statuses for both books, then saves each book's six vouchers through the
 * program's DALs. Vouchers and Uuid rebuild the same sample values so tests can compare against
 * them. Test parallelization is disabled because the current directory, CONFIG and the user are
 * shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AuditaNETVeltevik.Classes;
using AuditaNETVeltevikCore.DataLayer;
using GuardataVeltevikCore.DataLayer;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AuditaNET.Tests
{
    /// <summary>
    /// A project on the database stand-in, made in a temp folder: Projects.sys naming project 1 and its
    /// databases in db/, with vouchers of each origin in gMaestraSAT (AuditaNET) and gMaestra (Guardata).
    /// </summary>
    public static class TestData
    {
        /// <summary>
        /// The period of the sample vouchers. Voucher 6 and the range searches use Month + 1, so
        /// Month must stay below 12.
        /// </summary>
        public const int Year = 2026, Month = 11;
        /// <summary>
        /// Server names the db subfolder of the project folder. The empty User and Password lead to
        /// integrated security.
        /// </summary>
        public const string Projects = "<Projects><Project Id=\"1\" Name=\"Demo\" Server=\"db\" User=\"\" Password=\"\" Estuder=\"Estuder\" Pass=\"Pass\" System=\"System\" IdSerial=\"0\" LicenseObjectId=\"0\" LicenseSerial=\"\" /></Projects>";

        public static string CreateProject(string folder = null, bool withData = true)
        {
            // The N-format Guid gives each call its own folder name.
            folder = folder ?? Path.Combine(Path.GetTempPath(), "auditanet-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "db"));
            File.WriteAllText(Path.Combine(folder, "Projects.sys"), Projects);
            // Each database starts as an empty DataSet saved with its schema, in a file named
            // after the database.
            foreach (string db in new[] { "Estuder", "Pass", "System" })
                new DataSet(db).WriteXml(Path.Combine(folder, "db", db + ".xml"), XmlWriteMode.WriteSchema);
            Select(folder);
            if (withData) Fill();
            return folder;
        }

        /// <summary>Selects project 1 of the folder as the program does: [ProjectId=1] through the menu option.</summary>
        public static void Select(string folder)
        {
            // Projects.sys is found in the current directory. The ADMIN user matches the Usuarios
            // and Permisos rows that Fill writes.
            Environment.CurrentDirectory = folder;
            gUsuario.Usuario = "ADMIN";
            new CLS_MenuOptions("NONE") { ParameterList = new List<string> { "[ProjectId=1]" } }.PerformOption();
        }

        public static void Fill()
        {
            DataSet pass = SqlHelper.Open(CONFIG.PassConnectionString);
            // Columns are given as a name or as name:type. The Id value is left null.
            SqlHelper.Table(pass, "Usuarios", "Id:int", "Usuario", "Iniciales").Rows.Add(null, "ADMIN", "ADM");
            DataTable permisos = SqlHelper.Table(pass, "Permisos", "Usuario", "Programa", "Indice:int", "Permitido:bool");
            // AuditaNET gets permission indices 0–2 and Guardata gets 0–4, which makes eight rows
            // in total.
            for (int i = 0; i < 5; i++)
            {
                if (i < 3) permisos.Rows.Add("ADMIN", "AuditaNET", i, true);
                permisos.Rows.Add("ADMIN", "Guardata", i, true);
            }
            SqlHelper.Save(CONFIG.PassConnectionString, pass);

            DataSet sys = SqlHelper.Open(CONFIG.SystemConnectionString);
            DataTable reportes = SqlHelper.Table(sys, "Reportes", "Id:int", "Nombre", "Descripcion", "Tipo", "SQLStatement", "ActualizarPorChk:bool");
            foreach (string name in new[] { "GetComprobantes", "GetRecibos", "GetComprobantesSAT", "GetRecibosSAT" })
                reportes.Rows.Add(null, name, "Formato " + name, "CrystalReport", "", true);
            // Builds the same tables twice: without a suffix for one book and with the "SAT"
            // suffix for the other.
            foreach (string suffix in new[] { "", "SAT" })
            {
                DataTable agrupaciones = SqlHelper.Table(sys, "Agrupaciones" + suffix, "Id:int", "Nombre", "Origen");
                // The row order must match the AgrupacionId values 1–4 that Vouchers gives: Ventas
                // nacionales 1, exportación 2, Compras 3, Nómina 4.
                agrupaciones.Rows.Add(null, "Ventas nacionales", "Clientes");
                agrupaciones.Rows.Add(null, "Ventas exportación", "Clientes");
                agrupaciones.Rows.Add(null, "Compras", "Proveedores");
                agrupaciones.Rows.Add(null, "Nómina quincenal", "Recibos de Nómina");
                SqlHelper.Table(sys, "GeneralConfig" + suffix, "IDProyEspirit", "ExportNameFormat", "ImportarEspirit:bool", "MostrarImpuestos:bool", "MostrarImpuestosDet:bool", "MostrarImpuestosSum:bool", "TipoMigracion:int")
                    .Rows.Add("0", "{RFCEmisor}_{Serie}{Folio}", false, true, false, true, 0);
                DataTable sellos = SqlHelper.Table(sys, "gComprobante" + suffix, "Id:int", "SelloCFD");
                DataTable impuestos = SqlHelper.Table(sys, (suffix == "" ? "gMaestra" : "gMaestraSAT") + "Impuestos", "ID:int", "Tipo", "Impuesto", "Tasa:double", "Importe:double");
                foreach (CLS_gMaestraInfo v in Vouchers(suffix))
                {
                    // The seal comes from the first eight characters of the uuid, for example
                    // "SELLOA0000000" for a SAT voucher.
                    sellos.Rows.Add(v.ID, "SELLO" + v.uuid.Substring(0, 8));
                    // Only vouchers 1–4 have IVA, so voucher 5 and voucher 6 get no tax row.
                    if (v.Iva > 0) impuestos.Rows.Add(v.ID, "Traslado", "IVA", 0.16, v.Iva);
                }
                // An extra ISR withholding on voucher 4 of 10% of 2000, which is 200.
                impuestos.Rows.Add(4, "Retencion", "ISR", 0.10, 200.0);
            }
            DataTable estatus = SqlHelper.Table(sys, "EstatusSAT", "UUID", "Estatus");
            foreach (string suffix in new[] { "", "SAT" })
            {
                // Only vouchers 1–4 of each book get a status row.
                estatus.Rows.Add(Uuid(suffix, 1), "Vigente");
                estatus.Rows.Add(Uuid(suffix, 2), "Cancelado");
                estatus.Rows.Add(Uuid(suffix, 3), "Vigente");
                estatus.Rows.Add(Uuid(suffix, 4), "Vigente");
            }
            SqlHelper.Save(CONFIG.SystemConnectionString, sys);
            foreach (CLS_gMaestraInfo v in Vouchers("SAT")) new CLS_gMaestraSAT_DAL().Save(v);
            // The attachment's id is set on voucher 4 of the unsuffixed book only, before that
            // voucher is saved.
            int pdf = new CLS_FileAttach().Save(new CLS_FileAttachInfo { AttachDate = DateTime.Today, IdSec = 4, ProgramSec = "GuardataPDF", FileName = "A4.pdf", FileData = Pdf, ContentType = "PDF" });
            foreach (CLS_gMaestraInfo v in Vouchers("")) new CLS_gMaestraDAL().Save(v.ID == 4 ? With(v, x => x.IdPDF = pdf) : v);
        }

        public static readonly byte[] Pdf = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n% factura A4 adjunta\n%%EOF\n");

        /// <summary>
        /// Changes the item in place and returns the same object, so the change can be written
        /// inline in an expression.
        /// </summary>
        public static T With<T>(T item, Action<T> change)
        {
            change(item);
            return item;
        }

        /// <summary>Asserts the stored voucher still holds the sample's value in every field but the changed ones.</summary>
        public static void AssertKeeps(CLS_gMaestraInfo stored, string book, params string[] changed)
        {
            // IDs 1–6 sit at indices 0–5. Each call builds a new list, so the expected voucher has
            // the untouched sample values.
            CLS_gMaestraInfo given = Vouchers(book)[stored.ID - 1];
            // Comparing (name, value) pairs makes a failure name the property that differs.
            foreach (var p in typeof(CLS_gMaestraInfo).GetProperties().Where(p => !changed.Contains(p.Name)))
                Assert.Equal((p.Name, p.GetValue(given)), (p.Name, p.GetValue(stored)));
        }

        /// <summary>
        /// For example, Uuid("SAT", 3) gives "A0000000-0000-4000-8000-000000000003". Only a
        /// one-digit id keeps the last group at twelve characters.
        /// </summary>
        public static string Uuid(string book, int id) => string.Format("{0}0000000-0000-4000-8000-00000000000{1}", book == "SAT" ? "A" : "B", id);

        /// <summary>Clientes 1–3 (3 cancelled, 2 in USD), Proveedores 4, Recibos de Nómina 5, and Clientes 6 a month later.</summary>
        public static List<CLS_gMaestraInfo> Vouchers(string book)
        {
            // The arguments are: book, id, origin, agrupación, type, subtotal, IVA, discount,
            // currency and exchange rate.
            var list = new List<CLS_gMaestraInfo>
            {
                V(book, 1, "Clientes", 1, "ingreso", 1000, 160, 0, "MXN", 1),
                V(book, 2, "Clientes", 2, "ingreso", 100, 16, 0, "USD", 20),
                V(book, 3, "Clientes", 1, "ingreso", 500, 80, 0, "MXN", 1),
                V(book, 4, "Proveedores", 3, "ingreso", 2000, 320, 0, "MXN", 1),
                V(book, 5, "Recibos de Nómina", 4, "egreso", 5500, 0, 500, "MXN", 1),
                V(book, 6, "Clientes", 1, "ingreso", 1000, 0, 0, "MXN", 1),
            };
            // Index 2 is voucher 3, index 3 is voucher 4, and index 5 is voucher 6. Voucher 6
            // moves to the next month.
            list[2].Cancelado = true;
            list[3].uuid += "-2";
            list[5].Mes = Month + 1;
            return list;
        }

        static CLS_gMaestraInfo V(string book, int id, string origen, int agrupacion, string tipo, double subtotal, double iva, double descuento, string moneda, double tipoCambio)
        {
            // Total is subtotal + IVA − discount. For voucher 5 that is 5500 + 0 − 500 = 5000. The
            // day of each date equals the id. Voucher 4 swaps the emitter and receptor RFCs, and
            // only voucher 4 is marked as having a póliza.
            var v = new CLS_gMaestraInfo
            {
                ID = id, Origen = origen, AgrupacionId = agrupacion, TipoComprobante = tipo, Año = Year, Mes = Month,
                Serie = "A", Folio = id.ToString(), uuid = Uuid(book, id), RFCEmisor = id == 4 ? "PRO010101AAA" : "EMP010101AAA",
                RFCReceptor = id == 4 ? "EMP010101AAA" : "CLI010101AAA", RazonSocialEmisor = "Emisor " + id, RazonSocialReceptor = "Receptor " + id,
                Subtotal = subtotal, Iva = iva, Descuento = descuento, Total = subtotal + iva - descuento, Moneda = moneda, TipoDeCambio = tipoCambio,
                VersionCFDI = "4.0", FechaTimbrado = new DateTime(Year, Month, id), FechaFacturacion = new DateTime(Year, Month, id), Informacion = "Documento Válido", IsValid = true,
                TipoNomina = origen == "Recibos de Nómina" ? "O" : null, PolizaGenerada = id == 4,
            };
            // The XML repeats the voucher's own values. Only voucher 1 carries an Addenda.
            v.XML = string.Format("<cfdi:Comprobante xmlns:cfdi=\"http://www.sat.gob.mx/cfd/4\" Version=\"4.0\" Serie=\"A\" Folio=\"{0}\" SubTotal=\"{1}\" Total=\"{2}\">\n  <cfdi:Emisor Rfc=\"{3}\" />\n  <cfdi:Receptor Rfc=\"{4}\" />\n{5}</cfdi:Comprobante>",
                id, subtotal, v.Total, v.RFCEmisor, v.RFCReceptor, id == 1 ? "  <cfdi:Addenda><Pedido Total=\"1\" /></cfdi:Addenda>\n" : "");
            return v;
        }
    }
}
