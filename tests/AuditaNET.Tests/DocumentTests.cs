/*
 * Tests the screen's document jobs: viewing and downloading XML, viewing, attaching and
 * downloading PDFs, and the print format. Most tests drive the screen through Screen.Run, with a
 * Dialogs object that answers its message boxes, folder and file dialogs. Each test starts from a
 * fresh project and its own download folder. RemoveXml blanks one voucher's XML so that the
 * missing-XML paths are reached. Results are checked in the written files, the recorded messages
 * and the system tables.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AuditaNETVeltevik.Forms;
using AuditaNETVeltevikCore.DataLayer;
using DevExpress.XtraBars;
using GuardataVeltevikCore.DataLayer;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using Xunit;
using static AuditaNET.Tests.TestData;

namespace AuditaNET.Tests
{
    /// <summary>The screen's document jobs: XML, PDFs and the print format.</summary>
    public class DocumentTests
    {
        /// <summary>
        /// A new GUID per test instance keeps each test's downloads apart.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "descargas-" + Guid.NewGuid().ToString("N"));

        public DocumentTests()
        {
            CreateProject();
            Directory.CreateDirectory(folder);
            // Mono's file dialog can't take a typed path while it stands in a missing Desktop folder.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
        }

        static void RemoveXml(int id)
        {
            var dal = new CLS_gMaestraSAT_DAL();
            DataSet ds = SqlHelper.Open(CONFIG.SystemConnectionString);
            // The row is found by the book's ID column name and its XML column is set to DBNull;
            // the data set is then saved back.
            dal.Book(ds).Select().Single(r => (int)r[dal.FieldName.ID] == id)[dal.FieldName.XML] = DBNull.Value;
            SqlHelper.Save(CONFIG.SystemConnectionString, ds);
        }

        static DataTable Table(string name) => SqlHelper.Open(CONFIG.SystemConnectionString).Tables[name];

        [Fact]
        public void ViewXml_ShowsTheOneSelectedVouchersXmlIndented()
        {
            RemoveXml(2);
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                string shown = null;
                dialogs.On<xANV100010>(d => { shown = d.XMLTextBox.Text; d.Close(); });
                f.Select(1);
                f.Press("VerXMLbarButtonItem");
                // Carriage returns are dropped, so the check for the indented line holds whatever
                // the newline is.
                Assert.Contains(">\n  <cfdi:Emisor Rfc=\"EMP010101AAA\" />", shown.Replace("\r", ""));
                // Viewing clears the selection.
                Assert.Equal(0, f.Selector().SelectedCount);

                f.Select(1, 2);
                f.Press("VerXMLbarButtonItem");
                f.Select(2);
                f.Press("VerXMLbarButtonItem");
                // Two selected vouchers give the first message; voucher 2 alone, with its XML
                // removed, gives the second.
                Assert.StartsWith("Solo debe seleccionar un xml para poder visualizarlo.", dialogs.Messages[0]);
                Assert.StartsWith("El registro seleccionado no contiene el XML.", dialogs.Messages[1]);
            }, "1", "[ProjectId=1]");
        }

        [Fact]
        public void OlderScreen_ViewXmlOrReceiptWithoutASelectionSaysSo()
        {
            // The older screen is shown directly. Both buttons, with no selection, give the same
            // message, so it is counted twice.
            using (xANC110010_MISATIX f = new xANC110010_MISATIX())
            using (Dialogs dialogs = new Dialogs())
            {
                f.Show();
                ProgramTests.Field<BarButtonItem>(f, "VerXMLbarButtonItem").PerformClick();
                ProgramTests.Field<BarButtonItem>(f, "VerACBarButtonItem").PerformClick();
                Assert.Equal(2, dialogs.Messages.Count(m => m.StartsWith("Solo debe seleccionar un xml para poder visualizarlo.")));
            }
        }

        [Fact]
        public void DownloadXmls_WritesEachSelectedXmlByTheOutputNameAndReportsTheMissingOne()
        {
            RemoveXml(2);
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                // With Folder set, Dialogs answers the folder dialog with that path and OK.
                dialogs.Folder = folder;
                f.Select(1, 2);
                f.Press("DownloadXMLbarButtonItem");

                string xml = File.ReadAllText(Path.Combine(folder, "EMP010101AAA_A1.xml"));
                Assert.StartsWith("<cfdi:Comprobante", xml);
                // The written file is not indented, unlike the viewed XML.
                Assert.Contains("/><cfdi:Receptor", xml);
                // Voucher 2 has no XML, so no file is written for it and its UUID is named in the
                // one message.
                Assert.False(File.Exists(Path.Combine(folder, "EMP010101AAA_A2.xml")));
                Assert.StartsWith(string.Format("La factura con UUID [{0}] no contiene XML.", Uuid("SAT", 2)), dialogs.Messages.Single());
            }, "1", "[ProjectId=1]");
        }

        [Fact]
        public void ViewOrAttachPdf_AttachesAChosenPdfThenWritesItForTheSystemToOpen()
        {
            string chosen = Path.Combine(folder, "elegido.pdf");
            File.WriteAllBytes(chosen, Pdf);
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                // The Yes answer to the question opens a file dialog, where Dialogs types this
                // path and presses open.
                dialogs.File = chosen;
                f.Select(2);
                f.Press("VerPDFBarButtonItem");
                Assert.Equal("Este documento no tiene un PDF adjunto, ¿desea agregar uno?", dialogs.Messages.Single());
                CLS_gMaestraInfo stored = new CLS_gMaestraDAL().Select(x => x.ID == 2).Single();
                // The attachment takes the voucher's own name, not the chosen file's.
                Assert.Equal("A2.pdf", new CLS_FileAttach().GetFileAttach(stored.IdPDF, true).FileName);
                AssertKeeps(stored, "", "IdPDF");

                string temp = Path.Combine(Application.StartupPath, "Temp", "A2.pdf");
                // The temp copy is removed first, so the second press must write it again from the
                // stored attachment.
                File.Delete(temp);
                f.Select(2);
                f.Press("VerPDFBarButtonItem");
                Assert.Equal(Pdf, File.ReadAllBytes(temp));
            }, "0", "[ProjectId=1]");
        }

        [Fact]
        public void DownloadPdfs_RendersTheReportOfEachOriginOrCopiesTheStoredPdf()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                dialogs.Folder = folder;
                f.Select(1);
                f.Press("DownLoadPDFbarButtonItem");
                f.Choose(5);
                f.Select(5);
                f.Press("DownLoadPDFbarButtonItem");
                // Each origin runs its own report with the voucher's id, and no QR codes are
                // stored.
                Assert.Contains("(Reporte: 3.rpt) Tj T* (@gMaestraIds = 1) Tj", File.ReadAllText(Path.Combine(folder, "EMP010101AAA_A1.PDF")));
                Assert.Contains("(Reporte: 4.rpt) Tj T* (@gMaestraIds = 5) Tj", File.ReadAllText(Path.Combine(folder, "EMP010101AAA_A5.PDF")));
                Assert.Equal(0, Table("QRCodes").Rows.Count);
            }, "1", "[ProjectId=1]");

            // A second run, started with "0", copies the stored PDF byte for byte and logs the
            // download.
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                dialogs.Folder = folder;
                f.Choose(3);
                f.Select(4);
                f.Press("DownLoadPDFbarButtonItem");
                Assert.Equal(Pdf, File.ReadAllBytes(Path.Combine(folder, "PRO010101AAA_A4.PDF")));
                Assert.Equal("Descargas de PDF", Table("Bitacora").Rows[0]["Proceso"]);
            }, "0", "[ProjectId=1]");
        }

        [Fact]
        public void PrintFormat_RunsTheOriginsReportOnceForAllSelectedIds()
        {
            Screen.Run((f, dialogs) =>
            {
                f.Search(Year, Month);
                f.Select(2, 1);
                f.Press("VerPrintFormatBarButtonItem");
                Form report = Application.OpenForms.Cast<Form>().Single(x => x.Text == "GetComprobantesSAT");
                // The ids come in the order selected, 2 then 1, since the selector keeps selection
                // order.
                Assert.Equal("Parámetro 1: 2,1", report.Controls[0].Text);
                Assert.Equal(0, Table("QRCodes").Rows.Count);
                report.Close();

                DataSet sys = SqlHelper.Open(CONFIG.SystemConnectionString);
                // Removing the report's row makes the next press find no report.
                sys.Tables["Reportes"].Select("Nombre='GetComprobantesSAT'")[0].Delete();
                SqlHelper.Save(CONFIG.SystemConnectionString, sys);
                f.Select(1);
                f.Press("VerPrintFormatBarButtonItem");
                Assert.StartsWith("No se ha encontrado el reporte.", dialogs.Messages.Single());
            }, "1", "[ProjectId=1]");
        }
    }
}
