/*
 * Handles the ribbon commands of a form that lists receipts (CLS_gMaestraInfo rows) in a grid with
 * check-mark selection. The commands cover grouping, classification reports, handing a receipt
 * back through session variables, viewing XML and cancellation acknowledgements, printing, opening
 * or attaching PDFs, and exporting XML, PDF and acknowledgement files to a folder. Every command
 * handler reads the checked rows through TempGridCheckMarkSelection and works through the business
 * objects held by CurrentSettings_MISATIX. All handlers except the expand one share a guard: they
 * run only while bEnableEvents is true, clear it for their duration and set it back in finally, so
 * a click during a long operation is ignored. Errors are raised as exceptions and shown in a
 * message box, and printing and PDF export share the ReportInfo field and temporary QR code rows
 * stored under key 99.
 */
namespace AuditaNETVeltevik.Forms
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using LORVAVEX.MINETRA.CoreFoundation.eBook;
    using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
    using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
    using AuditaNETVeltevikCore.BusinessLayer;
    using GuardataVeltevikCore.BusinessLayer;
    using GuardataVeltevikCore.EntityObjects;
    using LORVAVEX.MINETRA.WinForms;
    using LORVAVEX.MINETRA.WinForms.Common;
    using LORVAVEX.EVRERA.BusinessLayer;
    using LORVAVEX.EVRERA.GLOBAL;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraBars;
    using DevExpress.XtraBars.Ribbon;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Base;

    public partial class xANC110010_MISATIX : eBookGeneralRibbonForm
    {
        /// <summary>
        /// Este evento se ejecuta al presionar el boton Crear Grupo
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">ItemClickEventArgs</param>
        private void CrearGrupoBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The whole handler sits inside try, so finally restores bEnableEvents and the cursor
            // even when a validation below throws. When the flag is already false the click does
            // nothing, yet finally still sets the flag to true.
            try
            {
                if (bEnableEvents)
                {
                    bEnableEvents = false;
                    Cursor = Cursors.WaitCursor;

                    // Validar que por lo menos un comprobante esté seleccionado
                    if (TempGridCheckMarkSelection == null) throw new Exception("Debe seleccionar al menos un Comprobante para hacer el Grupo.");
                    // A selection that exists but has no checked rows gets the same message, and
                    // both checks end in the catch that shows it as an information box.
                    if (TempGridCheckMarkSelection.SelectedCount <= 0) throw new Exception("Debe seleccionar al menos un Comprobante para hacer el Grupo.");

                    // Leer los comprobantes seleccionados
                    List<CLS_gMaestraInfo> selectedComprobantes = new List<CLS_gMaestraInfo>();
                    // Rows are read by selection index from 0 to SelectedCount - 1. A row that is
                    // not a CLS_gMaestraInfo is added as null by the as cast.
                    for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++) selectedComprobantes.Add(TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo);
                    if (selectedComprobantes.Count > 0)
                    {
                        // The group editor is modal and is disposed by using when it closes. It
                        // receives the satellite, the settings, the selected receipts and the
                        // process period.
                        using (Grupos.xANC300010 shwFrmGrupoeditor = new Grupos.xANC300010())
                        {
                            shwFrmGrupoeditor.CurrentSatellite_Misatix = CurrentSatellite_MISATIX;
                            shwFrmGrupoeditor.CurrentSettings_Misatix = CurrentSettings_MISATIX;
                            shwFrmGrupoeditor.gMaestraList = selectedComprobantes;
                            // SelectedIndex is zero-based, so adding one gives the month number:
                            // index 0 gives 1 and index 11 gives 12.
                            shwFrmGrupoeditor.MesProceso = MonthComboBoxEdit.SelectedIndex + 1;
                            // Convert.ToInt32 turns a null EditValue into 0, and a value it can't
                            // convert throws into the catch below.
                            shwFrmGrupoeditor.AnioProceso = Convert.ToInt32(AnioSpinEdit.EditValue);
                            // The dialog result is not read. After the editor closes, by any
                            // button, the checked rows are cleared.
                            shwFrmGrupoeditor.ShowDialog();
                        }

                        // Liberar selección de máscara de selección
                        TempGridCheckMarkSelection.ClearSelection();
                    }
                }
            }
            catch (Exception ex)
            {MessageBox.Show(ex.Message, "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Information);}
            finally
            {bEnableEvents = true; Cursor = Cursors.Default;}
        }

        /// <summary>
        /// Opens the classification report for the grouping chosen in ctrL_GeneralAgrupacion1, for
        /// the year and month in the filter controls. The flag is cleared before try here, so
        /// finally runs only when the guard let the click through.
        /// </summary>
        private void ReportesBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                try
                {
                    Cursor = Cursors.WaitCursor;

                    // The report opens only when exactly one grouping id is listed. With a null
                    // list, no ids or several ids, the handler does nothing and shows no message.
                    if (ctrL_GeneralAgrupacion1.AgrupacionIdList != null && ctrL_GeneralAgrupacion1.AgrupacionIdList.Count == 1)
                    {
                        // The grouping is loaded by its id so that both its Id and its Nombre can
                        // be passed to the report form.
                        CLS_AgrupacionesInfo agr = CurrentSettings_MISATIX.AgrupacionesBAL.GetEntityObjects(ctrL_GeneralAgrupacion1.AgrupacionIdList[0]);
                        // The report form gets the grouping, the year from AnioSpinEdit and the
                        // one-based month, so index 2 gives month 3.
                        Clasificaciones.xANC320010 shwFrmReporteClasificaciones = new Clasificaciones.xANC320010
                        {
                            AgrupacionId = agr.Id,
                            GroupName = agr.Nombre,
                            ShowConfigurationButtons = false,
                            Anio = Convert.ToInt32(AnioSpinEdit.EditValue),
                            Mes = MonthComboBoxEdit.SelectedIndex + 1,
                        };

                        // _ProgramName is "AuditaNET" only for SatelliteType.AuditaNET, and every
                        // other satellite value gets "Guardata".
                        shwFrmReporteClasificaciones._ProgramName = this.CurrentSatellite_MISATIX == SatelliteType.AuditaNET ? "AuditaNET" : "Guardata";

                        // The form was created outside using, so this block only disposes it after
                        // the modal dialog closes.
                        using (shwFrmReporteClasificaciones)
                        {
                            shwFrmReporteClasificaciones.ShowDialog(this);

                            // After the report closes, the grid selection is cleared and
                            // loadActualDate is called before the form is disposed.
                            TempGridCheckMarkSelection.ClearSelection();

                            loadActualDate();
                        }

                    }
                }
                catch (Exception ex)
                {MessageBox.Show(ex.Message +ex.StackTrace, "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Information);}
                finally
                {SetProgramMessage(""); Cursor = Cursors.Default; bEnableEvents = true;}
            }
        }

        /// <summary>
        /// Hands one checked receipt back to a calling session by storing its ID, issuer RFC, UUID
        /// and total as session variables under SesionId, then closes the form. With more than one
        /// row checked it shows a message and returns, and finally still restores the flag and
        /// cursor.
        /// </summary>
        private void SelectSINFBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                // Negating a flag already known to be true sets it to false, the same as the other
                // handlers.
                bEnableEvents = !bEnableEvents;
                Cursor = Cursors.WaitCursor;
                try
                {
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                        if (TempGridCheckMarkSelection.SelectedCount > 1)
                        {
                            MessageBox.Show("Solo se puede seleccionar un XML, favor de verificar.", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        
                        // With SesionId 0 or less no variables are written and the form stays
                        // open, but the search below still runs.
                        if (SesionId > 0)
                        {
                            CLS_gMaestraInfo gMaestraTL = TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;
                            if (gMaestraTL != null)
                            {
                                // The session object is built from the id as text, so SesionId 42
                                // gives "42", and it uses stringConexionSINF as its connection
                                // string.
                                CLS_SESS_VARS sesVars = new CLS_SESS_VARS(SesionId.ToString());
                                sesVars.ConnectionString = stringConexionSINF;

                                // Each value is stored as a string under a fixed key. ID and Total
                                // are converted with ToString.
                                sesVars.putVar("ID_FIELD", gMaestraTL.ID.ToString());
                                sesVars.putVar("RFCEmisor_FIELD", gMaestraTL.RFCEmisor);
                                sesVars.putVar("UUID_FIELD", gMaestraTL.uuid);
                                sesVars.putVar("TOTAL_FIELD", gMaestraTL.Total.ToString());
                                // The form closes once all four variables are stored.
                                Close();
                            }
                        }
                        // The flag is set to true only around PerformClick, so that a click
                        // handler guarded by the same flag, as the handlers here are, is not
                        // skipped. It is then set back to false until finally restores it.
                        bEnableEvents = true;
                        SearchSimpleButton.PerformClick();
                        bEnableEvents = false;
                    }
                }
                catch (Exception ex)
                {MessageBox.Show(ex.Message + System.Environment.NewLine + ex.StackTrace, "Infromación", MessageBoxButtons.OK, MessageBoxIcon.Information);}
                finally
                {bEnableEvents = true; Cursor = Cursors.Default;}
            }
        }

        #region "EVENTOS PARA LA HERRAMIENTA DE ARCHIVO XML"

        /// <summary>
        /// Este evento permite visualizar el XML del CFDI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VerXMLbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Shows the XML of one checked receipt in the xANV100010 viewer. The XML is fetched
            // again by UUID, not taken from the row, and is written into the row's XML property
            // before the viewer gets the row. Whether the viewer opens or an error is shown,
            // finally clears the checked rows.
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    // Verificar que solo un comprobante esté seleccionado
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount == 1)
                    {
                        using (xANV100010 shw = new xANV100010())
                        {
                            CLS_gMaestraInfo gMaestraTL = TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;

                            // Llenar formato con cadena XML almacenada en la BD
                            gMaestraTL.XML = CurrentSettings_MISATIX.m_gMaestraBAL.GetGenericXML(gMaestraTL.uuid);
                            // The second test also rejects text made only of whitespace, because
                            // its trimmed value equals the empty string. A null XML is stopped by
                            // IsNullOrEmpty before Trim is called.
                            if (string.IsNullOrEmpty(gMaestraTL.XML) || string.Compare(gMaestraTL.XML.Trim(), string.Empty, true) == 0)
                            {
                                throw new Exception("El registro seleccionado no contiene el XML. Algunas ocaciones el SAT no regresa el XML verifique el UUID seleccionado en el portal de contribuyente del SAT.");
                            }
                            shw.gMaestraInfo = gMaestraTL;
                            shw.ShowDialog();
                        }
                    }
                    else
                    {
                        // Zero checked rows, several checked rows and a null selection all end
                        // here.
                        throw new Exception("Solo debe seleccionar un xml para poder visualizarlo.");
                    }
                }
                catch (Exception ex)
                {MessageBox.Show(ex.Message + System.Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);}
                finally {bEnableEvents = true; Cursor = Cursors.Default; TempGridCheckMarkSelection?.ClearSelection();}
            }
        }

        /// <summary>
        /// Shows the cancellation acknowledgement of one checked receipt in the same viewer used
        /// for XML, by putting AcuseCancelado into the row's XML property. A receipt not marked
        /// Cancelado, or one with an empty acknowledgement, raises a message instead.
        /// </summary>
        private void VerACBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount == 1)
                    {
                        using (xANV100010 shw = new xANV100010())
                        {
                            CLS_gMaestraInfo gMaestraTL = TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;

                            // Llenar formato con cadena XML almacenada en la BD
                            if (!gMaestraTL.Cancelado) throw new Exception("Este comprobante no está cancelado");
                            // The acknowledgement is read from the row itself, while the XML
                            // viewer handler fetches its text by UUID.
                            string acuse = gMaestraTL.AcuseCancelado;
                            if (String.IsNullOrEmpty(acuse)) throw new Exception("Este comprobante no tiene Acuse de Cancelación");

                            // The row object is changed in place, so its XML property now holds
                            // the acknowledgement text for any later code that reads this row.
                            gMaestraTL.XML = acuse;
                            shw.gMaestraInfo = gMaestraTL;
                            shw.ShowDialog();
                        }
                    }
                    else
                    {
                        throw new Exception("Solo debe seleccionar un xml para poder visualizarlo.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + System.Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    // The selection is cleared with ?. because TempGridCheckMarkSelection may be
                    // null, which is one of the cases that reach the else branch.
                    bEnableEvents = true;
                    Cursor = Cursors.Default;
                    TempGridCheckMarkSelection?.ClearSelection();
                }
            }
        }


        #endregion "EVENTOS PARA LA HERRAMIENTA DE ARCHIVO XML"

        #region "EVENTOS PARA LA HERRAMIENTA DE IMPRIMIR"

        /// <summary>
        /// Prints every checked receipt as one batch through the report engine. Only the first
        /// checked row picks the report: an Origen of "Recibos de Nómina" uses ReportNamegRecibos
        /// and any other uses ReportNamegComprobante, so a mixed selection prints all rows with the
        /// first row's report.
        /// </summary>
        private void VerPrintFormatBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                       
                       CLS_gMaestraInfo info = TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;
                        CLS_ReportBAL ReportBAL = new CLS_ReportBAL();

                        // string.Equals here is ordinal and case-sensitive, and Trim removes
                        // spaces around Origen. A null Origen throws here and the catch shows it.
                        if (string.Equals(info.Origen.Trim(), "Recibos de Nómina"))
                            ReportInfo = ReportBAL.GetReport(CurrentSettings_MISATIX.ReportNamegRecibos);
                        else
                            ReportInfo = ReportBAL.GetReport(CurrentSettings_MISATIX.ReportNamegComprobante);
                        

                        // ReportInfo is a field shared with the PDF export handler and holds
                        // whichever report was loaded last.
                        if (ReportInfo == null) throw new Exception("No se ha encontrado el reporte.");
                        
                        #region FORMATO PERSONALIZADO
                        // Obtener lote
                        ArrayList lote = new ArrayList();
                        // query collects the checked IDs as a comma-separated list. IDs 5, 8 and
                        // 12 give "5", then "5,8", then "5,8,12".
                        string query = string.Empty;
                        CLS_QRCodeBAL qrCodeBAL = new CLS_QRCodeBAL();
                        CLS_gComprobanteInfo fact;
                        // Every checked row is read again, including the first, and its ID is
                        // appended to query. A QR row is inserted only when its signed receipt
                        // record is found.
                        for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                        {
                            info = TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;
                            if (string.IsNullOrEmpty(query))
                                query = info.ID.ToString();
                            else
                                query = string.Format("{0},{1}", query, info.ID);

                            // Seleccionar los datos del comprobante firmado
                            fact = CurrentSettings_MISATIX.ComprobanteBAL.GetEntityObject(info.ID);

                            // The QR code row of each invoice, keyed by 99 and its ID, exists only
                            // while the report runs and is removed right after. If fact is null, no
                            // QR code is inserted.
                            if (fact != null)
                                qrCodeBAL.BuildAndInsertQRCode(99, info.ID,
                                                    info.Total,
                                                    info.TipoDeCambio,
                                                    info.VersionCFDI,
                                                    fact.SelloCFD,
                                                    info.RFCEmisor,
                                                    info.RFCReceptor,
                                                    info.uuid,
                                                    2);
                        }
                        // lote holds a single element, the whole ID list, not one element per
                        // receipt.
                        lote.Add(query);

                        // PerformReport runs before DeleteQRCode, so the QR rows are present while
                        // the report runs. They are deleted also when the report throws.
                        CLS_Report Reportdefinition = new CLS_Report();
                        // DeleteQRCode here is given the same comma-separated list, while the PDF
                        // export deletes by a single ID.
                        try { Reportdefinition.PerformReport(ReportInfo.Id, lote, 0); }
                        finally { qrCodeBAL.DeleteQRCode(99, query); }
                        
                        #endregion

                        // The selection is cleared only when printing succeeds, so an error leaves
                        // the rows checked.
                        TempGridCheckMarkSelection.ClearSelection();
                    }
                }
                catch (Exception ex)
                {MessageBox.Show(ex.Message + System.Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);}
                finally
                {bEnableEvents = true; Cursor = Cursors.Default;}
            }
        }

        /// <summary>
        /// Opens the PDF attached to one checked receipt, or offers to attach one when it has none.
        /// Zero checked rows and several checked rows raise different messages.
        /// </summary>
        private void VerPDFBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    if (TempGridCheckMarkSelection == null)
                        throw new Exception("Debe seleccionar al menos un comprobante");

                    if (TempGridCheckMarkSelection.SelectedCount == 0) throw new Exception("Debe seleccionar al menos un comprobante");
                    if (TempGridCheckMarkSelection.SelectedCount != 1) throw new Exception("Solamente se puede seleccionar un comprobante");

                    // Obtener el comprobante seleccionado
                    CLS_gMaestraInfo info = TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;
                    if (info == null)
                        throw new Exception("El comprobante no existe");

                    // An IdPDF greater than zero is treated as an attached file. Zero or a
                    // negative value leads to the offer to attach one.
                    if (info.IdPDF > 0)
                    {
                        CLS_FileAttach FileAttachBAL = new CLS_FileAttach();
                        CLS_FileAttachInfo fileAttach = FileAttachBAL.GetFileAttach(info.IdPDF, true);
                        if (fileAttach == null)
                            throw new Exception("No se puede obtener el archivo adjunto");

                        // The copy goes to a Temp folder under the program's startup path, which
                        // is created on first use. The file takes the attachment's stored
                        // FileName.
                        string tmpPath = System.IO.Path.Combine(Application.StartupPath, "Temp");

                        if (!System.IO.Directory.Exists(tmpPath)) System.IO.Directory.CreateDirectory(tmpPath);
                        string tmpPdf = System.IO.Path.Combine(tmpPath, fileAttach.FileName);

                        CLS_FileAccess.WriteFile(tmpPdf, fileAttach.FileData);
                        System.Diagnostics.Process pdfProcess = new System.Diagnostics.Process();
                        pdfProcess.StartInfo.FileName = tmpPdf;
                        pdfProcess.Start();
                        // The UI thread blocks until the program opened for the PDF exits. The
                        // temporary copy is deleted only after that. WaitForExit throws when the
                        // shell hands the file to an already running viewer, so that is ignored.
                        try { pdfProcess.WaitForExit(); }
                        catch { }
                        // A failed delete is ignored, so a copy that is still in use stays in the
                        // Temp folder.
                        try
                        {
                            System.IO.File.Delete(tmpPdf);
                        }
                        catch { }
                    }
                    else
                    {
                        // Declining the question, or cancelling the file dialog, ends the handler
                        // without changes.
                        DialogResult dr = MessageBox.Show("Este documento no tiene un PDF adjunto, ¿desea agregar uno?", "Información", MessageBoxButtons.YesNo, MessageBoxIcon.Information);

                        if (dr == DialogResult.Yes)
                        {
                            OpenFileDialog ofd = new OpenFileDialog();
                            ofd.Filter = "Pdf files (*.pdf)|*.pdf";
                            ofd.RestoreDirectory = true;

                            if (ofd.ShowDialog() == DialogResult.OK)
                            {
                                CLS_FileAttachInfo fileAttach = new CLS_FileAttachInfo();
                                CLS_FileAttach FileAttachBAL = new CLS_FileAttach();
                                // This attachment object is given CONFIG.SystemConnectionString
                                // explicitly, while the one used for reading above is not.
                                FileAttachBAL.ConnectionString = CONFIG.SystemConnectionString;

                                fileAttach.AttachDate = DateTime.Today;
                                fileAttach.IdSec = info.ID;
                                fileAttach.ProgramSec = "GuardataPDF";
                                // The name joins Serie and Folio without a separator, so Serie "A"
                                // and Folio "123" give "A123.pdf".
                                fileAttach.FileName = string.Format("{0}{1}.pdf", info.Serie, info.Folio);
                                fileAttach.FileData = System.IO.File.ReadAllBytes(ofd.FileName);
                                fileAttach.ContentType = "PDF";

                                // Save returns the new attachment id. It is written into the row
                                // and saved with the receipt record, so the next click finds the
                                // PDF through IdPDF.
                                int fileAttachId = FileAttachBAL.Save(fileAttach);
                                info.IdPDF = fileAttachId;
                                CurrentSettings_MISATIX.m_gMaestraBAL.Save(info, null, null);
                            }
                        }
                    }
                }
                catch (Exception ex) { MessageBox.Show(ex.Message + System.Environment.NewLine + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information); }
                finally { bEnableEvents = true; Cursor = Cursors.Default; }
            }
        }

        #endregion "EVENTOS PARA LA HERRAMIENTA DE IMPRIMIR"

        #region "EVENTOS PARA LA HERRAMIENTA DE ARCHIVO TODO"

        /// <summary>
        /// Writes the XML of each checked receipt to a chosen folder, one file per receipt, named
        /// by GetMaestraOutputFileName with the configured OutputNameFormat plus ".xml". The wait
        /// form is shown before the folder dialog, and finally closes it on every path.
        /// </summary>
        private void DownloadXMLbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    string errors = "";
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                        if (!splashScreenManager1.IsSplashFormVisible) splashScreenManager1.ShowWaitForm();
                        splashScreenManager1.SetWaitFormDescription("Iniciando la exportacion...");
                        string strFolderPath = "";

                        FolderBrowserDialog objFolder = new FolderBrowserDialog();
                        // Only for this one license serial does the folder dialog start at the
                        // user's profile folder. For any other serial the dialog keeps its default
                        // root.
                        if (LORVAVEX.EVRERA.GLOBAL.CONFIG.LicenseSerial == "GRUP-OXIG-NUX0-0000")
                        {
                            objFolder.RootFolder = Environment.SpecialFolder.UserProfile;
                        }

                        // The dialog result is not checked. A cancelled dialog leaves SelectedPath
                        // empty, which skips the export without any message.
                        objFolder.ShowDialog();
                        strFolderPath = objFolder.SelectedPath;

                        if (!String.IsNullOrEmpty(strFolderPath))
                        {
                            for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                            {
                                CLS_gMaestraInfo gMaestraTL = TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;
                                if (gMaestraTL != null)
                                {
                                    try
                                    {
                                        splashScreenManager1.SetWaitFormCaption(String.Format("Exportando [{0} de {1}]", i + 1, TempGridCheckMarkSelection.SelectedCount));
                                        splashScreenManager1.SetWaitFormDescription(String.Format("Exportando [{0}] ...", gMaestraTL.uuid));
                                        // If this call returns null, Regex.Replace below throws
                                        // ArgumentNullException, and the inner catch records that
                                        // failure for this UUID.
                                        string res = CurrentSettings_MISATIX.m_gMaestraBAL.GetGenericXML(gMaestraTL.uuid);
                                        // Whitespace between a closing and an opening bracket is
                                        // removed, so "<a>\n  <b/>" becomes "<a><b/>". Whitespace
                                        // not bordered by > and < is kept.
                                        res = Regex.Replace(res, @">\s+<", "><");
                                        // A file with the same name in the folder is overwritten,
                                        // because StreamWriter given a path creates or truncates
                                        // the file.
                                        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(System.IO.Path.Combine(strFolderPath, String.Format("{0}.xml", CurrentSettings_MISATIX.m_gMaestraBAL.GetMaestraOutputFileName(gMaestraTL, CurrentSettings_MISATIX.OutputNameFormat)))))
                                        {
                                            writer.Write(res);
                                            writer.Close();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure does not stop the loop. errors collects the
                                        // message of every failure.
                                        errors += String.Format("La factura con UUID [{0}] no contiene XML. Algunas veces el SAT no devuelve el XML de las facturas. Favor de revisar en el portal de contribuyente del SAT. {1} {2}{3}", gMaestraTL.uuid, ex.Message, ex.StackTrace, Environment.NewLine);
                                    }
                                }
                            }
                            // The combined error text is thrown only after every row has been
                            // tried. The success message is then skipped, and the catch shows only
                            // the message text.
                            if (!String.IsNullOrEmpty(errors)) throw new Exception(errors);
                            if (splashScreenManager1.IsSplashFormVisible) splashScreenManager1.CloseWaitForm();
                            MessageBox.Show("Archivos descargados correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                catch (Exception ex)
                {MessageBox.Show(ex.Message);}
                finally
                {if (splashScreenManager1.IsSplashFormVisible) splashScreenManager1.CloseWaitForm(); bEnableEvents = true; Cursor = Cursors.Default;}
            }
        }
        
        /// <summary>
        /// Writes a PDF for each checked receipt to a chosen folder. It copies the attached PDF
        /// when the receipt has one, and otherwise exports the receipt's report through Crystal
        /// Reports. Files are named by GetMaestraOutputFileName with OutputNameFormat plus ".PDF".
        /// </summary>
        private void DownLoadPDFbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if(bEnableEvents)
            {
                bEnableEvents = false;
                // Cursor.Current is set here, while finally resets the form's Cursor property.
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    string errors = "";
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                        string strFolderPath = "";

                        FolderBrowserDialog objFolder = new FolderBrowserDialog();
                        objFolder.ShowDialog();
                        strFolderPath = objFolder.SelectedPath;

                        if (!String.IsNullOrEmpty(strFolderPath))
                        {
                            // The wait form opens only after a folder has been chosen, while the
                            // XML export shows it before the dialog.
                            if (!splashScreenManager1.IsSplashFormVisible)
                            {
                                splashScreenManager1.ShowWaitForm();
                                splashScreenManager1.SetWaitFormCaption("Exportando PDF");
                                splashScreenManager1.SetWaitFormDescription("...");
                            }

                            CrystalDecisions.CrystalReports.Engine.ReportDocument rptDoc = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
                       
                            for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                            {
                                splashScreenManager1.SetWaitFormDescription(String.Format("{0} de {1}", i + 1, TempGridCheckMarkSelection.SelectedCount));
                                CLS_gMaestraInfo gMaestraTL = TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;
                                // The name is built before the branch, so the copied attachment
                                // and the exported report go to the same path.
                                string outputFileName = String.Format("{0}.PDF", CurrentSettings_MISATIX.m_gMaestraBAL.GetMaestraOutputFileName(gMaestraTL, CurrentSettings_MISATIX.OutputNameFormat));
                                string outputFilePath = System.IO.Path.Combine(strFolderPath, outputFileName);

                                #region FORMATO PERSONALIZADO
                                // Each receipt gets its own QR row under key 99 and its ID. The
                                // row is inserted before either branch and deleted after it, so it
                                // exists while that receipt's file is produced.
                                CLS_QRCodeBAL qrCodeBAL = new CLS_QRCodeBAL();
                                // Seleccionar los datos del comprobante firmado
                                CLS_gComprobanteInfo fact = CurrentSettings_MISATIX.ComprobanteBAL.GetEntityObject(gMaestraTL.ID);

                                if (fact != null)
                                    qrCodeBAL.BuildAndInsertQRCode(99, gMaestraTL.ID,
                                                        gMaestraTL.Total,
                                                        gMaestraTL.TipoDeCambio,
                                                        gMaestraTL.VersionCFDI,
                                                        fact.SelloCFD,
                                                        gMaestraTL.RFCEmisor,
                                                        gMaestraTL.RFCReceptor,
                                                        gMaestraTL.uuid,
                                                        2);

                                if (gMaestraTL.IdPDF > 0)
                                {
                                    CLS_FileAttach FileAttachBAL = new CLS_FileAttach();
                                    CLS_FileAttachInfo fileAttach = FileAttachBAL.GetFileAttach(gMaestraTL.IdPDF, true);

                                    // An attachment that can't be loaded, or that has an Id of 0
                                    // or less, is skipped: no file is written for that receipt and
                                    // no error is recorded.
                                    if (fileAttach != null && fileAttach.Id > 0)
                                    {
                                        CLS_FileAccess.WriteFile(outputFilePath, fileAttach.FileData);
                                        // The "Descarga OK" log entry is pushed only after an
                                        // attached PDF has been written.
                                        CLS_BitacoraBAL.PushBitacora("Descargas de PDF", String.Format("{0}{1}.xml", gMaestraTL.Serie, gMaestraTL.Folio), "", 0, "Descarga OK", gMaestraTL.TipoComprobante, "");
                                    }
                                }
                                else
                                {
                                    // Obtener reporte
                                    CLS_ReportBAL ReportBAL = new CLS_ReportBAL();

                                    // Here the report is chosen for each receipt, by the same
                                    // Origen rule as printing. A missing report throws out of the
                                    // loop, so the remaining receipts are not exported.
                                    if (string.Equals(gMaestraTL.Origen.Trim(), "Recibos de Nómina"))
                                        ReportInfo = ReportBAL.GetReport(CurrentSettings_MISATIX.ReportNamegRecibos);
                                    else
                                        ReportInfo = ReportBAL.GetReport(CurrentSettings_MISATIX.ReportNamegComprobante);

                                    if (ReportInfo == null) throw new Exception("No se ha encontrado el reporte.");
                                    // The .rpt file for the chosen report id is looked up under an
                                    // RPT folder beside the program.
                                    string rptPath = ReportBAL.GetRPTFilePath(System.IO.Path.Combine(Application.StartupPath, "RPT"), ReportInfo.Id);
                                    // Generar los parámetros del reporte
                                    Hashtable parameterValues = new Hashtable();
                                    // The report receives a single ID in @gMaestraIds, such as
                                    // "57", so each exported file holds exactly one receipt.
                                    parameterValues.Add("@gMaestraIds", gMaestraTL.ID.ToString()); 
                                    

                                    // The loaded report is disposed by using right after it has
                                    // been exported to PDF.
                                    using (CrystalDecisions.CrystalReports.Engine.ReportDocument rptTmp = CLS_Report.LoadRPT(rptPath, parameterValues))
                                    {
                                        rptTmp.ExportToDisk(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, outputFilePath);
                                    }
                                }
                                // The QR row is deleted by this receipt's single ID once its file
                                // has been written.
                                qrCodeBAL.DeleteQRCode(99, gMaestraTL.ID);
                                #endregion
                            }
                            rptDoc.Dispose();

                            if (splashScreenManager1.IsSplashFormVisible)
                            {
                                splashScreenManager1.CloseWaitForm();
                            }
                            // This is checked only after the wait form has been closed, so an
                            // error message does not appear behind the wait form.
                            if (!String.IsNullOrEmpty(errors)) throw new Exception(errors);
                            MessageBox.Show("Archivos descargados correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + "\n" + ex.StackTrace, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                finally
                {
                    bEnableEvents = true; Cursor = Cursors.Default;
                    if (splashScreenManager1.IsSplashFormVisible) splashScreenManager1.CloseWaitForm();
                }
            }
        }
        
        /// <summary>
        /// Writes the cancellation acknowledgement of each checked receipt as an XML file in a
        /// chosen folder, named the same way as the XML export. Each row is tried on its own, and
        /// failures are collected and reported together at the end.
        /// </summary>
        private void DescargarACBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (bEnableEvents)
            {
                bEnableEvents = false;
                Cursor = Cursors.WaitCursor;
                try
                {
                    string errors = "";
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0)
                    {
                        string strFolderPath = "";
                        FolderBrowserDialog objFolder = new FolderBrowserDialog();
                        objFolder.ShowDialog();
                        strFolderPath = objFolder.SelectedPath;

                        if (!String.IsNullOrEmpty(strFolderPath))
                        {
                            for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++)
                            {
                                CLS_gMaestraInfo info = TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;
                                if (info != null)
                                {
                                    try
                                    {

                                        // The acknowledgement is copied into the row's XML
                                        // property. A null AcuseCancelado makes Trim throw, and
                                        // the inner catch records that failure for this UUID.
                                        info.XML = info.AcuseCancelado;
                                        string CadXML = info.XML.Trim();
                                        // Whitespace between tags is collapsed the same way as in
                                        // the XML export, so ">\n  <" becomes "><".
                                        CadXML = Regex.Replace(CadXML, @">\s+<", "><");

                                        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(System.IO.Path.Combine(strFolderPath, String.Format("{0}.xml", CurrentSettings_MISATIX.m_gMaestraBAL.GetMaestraOutputFileName(info, CurrentSettings_MISATIX.OutputNameFormat)))))
                                        {
                                            writer.Write(CadXML);
                                            writer.Close();
                                        }
                                        // The log entry joins Serie and Folio with a hyphen, so it
                                        // reads "A-123.xml". It is pushed only after the file has
                                        // been written.
                                        CLS_Bitacora_BAL.pushBitacoraSAT("Descargas de XML", String.Format("{0}-{1}.xml", info.Serie, info.Folio), "", 0, "Descarga OK", info.Origen, "");
                                    }
                                    catch (Exception ex)
                                    {
                                        errors += String.Format("La factura con UUID [{0}] no contiene Acuse de Cancelación. {1}{2}", info.uuid, ex.Message, Environment.NewLine);
                                    }
                                }
                            }

                            // Every failing UUID is reported, after all receipts have been
                            // attempted.
                            if (!String.IsNullOrEmpty(errors)) throw new Exception(errors);
                            MessageBox.Show("Archivos descargados correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                catch (Exception ex) { MessageBox.Show(ex.Message); }
                finally { bEnableEvents = true; Cursor = Cursors.Default; }
            }
        }

        #endregion "EVENTOS PARA LA HERRAMIENTA DE ARCHIVO TODO"

        /// <summary>
        /// Expands every group in ImportGrid1View. It has no bEnableEvents guard and no error
        /// handling.
        /// </summary>
        private void ExpandbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ImportGrid1View.ExpandAllGroups();
        }
    }
}
