/*
 * Runs the ribbon buttons and grid-view events of a form that lists CLS_gMaestraInfo rows in a
 * DevExpress grid, and acts on the rows ticked in TempGridCheckMarkSelection. The print, PDF and
 * download handlers read the ticked rows and fetch related data through business-layer objects
 * held in CurrentSettings. They then run reports, open attachments or write files; the print and
 * PDF-export paths insert QR-code rows before the report and delete them afterwards. The five
 * long-running handlers share bEnableEvents as a busy flag: it is cleared on entry and restored in
 * finally, so a click that arrives while one of them runs is ignored. Grid handlers format amount
 * columns, fill the unbound tax columns from dtFacturasImpuestos, tint cancelled rows and save the
 * layout after each change, and two helpers look up a project's connection data through the
 * license service.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraSplashScreen;
using LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using AuditaNETVeltevikCore.BusinessLayer;
using AuditaNETVeltevikCore.EntityObjects;
using GuardataVeltevikCore.BusinessLayer;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.MINETRA.WinForms.Common;
using LORVAVEX.MINETRA.WinForms.Common.Classes;
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace AuditaNETVeltevik.Forms
{
    /// <summary>
    /// Administrar facturas que contiene archivos XML y que tengan la versión 3.3
    /// </summary>
    public partial class xANC110012 : eBookGeneralRibbonForm
    {
        #region eventos

        /// <summary>
        /// Prints every ticked row with a single report run. The first ticked row's Origen picks
        /// the report. A QR row is inserted for each ticked row that has a comprobante record, and
        /// all ids go to the report as one comma-separated string.
        /// </summary>
        private void VerPrintFormatBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // When another handler holds the busy flag, the click returns at once without any
            // message.
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    // With no selection object or nothing ticked, the handler ends silently and no
                    // report is run.
                    if (TempGridCheckMarkSelection != null)
                        if (TempGridCheckMarkSelection.SelectedCount > 0)
                        {
                            // Only the first ticked row decides the report, so a selection that
                            // mixes payroll receipts with other rows is printed with that one
                            // report.
                            CLS_gMaestraInfo oCLS_gMaestraInfo = TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;

                            CLS_ReportBAL oCLS_ReportBAL = new CLS_ReportBAL();
                            // string.Equals here is an ordinal, case-sensitive compare after
                            // trimming, so the Origen text must match exactly, accent included, to
                            // pick the payroll report.
                            if (string.Equals(oCLS_gMaestraInfo.Origen.Trim(), "Recibos de Nómina"))
                                this.ReportInfo = oCLS_ReportBAL.GetReport(CurrentSettings.ReportNamegRecibos);
                            else
                                this.ReportInfo = oCLS_ReportBAL.GetReport(CurrentSettings.ReportNamegComprobante);
                            // ReportInfo is a form member, so the report found here stays assigned
                            // after the handler returns.
                            if (ReportInfo == null)
                                throw new Exception("No se ha encontrado el reporte.");

                            // results is the parameter list for PerformReport; after the loop it
                            // holds a single element, the whole id list as one string.
                            ArrayList results = new ArrayList();
                            string gMaestraIds = string.Empty;
                            CLS_QRCodeBAL oCLS_QRCodeBAL = new CLS_QRCodeBAL();
                            CLS_gComprobanteInfo oCLS_gComprobanteInfo;
                            // The insert in the loop and the delete after the report must use the
                            // same id: 99 when the current satellite is AuditaNET, 98 otherwise.
                            int SatId = (this.CurrentSatellite == SatelliteType.AuditaNET) ? 99 : 98;
                            for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                            {
                                oCLS_gMaestraInfo = TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;
                                // The first id starts the list and each later one is appended
                                // after a comma; for ids 5, 8 and 12 the string grows as "5",
                                // "5,8", "5,8,12".
                                if (string.IsNullOrEmpty(gMaestraIds))
                                    gMaestraIds = oCLS_gMaestraInfo.ID.ToString();
                                else
                                    gMaestraIds = string.Format("{0},{1}", gMaestraIds, oCLS_gMaestraInfo.ID);

                                // A row with no comprobante record gets no QR row but its id is
                                // still in the list passed to the report.
                                oCLS_gComprobanteInfo = this.CurrentSettings.ComprobanteBAL.GetEntityObject(oCLS_gMaestraInfo.ID);
                                if (oCLS_gComprobanteInfo != null)
                                    oCLS_QRCodeBAL.BuildAndInsertQRCode(SatId, oCLS_gMaestraInfo.ID, oCLS_gMaestraInfo.Total, oCLS_gMaestraInfo.TipoDeCambio, oCLS_gMaestraInfo.VersionCFDI, oCLS_gComprobanteInfo.SelloCFD, oCLS_gMaestraInfo.RFCEmisor, oCLS_gMaestraInfo.RFCReceptor, oCLS_gMaestraInfo.uuid, 2);
                            }
                            results.Add(gMaestraIds);

                            CLS_Report oCLS_Report = new CLS_Report();
                            // The QR rows inserted in the loop above are only needed while the
                            // report renders, so they are removed by the same satellite id and the
                            // full comma-separated id list once PerformReport returns or throws.
                            try { oCLS_Report.PerformReport(this.ReportInfo.Id, results, 0); }
                            finally { oCLS_QRCodeBAL.DeleteQRCode(SatId, gMaestraIds); }
                            // The ticks are cleared only after the report ran without error; when
                            // an exception occurs they stay set so the user can retry.
                            TempGridCheckMarkSelection.ClearSelection();
                        }
                }
                catch (Exception ex)
                {
                    // Every error, including the missing-report case, is shown with its stack
                    // trace, and the handler then falls through to finally.
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                finally
                {
                    // Restoring the flag in finally keeps an exception from leaving every later
                    // click ignored.
                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Works on exactly one ticked row. When the row has a stored PDF, the handler opens a
        /// temporary copy with the shell; otherwise it offers to attach a PDF picked by the user
        /// and links its new attachment id to the row.
        /// </summary>
        private void VerPDFBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    // The three checks give separate messages for no selection object, no ticks
                    // and more than one tick; each is thrown to the catch below, which shows it.
                    if (TempGridCheckMarkSelection == null)
                        throw new Exception("Debe seleccionar al menos un comprobante");
                    if (TempGridCheckMarkSelection.SelectedCount == 0)
                        throw new Exception("Debe seleccionar al menos un comprobante");
                    if (TempGridCheckMarkSelection.SelectedCount != 1)
                        throw new Exception("Solamente se puede seleccionar un comprobante");
                    CLS_gMaestraInfo oCLS_gMaestraInfo = TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;
                    if (oCLS_gMaestraInfo == null)
                        throw new Exception("El comprobante no existe");

                    // IdPDF above zero links the row to an attachment record; zero or below means
                    // no PDF is attached and the prompt to add one follows.
                    if (oCLS_gMaestraInfo.IdPDF > 0)
                    {
                        CLS_FileAttach boFile = new CLS_FileAttach();
                        CLS_FileAttachInfo entoFile = boFile.GetFileAttach(oCLS_gMaestraInfo.IdPDF, true);
                        if (entoFile == null)
                            throw new Exception("No se puede obtener el archivo adjunto");

                        // The copy goes into a Temp folder under the application's startup
                        // directory, which is created on first use, and keeps the attachment's
                        // stored file name.
                        string tempPath = Path.Combine(Application.StartupPath, "Temp");
                        if (!Directory.Exists(tempPath))
                            Directory.CreateDirectory(tempPath);
                        string fileName = Path.Combine(tempPath, entoFile.FileName);
                        LORVAVEX.EVRERA.BusinessLayer.CLS_FileAccess.WriteFile(fileName, entoFile.FileData);

                        // Only the file path is set, so the file opens through its shell
                        // association. The handler blocks the UI thread until that process exits.
                        using (Process processToWatch = new Process())
                        {
                            processToWatch.StartInfo.FileName = fileName;
                            processToWatch.Start();
                            // When the shell hands the file to a viewer that is already running,
                            // no process is associated and WaitForExit throws; the empty catch
                            // lets the cleanup go on.
                            try { processToWatch.WaitForExit(); }
                            catch { }
                            // The extra three seconds give the viewer time to release the file
                            // before the delete below is tried.
                            Thread.Sleep(3000);
                        }
                        // A failed delete, for example while the file is still open, is ignored
                        // and the copy stays in Temp.
                        try { File.Delete(fileName); }
                        catch { }
                    }
                    else
                    {
                        // Answering No leaves the row and its attachments unchanged.
                        if (MessageBox.Show("Este documento no tiene un PDF adjunto, ¿desea agregar uno?", "Información", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                        {
                            OpenFileDialog dlg = new OpenFileDialog();
                            dlg.Filter = "Pdf files (*.pdf)|*.pdf";
                            dlg.RestoreDirectory = true;
                            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                CLS_FileAttachInfo InfoAgrega = new CLS_FileAttachInfo();
                                // The save uses an object whose ConnectionString is set to the
                                // system connection string, while the read path above uses a
                                // default-constructed CLS_FileAttach.
                                CLS_FileAttach oConnFile = new CLS_FileAttach() { ConnectionString = LORVAVEX.EVRERA.GLOBAL.CONFIG.SystemConnectionString };
                                InfoAgrega.AttachDate = DateTime.Today;
                                InfoAgrega.IdSec = oCLS_gMaestraInfo.ID;
                                InfoAgrega.ProgramSec = "GuardataPDF";
                                // The stored name is Serie followed directly by Folio, whatever
                                // the picked file was called; Serie "A" and Folio "123" give
                                // "A123.pdf".
                                InfoAgrega.FileName = String.Format("{0}{1}.pdf", oCLS_gMaestraInfo.Serie, oCLS_gMaestraInfo.Folio);
                                // The whole picked file is read into memory and stored as the
                                // attachment's data.
                                InfoAgrega.FileData = File.ReadAllBytes(dlg.FileName);
                                InfoAgrega.ContentType = "PDF";
                                // Save returns the new attachment id. It is copied onto the row
                                // and the row is saved, so the next click on this row opens the
                                // file instead of prompting again.
                                int IdAttach = oConnFile.Save(InfoAgrega);

                                oCLS_gMaestraInfo.IdPDF = IdAttach;
                                CurrentSettings.m_gMaestraBAL.Save(oCLS_gMaestraInfo, null, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Validation messages and real failures share this box, each followed by its
                    // stack trace.
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                finally
                {
                    // This runs even after the error path, also when no selection object exists.
                    TempGridCheckMarkSelection?.ClearSelection();
                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                }
            }
        }



        /// <summary>
        /// Writes the XML of each ticked row, fetched by UUID, into a folder the user picks, with
        /// one file per row named by the configured output format. A failure on one row does not
        /// stop the others; all failures are reported together at the end.
        /// </summary>
        private void DownloadXMLbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    string pErrores = "";

                    if (TempGridCheckMarkSelection != null)
                        if (TempGridCheckMarkSelection.SelectedCount > 0)
                        {
                            // The wait form is shown before the folder dialog and stays up while
                            // the dialog is open; finally closes it on every path, cancel
                            // included.
                            if (!this.splashScreenManager1.IsSplashFormVisible)
                                this.splashScreenManager1.ShowWaitForm();
                            this.splashScreenManager1.SetWaitFormDescription("Iniciando la exportacion...");

                            string RutaDescarga = "";
                            FolderBrowserDialog RutaDescargaDialog = new FolderBrowserDialog();
                            // For one configured license serial the dialog starts at the user
                            // profile folder; for any other it keeps its default root.
                            if (LORVAVEX.EVRERA.GLOBAL.CONFIG.LicenseSerial == "AAAA-BBBB-CCC0-0000")
                                RutaDescargaDialog.RootFolder = Environment.SpecialFolder.UserProfile;
                            // The dialog result is not read; a cancel leaves SelectedPath empty,
                            // which the test below treats as nothing to download.
                            RutaDescargaDialog.ShowDialog();
                            RutaDescarga = RutaDescargaDialog.SelectedPath;

                            if (!string.IsNullOrEmpty(RutaDescarga))
                            {
                                for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                                {
                                    CLS_gMaestraInfo entoMaestra = TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;
                                    if (entoMaestra != null)
                                    {
                                        try
                                        {
                                            // The counter is shown one-based, for example "1 de N"
                                            // for the first file.
                                            this.splashScreenManager1.SetWaitFormCaption(string.Format("Exportando [{0} de {1}]", i + 1, TempGridCheckMarkSelection.SelectedCount));
                                            this.splashScreenManager1.SetWaitFormDescription(string.Format("Exportando [{0}] ...", entoMaestra.uuid));

                                            // The XML text is fetched by the row's uuid through
                                            // the gMaestra business object.
                                            string originalString = CurrentSettings.m_gMaestraBAL.GetGenericXML(entoMaestra.uuid);
                                            // Whitespace that sits only between a closing ">" and
                                            // the next "<" is removed, so "<a>", a newline, two
                                            // spaces and "<b/>" become "<a><b/>"; text inside
                                            // elements keeps its spaces.
                                            originalString = Regex.Replace(originalString, ">\\s+<", "><", RegexOptions.None);

                                            // The name is GetMaestraOutputFileName with the
                                            // configured format plus ".xml". The writer overwrites
                                            // an existing file, so two rows that map to one name
                                            // leave only the later row's XML.
                                            using (StreamWriter sw = new StreamWriter(Path.Combine(RutaDescarga, String.Format("{0}.xml", CurrentSettings.m_gMaestraBAL.GetMaestraOutputFileName(entoMaestra, CurrentSettings.OutputNameFormat)))))
                                            {
                                                sw.Write(originalString);
                                                sw.Close();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Each failure is added to pErrores, so after the loop
                                            // every failing invoice is reported. The other files
                                            // are still written.
                                            pErrores += string.Format("La factura con UUID [{0}] no contiene XML. Algunas veces el SAT no devuelve el XML de las facturas. Favor de revisar en el portal de contribuyente del SAT. {1} {2}{3}", entoMaestra.uuid, ex.Message, ex.StackTrace, Environment.NewLine);
                                        }
                                    }
                                }

                                // Throwing the collected text sends it to the catch, which shows
                                // it, and skips the success message; the files that were written
                                // stay on disk.
                                if (!string.IsNullOrEmpty(pErrores))
                                    throw new Exception(pErrores);

                                // The wait form is closed before the success message box so it
                                // does not stay on top of it.
                                if (this.splashScreenManager1.IsSplashFormVisible)
                                    this.splashScreenManager1.CloseWaitForm();

                                MessageBox.Show("Archivos descargados correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                }
                catch (Exception ex)
                {
                    // Here only the message is shown, without the stack trace, so the per-UUID
                    // list stays readable.
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    // In this handler the ticks are cleared on every path, success or error.
                    TempGridCheckMarkSelection?.ClearSelection();
                    if (this.splashScreenManager1.IsSplashFormVisible)
                        this.splashScreenManager1.CloseWaitForm();
                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Exports one PDF per ticked row into a chosen folder. A stored attachment is copied as it
        /// is; otherwise a Crystal Reports document is exported for that row's id. Both report
        /// documents are loaded once before the loop and reused for every row.
        /// </summary>
        private void DownLoadPDFbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor.Current = Cursors.WaitCursor;
                // Declared outside the try so that finally can dispose whichever documents were
                // loaded when an exception interrupts the work.
                CrystalDecisions.CrystalReports.Engine.ReportDocument oRptNomina = null, oRptComprobante = null;
                try
                {
                    string pErrores = "";
                    if (TempGridCheckMarkSelection != null)
                        if (TempGridCheckMarkSelection.SelectedCount > 0)
                        {
                            string RutaDescarga = "";
                            FolderBrowserDialog RutaDescargaDialog = new FolderBrowserDialog();
                            // A cancel leaves SelectedPath empty, and the test below then ends the
                            // handler without showing the wait form.
                            RutaDescargaDialog.ShowDialog();
                            RutaDescarga = RutaDescargaDialog.SelectedPath;

                            if (!string.IsNullOrEmpty(RutaDescarga))
                            {
                                if (!this.splashScreenManager1.IsSplashFormVisible)
                                {
                                    this.splashScreenManager1.ShowWaitForm();
                                    this.splashScreenManager1.SetWaitFormCaption("Exportando PDF");
                                    this.splashScreenManager1.SetWaitFormDescription("...");
                                }

                                CLS_ReportBAL oCLS_ReportBAL = new CLS_ReportBAL();
                                CLS_ReportInfo oCLS_ReportInfoComprobante = oCLS_ReportBAL.GetReport(CurrentSettings.ReportNamegComprobante);
                                CLS_ReportInfo oCLS_ReportInfoRecibosNomina = oCLS_ReportBAL.GetReport(CurrentSettings.ReportNamegRecibos);
                                // Both .rpt paths are resolved under the RPT folder of the startup
                                // directory, from report ids looked up by the names in
                                // CurrentSettings. Both are loaded even when every ticked row has
                                // its own PDF attachment.
                                string rptPathNomina = oCLS_ReportBAL.GetRPTFilePath(Path.Combine(Application.StartupPath, "RPT"), oCLS_ReportInfoRecibosNomina.Id);
                                string rptPathComprobante = oCLS_ReportBAL.GetRPTFilePath(Path.Combine(Application.StartupPath, "RPT"), oCLS_ReportInfoComprobante.Id);
                                oRptNomina = CLS_Report.LoadRPT(rptPathNomina, null);
                                oRptComprobante = CLS_Report.LoadRPT(rptPathComprobante, null);

                                // Same satellite id rule as the print handler: 99 for AuditaNET,
                                // 98 otherwise.
                                int SatId = (this.CurrentSatellite == SatelliteType.AuditaNET) ? 99 : 98;

                                for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                                {
                                    this.splashScreenManager1.SetWaitFormDescription(string.Format("{0} de {1}", (i + 1), TempGridCheckMarkSelection.SelectedCount));
                                    CLS_gMaestraInfo entoMaestra = TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;
                                    // The PDF name follows the same output-name format as the XML
                                    // download, with ".PDF" appended.
                                    string PDFFileName = string.Format("{0}.PDF", CurrentSettings.m_gMaestraBAL.GetMaestraOutputFileName(entoMaestra, CurrentSettings.OutputNameFormat));
                                    string PDFFileNameFinalPath = Path.Combine(RutaDescarga, PDFFileName);

                                    CLS_QRCodeBAL oCLS_QRCodeBAL = new CLS_QRCodeBAL();
                                    CLS_gComprobanteInfo oCLS_gComprobanteInfo = CurrentSettings.ComprobanteBAL.GetEntityObject(entoMaestra.ID);
                                    // The QR row is inserted before either branch runs and removed
                                    // at the end of the same iteration, so it exists only while
                                    // that row's PDF is produced.
                                    if (oCLS_gComprobanteInfo != null)
                                        oCLS_QRCodeBAL.BuildAndInsertQRCode(SatId, entoMaestra.ID, entoMaestra.Total, entoMaestra.TipoDeCambio, entoMaestra.VersionCFDI, oCLS_gComprobanteInfo.SelloCFD, entoMaestra.RFCEmisor, entoMaestra.RFCReceptor, entoMaestra.uuid, 2);

                                    if (entoMaestra.IdPDF > 0)
                                    {
                                        CLS_FileAttach boFiles = new CLS_FileAttach();
                                        CLS_FileAttachInfo entoFiles = boFiles.GetFileAttach(entoMaestra.IdPDF, true);
                                        // An attachment that can't be read or has Id zero is
                                        // skipped: no file is written and nothing is added to the
                                        // error text for that row.
                                        if (entoFiles != null)
                                            if (entoFiles.Id > 0)
                                            {
                                                LORVAVEX.EVRERA.BusinessLayer.CLS_FileAccess.WriteFile(PDFFileNameFinalPath, entoFiles.FileData);
                                                // A log entry is pushed only on this attachment
                                                // branch, not for PDFs exported from a report.
                                                CLS_BitacoraBAL.PushBitacora("Descargas de PDF", String.Format("{0}{1}.xml", entoMaestra.Serie, entoMaestra.Folio), "", 0, "Descarga OK", entoMaestra.TipoComprobante, "");
                                            }
                                    }
                                    else
                                    {
                                        CrystalDecisions.CrystalReports.Engine.ReportDocument oReportToUse = null;
                                        // Unlike the print handler, the report is chosen per row
                                        // here, so mixed selections use the matching report for
                                        // each row.
                                        if (string.Equals(entoMaestra.Origen.Trim(), "Recibos de Nómina"))
                                            oReportToUse = oRptNomina;
                                        else
                                            oReportToUse = oRptComprobante;

                                        // Because one document is reused, its parameter is
                                        // overwritten on each row before export; the single id
                                        // goes as text, in the same form the print handler uses
                                        // for an id list.
                                        oReportToUse.SetParameterValue("@gMaestraIds", entoMaestra.ID.ToString());
                                        oReportToUse.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, PDFFileNameFinalPath);
                                    }
                                    // This call passes the single row id, whereas the print
                                    // handler passes the comma-separated list.
                                    oCLS_QRCodeBAL.DeleteQRCode(SatId, entoMaestra.ID);
                                }

                                // The report documents are closed here on the success path; when
                                // the loop throws, finally disposes them.
                                oRptNomina.Close();
                                oRptNomina.Dispose();
                                // Setting the fields to null stops the finally block from
                                // disposing these documents a second time.
                                oRptNomina = null;
                                oRptComprobante.Close();
                                oRptComprobante.Dispose();
                                oRptComprobante = null;

                                if (this.splashScreenManager1.IsSplashFormVisible)
                                {
                                    this.splashScreenManager1.CloseWaitForm();
                                }

                                if (!string.IsNullOrEmpty(pErrores))
                                    throw new Exception(pErrores);

                                MessageBox.Show("Archivos descargados correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                finally
                {
                    TempGridCheckMarkSelection?.ClearSelection();
                    // Only documents still referenced here are disposed, which happens when an
                    // exception left the loop early.
                    oRptNomina?.Dispose();
                    oRptComprobante?.Dispose();
                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                    // The wait form is closed last, after the flag and cursor are restored.
                    if (this.splashScreenManager1.IsSplashFormVisible)
                    {
                        this.splashScreenManager1.CloseWaitForm();
                    }
                }
            }
        }

        /// <summary>
        /// Writes each ticked row's cancellation acknowledgement (AcuseCancelado) as an XML file
        /// into a chosen folder. Each success is logged and each failure is collected for one
        /// message at the end.
        /// </summary>
        private void DescargarACBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    string pErrores = "";

                    if (TempGridCheckMarkSelection != null)
                        if (TempGridCheckMarkSelection.SelectedCount > 0)
                        {
                            string RutaDescarga = "";
                            FolderBrowserDialog RutaDescargaDialog = new FolderBrowserDialog();
                            // As in the other download handlers, a cancel leaves the path empty
                            // and nothing is written.
                            RutaDescargaDialog.ShowDialog();
                            RutaDescarga = RutaDescargaDialog.SelectedPath;

                            if (!string.IsNullOrEmpty(RutaDescarga))
                            {
                                for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                                {
                                    CLS_gMaestraInfo entoMaestra = TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;
                                    if (entoMaestra != null)
                                    {
                                        try
                                        {
                                            // The acknowledgement is copied into the row object's
                                            // XML property, so the object behind the grid row is
                                            // changed in memory. When AcuseCancelado is null, Trim
                                            // throws and the row goes to the error list.
                                            entoMaestra.XML = entoMaestra.AcuseCancelado;
                                            string originalString = entoMaestra.XML.Trim();
                                            // Same whitespace trim between tags as in the XML
                                            // download.
                                            originalString = Regex.Replace(originalString, ">\\s+<", "><", RegexOptions.None);
                                            // The writer is closed also when the write fails.
                                            using (StreamWriter sw = new StreamWriter(Path.Combine(RutaDescarga, String.Format("{0}.xml", CurrentSettings.m_gMaestraBAL.GetMaestraOutputFileName(entoMaestra, CurrentSettings.OutputNameFormat)))))
                                                sw.Write(originalString);

                                            // The log entry is pushed only after the write
                                            // succeeded, with the file named Serie-Folio.
                                            CLS_Bitacora_BAL.pushBitacoraSAT("Descargas de XML", String.Format("{0}-{1}.xml", entoMaestra.Serie, entoMaestra.Folio), "", 0, "Descarga OK", entoMaestra.Origen, "");
                                        }
                                        catch (Exception ex)
                                        {
                                            // As with the XML download, every failing UUID is kept
                                            // in the message, with the error's detail.
                                            pErrores += string.Format("La factura con UUID [{0}] no contiene Acuse de Cancelación. {1}{2}", entoMaestra.uuid, ex.Message, Environment.NewLine);
                                        }
                                    }
                                }

                                // Throwing the collected text shows it in the catch and skips the
                                // success message.
                                if (!string.IsNullOrEmpty(pErrores))
                                    throw new Exception(pErrores);

                                MessageBox.Show("Archivos descargados correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                finally
                {
                    // Unlike the other download handlers, the ticks are not cleared here, so the
                    // same rows stay selected after the run.
                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                }
            }
        }

        private void ExpandbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Affects only group rows; it has no visible effect when the view is not grouped.
            ImportGrid1View.ExpandAllGroups();
        }

        private void ColapsebarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            ImportGrid1View.CollapseAllGroups();
        }

        private void FilterbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Each click flips the auto-filter row, so two clicks bring the view back to its first
            // state.
            ImportGrid1View.OptionsView.ShowAutoFilterRow = !ImportGrid1View.OptionsView.ShowAutoFilterRow;
        }

        private void SearchbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // One button both shows and hides the find panel, depending on its current visibility.
            if (ImportGrid1View.IsFindPanelVisible)
            {
                ImportGrid1View.HideFindPanel();
            }
            else
            {
                ImportGrid1View.ShowFindPanel();
            }
        }

        private void ExportExcelbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Exports the grid control ImportGrid2Control1 to an Excel file and opens it.
            CLS_Excel.ExportAndOpenExcelFile(ImportGrid2Control1);
        }

        private void PrintPreviewbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Opens the DevExpress print preview of the grid view as it is currently filtered and
            // grouped.
            ImportGrid1View.ShowPrintPreview();
        }

        /// <summary>
        /// Builds an en-US currency text for every cell but uses it only for the four amount
        /// columns. For example 1234.5 shows as "$1,234.50" and -1234.5 as "($ 1,234.50)".
        /// </summary>
        private void ImportGrid1View_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
            // The culture's NumberFormat is cloned so that the negative pattern can be changed on
            // a writable copy.
            System.Globalization.NumberFormatInfo nf = (System.Globalization.NumberFormatInfo)ci.NumberFormat.Clone();
            // Pattern 14 writes negatives in parentheses with a space after the symbol, as in "($
            // 1,234.50)".
            nf.CurrencyNegativePattern = 14;
            string textoMoneda = string.Format(nf, "{0:c2}", e.Value);

            // The field names are compared exactly and case-sensitively; any other column keeps
            // its default display text.
            if (e.Column.FieldName == "Total" || e.Column.FieldName == "Subtotal" || e.Column.FieldName == "Iva" || e.Column.FieldName == "Descuento")
                e.DisplayText = textoMoneda;
        }

        /// <summary>
        /// Supplies the values of the unbound tax columns named in columnasNuevas. Each value comes
        /// from dtFacturasImpuestos, matched on the row's ID and the column's field name in IMP.
        /// </summary>
        private void ImportGrid1View_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            if (columnasNuevas.Contains(e.Column.FieldName))
            {
                // Only reads are handled; values typed into these columns are not written back.
                if (e.IsGetData)
                {
                    CLS_gMaestraInfo entoGMaestraInfo = (CLS_gMaestraInfo)e.Row;
                    if (entoGMaestraInfo != null)
                    {
                        if (dtFacturasImpuestos != null)
                            if (dtFacturasImpuestos.Rows.Count > 0)
                            {
                                // The filter is built as text: ID 42 in a column named IVA gives
                                // "ID=42 AND IMP='IVA'".
                                DataRow[] drsResult = dtFacturasImpuestos.Select(string.Format("ID={0} AND IMP='{1}'", entoGMaestraInfo.ID, e.Column.FieldName.Trim()));
                                // Only the first match is used; with no match e.Value stays unset
                                // and the cell shows empty.
                                if (drsResult.Length > 0)
                                {
                                    // IMPORTE goes through its string form and is parsed with the
                                    // current culture before ToCurrency formats it for this row.
                                    double pResultado = System.Convert.ToDouble(drsResult[0]["IMPORTE"].ToString());

                                    e.Value = ToCurrency(pResultado, entoGMaestraInfo);
                                }
                            }
                    }
                }
            }
        }

        private void ImportGrid1View_RowStyle(object sender, RowStyleEventArgs e)
        {
            // Negative handles belong to group and other special rows, which keep their default
            // look.
            if (e.RowHandle >= 0)
            {
                // Convert.ToBoolean turns a null cell value into false, so such rows are not
                // tinted.
                bool pCancelado = Convert.ToBoolean(ImportGrid1View.GetRowCellValue(e.RowHandle, ImportGrid1View.Columns["Cancelado"]));
                if (pCancelado)
                {
                    // Cancelled rows get a two-color background from Salmon to SeaShell.
                    e.Appearance.BackColor = Color.Salmon;
                    e.Appearance.BackColor2 = Color.SeaShell;
                }
            }
        }

        /// <summary>
        /// Saves the layout on every layout change, under a name derived from OrigenSeleccionado,
        /// so each origin keeps its own layout; save errors are ignored so the grid keeps working.
        /// </summary>
        private void ImportGrid1View_Layout(object sender, EventArgs e)
        {
            try
            {
                CLS_xtraGridControl oCLS_xtraGridController = new CLS_xtraGridControl();
                oCLS_xtraGridController.SaveDevexpressLayout(GetNameLayout(OrigenSeleccionado), ImportGrid1View);
            }
            catch { }
        }

        #endregion

        #region Metodos



        #region ExportarEspirit

        private void ExportarEspiritbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {

        }

        /// <summary>
        /// Returns the system connection string of the project with this id, as the license service
        /// reports it, or an empty string when the service returns no project.
        /// </summary>
        private string BuscaConexionEspirit(int IDproy)
        {
            try
            {
                var oCLS_Project = new CLS_Project();
                var oCLS_LicSrv = new CLS_LicenseServiceProxy();
                oCLS_LicSrv.LicenseServiceActive();

                var entoProyecto = new CLS_ProjectInfo();

                entoProyecto = oCLS_LicSrv.GetProject(IDproy);

                if (entoProyecto != null)
                {
                    var oCnn = new LORVAVEX.EVRERA.BusinessLayer.CLS_Config99();
                    // The connection object is built from the project record returned by the
                    // license service.
                    oCnn = oCLS_Project.GetConnectionStringsObject(entoProyecto);

                    return oCnn.SystemConnectionString;
                }
                else
                    return "";
            }
            catch (Exception ex)
            {
                // Any failure reaches the caller as a plain Exception with the same message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Follows the same steps as BuscaConexionEspirit but returns DbSystem from the connection
        /// object; an unknown project gives an empty string.
        /// </summary>
        private string BuscaBaseDatosEspirit(int IDproy)
        {
            try
            {
                var oCLS_Project = new CLS_Project();
                var oCLS_LicSrv = new CLS_LicenseServiceProxy();
                oCLS_LicSrv.LicenseServiceActive();

                var entoProyecto = new CLS_ProjectInfo();

                entoProyecto = oCLS_LicSrv.GetProject(IDproy);

                if (entoProyecto != null)
                {
                    var oCnn = new LORVAVEX.EVRERA.BusinessLayer.CLS_Config99();
                    oCnn = oCLS_Project.GetConnectionStringsObject(entoProyecto);

                    return oCnn.DbSystem;
                }
                else
                    return "";
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Hands the check to a new CLS_ExportarEspirit_BAL and returns its result unchanged.
        /// </summary>
        private bool VerificaConexionEspirit(string StringConexionEspirit)
        {
            CLS_ExportarEspirit_BAL oCLSExport_BAL = new CLS_ExportarEspirit_BAL();
            return oCLSExport_BAL.VerificaConexionEspirit(StringConexionEspirit);
        }

        /// <summary>
        /// Same pattern: a new business object runs the empty-database check on the given
        /// connection string.
        /// </summary>
        private bool CompruebaBaseVaciaEspirit(string StringConexionEspirit)
        {
            CLS_ExportarEspirit_BAL oCLSExport_BAL = new CLS_ExportarEspirit_BAL();
            return oCLSExport_BAL.CompruebaBaseVaciaEspirit(StringConexionEspirit);
        }

        #region Trabajadores
        private void TrabajadoresEspiritbarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
        }

        #endregion

        #endregion
        #endregion

        /// <summary>
        /// Designer components are disposed only on an explicit dispose; the base form is disposed
        /// in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



    }
}
