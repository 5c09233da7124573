/*
 * Handles the ribbon buttons that act on the voucher rows checked in the grid: moving rows to
 * another year, cancelling, checking status with SAT, unmarking, groups, reports, viewing XML or
 * the cancellation receipt, and handing one row to a SINF session. Every handler reads the checked
 * rows from TempGridCheckMarkSelection and casts them to CLS_gMaestraInfo. Most handlers share the
 * bEnableEvents flag as a re-entry guard: they clear it on entry and restore it in finally.
 * Several handlers refresh the grid with SearchSimpleButton.PerformClick. That handler also checks
 * the flag, so callers set it true just before the click.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using System.Collections.Generic;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook;
using GuardataVeltevikCore.BusinessLayer;
using DevExpress.XtraBars.Ribbon;
using LORVAVEX.MINETRA.WinForms;
using AuditaNETVeltevik.Forms.Grupos;
using AuditaNETVeltevik.Forms.Clasificaciones;

namespace AuditaNETVeltevik.Forms {
    public partial class xANC110012 : eBookGeneralRibbonForm {

        /// <summary>
        /// Gathers every checked row and passes the list, the master BAL and the satellite type to
        /// the xANC150010 dialog, which does the move. reloadData runs after the dialog closes,
        /// whatever the dialog returned, but only when the user confirmed and at least one row was
        /// checked.
        /// </summary>
        private void CambiarañoBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            if (bEnableEvents) {
                bEnableEvents = !bEnableEvents;
                this.Cursor = Cursors.WaitCursor;
                try {
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0) {
                        if (MessageBox.Show("Confirma que desea mover los registros seleccionados a otro ejercicio?", "Información",
                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes) {
                            List<CLS_gMaestraInfo> m_gMaestraInfoList_ = new List<CLS_gMaestraInfo>();
                            for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++) {
                                // The as-cast adds null for any selected row that is not a
                                // CLS_gMaestraInfo, so the list count always equals SelectedCount.
                                m_gMaestraInfoList_.Add(TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo);
                            }
                            if (m_gMaestraInfoList_.Count > 0) {
                                using (Forms.xANC150010 dlgForm = new Forms.xANC150010()) {
                                    dlgForm.gMaestraInfoList = m_gMaestraInfoList_;
                                    dlgForm.gMaestraBal = CurrentSettings.m_gMaestraBAL;
                                    dlgForm.CurrentSatellite = CurrentSatellite;
                                    dlgForm.ShowDialog();
                                }
                                reloadData();
                            }
                        }
                    }
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                } finally {
                    bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }
        /// <summary>
        /// Toggles the grid's preview rows on and off.
        /// </summary>
        private void ShowInfobarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            if (ImportGrid1View.OptionsView.ShowPreview) 
                ImportGrid1View.OptionsView.ShowPreview = false;
            else
                ImportGrid1View.OptionsView.ShowPreview = true;
        }
        /// <summary>
        /// Marks each checked row as cancelled and saves it through CancelOnSatellite. Then it
        /// re-runs the search so the grid shows the stored state.
        /// </summary>
        private void CancelarbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            if (bEnableEvents) {
                bEnableEvents = !bEnableEvents;
                this.Cursor = Cursors.WaitCursor;
                try {
                    // The action is refused without a message when every row is selected
                    // (IsSelectedAll), as well as when nothing is selected.
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0 && !TempGridCheckMarkSelection.IsSelectedAll) {
                        if (MessageBox.Show("Confirma que desea cancelar los documentos seleccionados?", "Información",
                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes) {
                            for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++) {
                                GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo invSelec = TempGridCheckMarkSelection.GetSelectedRow(i) as GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo;
                                if (invSelec != null) {
                                    // The row object is changed before the save call, so if
                                    // CancelOnSatellite returns false the in-memory row still
                                    // reads as cancelled until the search reloads it.
                                    invSelec.Cancelado = true;
                                    invSelec.Informacion = "Cancelado";
                                    invSelec.FechaCambioEstatus = DateTime.Now;
                                    // A log entry is pushed only when the save reports success.
                                    // Its file name is Serie followed by Folio, e.g. Serie "A" and
                                    // Folio "100" give "A100.xml".
                                    if (CurrentSettings.m_gMaestraBAL.CancelOnSatellite(invSelec, CurrentSettings.FieldsMaestra)) {
                                        if (CurrentSatellite == SatelliteType.AuditaNET)
                                            CLS_BitacoraBAL.PushBitacora("Canceladas", $"{invSelec.Serie}{invSelec.Folio}.xml", "", 0, "Cancelada OK", invSelec.Origen, "");
                                        else
                                            CLS_BitacoraBAL.PushBitacora("Canceladas", $"{invSelec.Serie}{invSelec.Folio}.xml", "", 0, "Cancelada OK", invSelec.Origen, "");
                                    }
                                }
                            }
                            // The events flag is switched on just for the PerformClick, because
                            // the search handler checks it. It is switched off again so
                            // the finally block is what re-enables events.
                            bEnableEvents = true;
                            SearchSimpleButton.PerformClick();
                            bEnableEvents = false;
                        }
                    }
                } catch (Exception ex) {
                    // Any failure in the loop stops the remaining rows and skips the refresh
                    // search, but rows already saved stay cancelled.
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Infromación",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                } finally {
                    bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }
        /// <summary>
        /// Flips whether cancelled vouchers are included and relabels the button to offer the
        /// opposite action, e.g. while they are shown it reads "Ocultar canceladas". Then it
        /// re-runs the search.
        /// </summary>
        private void ShowCancelledbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            if (bEnableEvents) {
                bEnableEvents = false;
                try {
                    m_IsCancelledVisible = !m_IsCancelledVisible;
                    ShowCancelledbarButtonItem.Caption = (m_IsCancelledVisible ? "Ocultar" : "Mostrar") + " canceladas";
                    // The flag is restored here, before the search click, rather than in finally,
                    // because the search handler would ignore the click while the flag is false.
                    bEnableEvents = true;
                    SearchSimpleButton.PerformClick();
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                } finally {
                    // Closes a wait form that the search may have left open.
                    if (splashScreenManager1.IsSplashFormVisible)
                        splashScreenManager1.CloseWaitForm();

                    this.Cursor = Cursors.Default;
                }
            }
        }
        /// <summary>
        /// Subscribed to each temporary DataSet's relation collection during ReadXml. It appends a
        /// running counter to every new relation's name and to its child table's name. For example,
        /// the first relation gets suffix 0 and the second suffix 1, so each added relation and
        /// child table gets a distinct suffix.
        /// </summary>
        private void Relations_CollectionChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e) {
            // Assumes the collection only ever reports DataRelation elements; any other element
            // type makes this cast throw.
            DataRelation dr = (DataRelation)e.Element;

            dr.ChildTable.TableName += DataSetCounter.ToString();
            dr.RelationName += DataSetCounter.ToString();

            // The counter is reset to 0 by the caller before each document is read, so suffixes
            // restart for every voucher.
            DataSetCounter++;
        }

        /// <summary>
        /// For each checked voucher, loads its stored XML, reads the total, and asks SAT for its
        /// status through EstatusAnteSAT. Where SAT and the local Cancelado flag disagree, the
        /// local record is updated to match SAT. Afterwards a summary of counts is shown, the
        /// selection is cleared and the search is re-run.
        /// </summary>
        private void ValidarVsSATBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            // Like the other handlers, this one is ignored while another runs, so a click made
            // while the loop below pumps messages cannot clear the selection it reads.
            if (!bEnableEvents)
                return;
            bEnableEvents = false;
            try {
                // nCancelSys counts rows already flagged cancelled locally, nCancelSat counts rows
                // SAT reports as CANCELADO, and nNotFound counts any SAT answer other than VIGENTE
                // or CANCELADO.
                int nCancelSat = 0, nCancelSys = 0, nNotFound = 0;

                // There is no null check on the selection here, unlike the other handlers. The
                // finally block always clears the selection and triggers a new search, even after
                // this early exception.
                if (TempGridCheckMarkSelection.SelectedCount == 0)
                    throw new Exception("No se ha seleccionado ningún comprobante para validar.");
                else {
                    CLS_ComprobanteBAL comprobanteBAL = new CLS_ComprobanteBAL();
                    for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++) {
                        // The wait form is shown on the first item and reopened if something
                        // closed it. The description reads e.g. "Validando 3 de 10".
                        if (!splashScreenManager1.IsSplashFormVisible)
                            splashScreenManager1.ShowWaitForm();
                        splashScreenManager1.SetWaitFormDescription(string.Format("Validando {0} de {1}", (i + 1).ToString(), TempGridCheckMarkSelection.SelectedCount.ToString()));
                        // DoEvents lets the wait form repaint during the synchronous loop.
                        Application.DoEvents();
                        GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo iRow = TempGridCheckMarkSelection.GetSelectedRow(i) as GuardataVeltevikCore.EntityObjects.CLS_gMaestraInfo;
                        if (iRow != null) {
                            // Counted before the XML check, so a locally cancelled row with no XML
                            // still adds to nCancelSys.
                            if (iRow.Cancelado)
                                nCancelSys++;

                            //Obtenemos el XML de la factura
                            iRow.XML = CurrentSettings.m_gMaestraBAL.GetXML(iRow.ID);
                            // Rows with no stored XML are skipped without contacting SAT and are
                            // not counted as not found.
                            if (string.IsNullOrEmpty(iRow.XML))
                                continue;

                            bool bValido = true;

                            System.Xml.XmlDocument m_xmldoc = new System.Xml.XmlDocument();

                            //Obtenemos los totales del comprobante
                            DataSet tempDataSet = new DataSet();
                            m_xmldoc.LoadXml(iRow.XML);
                            System.Xml.XmlReader oReader;
                            //Remueve la Adenda antes de leer los totales
                            CLS_IoXMLBAL ioxmlbal = new CLS_IoXMLBAL();
                            // When an addenda node exists it is detached from its parent, and the
                            // DataSet is then read from that parent node rather than from the
                            // whole document. This keeps addenda elements out of the tables used
                            // for the totals.
                            System.Xml.XmlNode oAddenda = ioxmlbal.GetAddendaNode(m_xmldoc.InnerXml);
                            if (oAddenda != null) {
                                System.Xml.XmlNode rootNode = oAddenda.ParentNode;
                                System.Xml.XmlDocument documento = rootNode.OwnerDocument;
                                rootNode.RemoveChild(oAddenda);
                                System.IO.StringWriter sw = new System.IO.StringWriter();
                                System.Xml.XmlTextWriter xw = new System.Xml.XmlTextWriter(sw);
                                documento.WriteTo(xw);
                                oReader = new System.Xml.XmlNodeReader(rootNode);
                            } else {
                                oReader = new System.Xml.XmlNodeReader(m_xmldoc);
                            }

                            DataSetCounter = 0;
                            // A new DataSet is built for each voucher, so the handler is attached
                            // once per DataSet and only affects this read.
                            tempDataSet.Relations.CollectionChanged += Relations_CollectionChanged;
                            tempDataSet.ReadXml(oReader);

                            // The first table ReadXml creates belongs to the outermost element
                            // read, and its first row must have a "total" column. If it does not,
                            // the exception ends the whole loop and is reported by the catch
                            // below.
                            DataTable dt = tempDataSet.Tables[0];

                            // The total is converted with the current culture's number format.
                            double nTotal = Convert.ToDouble(dt.Rows[0]["total"].ToString());
                            // UUIDs longer than the 36-character standard form lose a trailing
                            // dash followed by 1 to 5 digits, e.g. a 36-character UUID plus "-2"
                            // becomes the bare 36-character UUID. Shorter or equal lengths are
                            // passed unchanged.
                            string uuid = iRow.uuid.Length > 36 ? System.Text.RegularExpressions.Regex.Replace(iRow.uuid, @"-[0-9]{1,5}$", "") : iRow.uuid;

                            string strSatEstatus = comprobanteBAL.EstatusAnteSAT(iRow.RFCEmisor, iRow.RFCReceptor, nTotal, uuid);
                            if (strSatEstatus != "VIGENTE" && strSatEstatus != "CANCELADO")
                                nNotFound++;

                            // Only a definite SAT answer can change the record; unknown statuses
                            // leave it untouched.
                            if (strSatEstatus == "VIGENTE" || strSatEstatus == "CANCELADO") {
                                bValido = strSatEstatus == "VIGENTE";

                                if (!bValido)
                                    nCancelSat++;

                                // Cancelado equal to bValido means local and SAT disagree. For
                                // example, SAT says CANCELADO (bValido false) while Cancelado is
                                // false, so the row becomes cancelled. SAT says VIGENTE while
                                // Cancelado is true, so the row is restored as "Documento Válido".
                                if (iRow.Cancelado == bValido) {
                                    iRow.Cancelado = !bValido;
                                    iRow.Informacion = bValido ? "Documento Válido" : "Cancelado";
                                    // The saving message is only shown when CancelOnSatellite
                                    // reports success; a false result leaves the in-memory row
                                    // changed but nothing further happens.
                                    if (CurrentSettings.m_gMaestraBAL.CancelOnSatellite(iRow, CurrentSettings.FieldsMaestra)) {
                                        splashScreenManager1.SetWaitFormDescription(string.Format("Guardando Estatus de Factura {0} de {1}", (i + 1).ToString(), TempGridCheckMarkSelection.SelectedCount.ToString()));
                                        Application.DoEvents();
                                    }
                                }
                            }
                        } else {
                            // Reached when a checked row is not a CLS_gMaestraInfo.
                            splashScreenManager1.SetWaitFormDescription(string.Format("No se encontró Factura {0} de {1}", (i + 1).ToString(), TempGridCheckMarkSelection.SelectedCount.ToString()));
                            Application.DoEvents();
                        }
                    }
                }
                if (splashScreenManager1.IsSplashFormVisible)
                    splashScreenManager1.CloseWaitForm();

                // The summary is built by repeated string.Format calls, each appending one line to
                // strMsg.
                string strMsg = string.Format("El proceso de validación ha finalizado, se encontraron: {0}", Environment.NewLine);
                strMsg = string.Format("{0}{1} comprobantes cancelados en SAT.{2}", strMsg, nCancelSat, Environment.NewLine);
                strMsg = string.Format("{0}{1} comprobantes cancelados en el Sistema.{2}", strMsg, nCancelSys, Environment.NewLine);
                strMsg = string.Format("{0}{1} comprobantes NO encontrados en el SAT.{2}{2}", strMsg, nNotFound, Environment.NewLine);
                strMsg = string.Format("{0}Los comprobantes han sido actualizados en base a la información del SAT, de la siguiente manera: {1}", strMsg, Environment.NewLine);
                strMsg = string.Format("{0}{1} comprobantes cancelados en SAT.{2}", strMsg, nCancelSat, Environment.NewLine);
                strMsg = string.Format("{0}{1} comprobantes cancelados en el Sistema.{2}", strMsg, nCancelSat, Environment.NewLine);
                MessageBox.Show(strMsg, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            } catch (Exception ex) {
                // Only the message is shown here, without the stack trace used by the other
                // handlers.
                MessageBox.Show(ex.Message, "Informacion ", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            } finally {
                // The cleanup runs on success, on error and on an empty selection alike. Events
                // are re-enabled before the final search click so that the search handler actually
                // runs.
                TempGridCheckMarkSelection?.ClearSelection();
                SetProgramMessage(string.Empty);
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
                if (splashScreenManager1.IsSplashFormVisible)
                    splashScreenManager1.CloseWaitForm();

                SearchSimpleButton.PerformClick();
            }
        }
        /// <summary>
        /// Sends the IDs of the checked rows, as strings, to DesmarcarPoliza in one call. The
        /// selection is cleared only if that call returns without throwing. The grid is not
        /// re-searched here.
        /// </summary>
        private void DesmarcarPolizaBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            if (bEnableEvents) {
                bEnableEvents = false;
                try {
                    this.Cursor = Cursors.WaitCursor;
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0) {
                        List<string> lstIds = new List<string>();
                        for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++) {
                            CLS_gMaestraInfo iRow = TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo;
                            // Rows that fail the cast are skipped, so the ID list can be shorter
                            // than SelectedCount.
                            if (iRow != null)
                                lstIds.Add(iRow.ID.ToString());
                        }
                        CurrentSettings.m_gMaestraBAL.DesmarcarPoliza(lstIds);
                        TempGridCheckMarkSelection.ClearSelection();
                    }
                } catch (Exception ex) {
                    MessageBox.Show(string.Format("DesmarcarPolizaBarButtonItem_ItemClick: {0}", ex.Message));
                } finally {
                    SetProgramMessage("");
                    this.Cursor = Cursors.Default;
                    bEnableEvents = true;
                }
            }
        }
        /// <summary>
        /// Opens the groups dialog with the current satellite and settings. The cursor is left
        /// unchanged, and only the flag is restored afterwards.
        /// </summary>
        private void VerGruposBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            if (bEnableEvents) {
                bEnableEvents = false;
                try {
                    using (Forms.Grupos.xANC290010 dlgForm = new Forms.Grupos.xANC290010()) {
                        dlgForm.CurrentSatellite = CurrentSatellite;
                        dlgForm.CurrentSettings = CurrentSettings;
                        dlgForm.ShowDialog();
                    }
                } catch (Exception ex) {
                    MessageBox.Show(string.Format("VerGruposBarButtonItem_ItemClick: {0}", ex.Message), "Información",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                } finally {
                    bEnableEvents = true;
                }
            }
        }
        /// <summary>
        /// Passes the checked rows, together with the month and year currently chosen on the form,
        /// to the group-creation dialog xANC300010.
        /// </summary>
        private void CrearGrupoBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            // Unlike the other handlers, the try wraps the guard, so the finally block resets the
            // flag and cursor even when the guard skipped the body.
            try {
                if (bEnableEvents) {
                    bEnableEvents = false;
                    this.Cursor = Cursors.WaitCursor;

                    // An empty or missing selection is reported through the catch below as a
                    // message box.
                    if (TempGridCheckMarkSelection == null)
                        throw new Exception("Debe seleccionar al menos un Comprobante para hacer el Grupo.");
                    if (TempGridCheckMarkSelection.SelectedCount <= 0)
                        throw new Exception("Debe seleccionar al menos un Comprobante para hacer el Grupo.");

                    List<CLS_gMaestraInfo> gMaestraInfoList = new List<CLS_gMaestraInfo>();
                    for (int i = 0; i < TempGridCheckMarkSelection.SelectedCount; i++) {
                        gMaestraInfoList.Add(TempGridCheckMarkSelection.GetSelectedRow(i) as CLS_gMaestraInfo);
                    }
                    if (gMaestraInfoList.Count > 0) {
                        using (AuditaNETVeltevik.Forms.Grupos.xANC300010 dlgForm = new Forms.Grupos.xANC300010()) {
                            dlgForm.CurrentSatellite = CurrentSatellite;
                            dlgForm.CurrentSettings = CurrentSettings;
                            dlgForm.gMaestraList = gMaestraInfoList;
                            // The month combo is zero-based, so index 0 becomes month 1 and index
                            // 11 becomes month 12.
                            dlgForm.MesProceso = MonthComboBoxEdit.SelectedIndex + 1;
                            dlgForm.AnioProceso = Convert.ToInt32(AnioSpinEdit.EditValue);
                            dlgForm.ShowDialog();
                        }
                        // Cleared after the dialog closes, whatever the dialog result; no search
                        // is re-run.
                        TempGridCheckMarkSelection.ClearSelection();
                    }
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "Informacion",
                                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            } finally {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// Opens the classification report dialog only when exactly one grouping is chosen in the
        /// grouping control; otherwise the click does nothing.
        /// </summary>
        private void ReportesBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            if (bEnableEvents) {
                bEnableEvents = false;
                try {
                    this.Cursor = Cursors.WaitCursor;
                    if (ctrL_GeneralAgrupacion1.AgrupacionIdList != null && ctrL_GeneralAgrupacion1.AgrupacionIdList.Count == 1) {
                        // Loads the grouping record by its ID to pass its Id and Nombre to the
                        // report dialog.
                        CLS_AgrupacionesInfo agrupacionInfo = CurrentSettings.AgrupacionesBAL.GetEntityObjects(ctrL_GeneralAgrupacion1.AgrupacionIdList[0]);
                        using (Forms.Clasificaciones.xANC320010 dlgForm = new Forms.Clasificaciones.xANC320010()) {
                            dlgForm.AgrupacionId = agrupacionInfo.Id;
                            dlgForm.GroupName = agrupacionInfo.Nombre;
                            dlgForm.ShowConfigurationButtons = false;

                            dlgForm.Anio = Convert.ToInt32(AnioSpinEdit.EditValue);
                            dlgForm.Mes = MonthComboBoxEdit.SelectedIndex + 1;
                            // Any satellite other than AuditaNET is reported as "Guardata".
                            dlgForm._ProgramName = (CurrentSatellite == SatelliteType.AuditaNET ? "AuditaNET" : "Guardata");
                            // Passing this as owner keeps the report dialog modal over this form.
                            dlgForm.ShowDialog(this);
                            TempGridCheckMarkSelection.ClearSelection();
                            // After the report closes, the selection is cleared and loadActualDate
                            // runs.
                            loadActualDate();
                        }
                    }
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message + ex.StackTrace, "Informacion",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                } finally {
                    SetProgramMessage("");
                    this.Cursor = Cursors.Default;
                    bEnableEvents = true;
                }
            }
        }
        /// <summary>
        /// Hands a single checked voucher to a SINF session: its ID, issuer RFC, UUID and total are
        /// written as session variables keyed by SesionId, and then this form is closed.
        /// </summary>
        private void SelectSINFBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            if (bEnableEvents) {
                bEnableEvents = !bEnableEvents;
                this.Cursor = Cursors.WaitCursor;
                try {
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount > 0) {
                        if (TempGridCheckMarkSelection.SelectedCount > 1) {
                            // More than one checked row is refused. The return still passes
                            // through finally, which restores the flag and cursor.
                            MessageBox.Show("Solo se puede seleccionar un XML, favor de verificar.", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        // With no positive SesionId nothing is written and the form stays open.
                        if (SesionId > 0) {
                            CLS_gMaestraInfo iRow = TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;
                            if (iRow != null) {
                                CLS_SESS_VARS sess_vars = new CLS_SESS_VARS(SesionId.ToString());
                                sess_vars.ConnectionString = stringConexionSINF;
                                sess_vars.putVar("ID_FIELD", iRow.ID.ToString());
                                sess_vars.putVar("RFCEmisor_FIELD", iRow.RFCEmisor);
                                sess_vars.putVar("UUID_FIELD", iRow.uuid);
                                // The total is written in the current culture's number format.
                                sess_vars.putVar("TOTAL_FIELD", iRow.Total.ToString());
                                this.Close();
                            }
                        }
                        // This search runs whether or not the form was closed above, with the flag
                        // briefly enabled so the search handler does not ignore it.
                        bEnableEvents = true;
                        SearchSimpleButton.PerformClick();
                        bEnableEvents = false;
                    }
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Infromación",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                } finally {
                    bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                }
            }
        }
        /// <summary>
        /// Fetches the XML for the single checked voucher by its UUID through GetGenericXML and
        /// shows it in the xANV100010 viewer. The fetched XML is stored on the row object.
        /// </summary>
        private void VerXMLbarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            if (bEnableEvents) {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                try {
                    // Any selection count other than exactly one, including none, ends in the
                    // exception message below.
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount == 1) {
                        using (Forms.xANV100010 dlgForm = new Forms.xANV100010()) {
                            CLS_gMaestraInfo iRow = TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;
                            iRow.XML = CurrentSettings.m_gMaestraBAL.GetGenericXML(iRow.uuid);
                            // An XML that is empty or only whitespace counts as missing.
                            if (string.IsNullOrEmpty(iRow.XML) || string.Compare(iRow.XML.Trim(), string.Empty, true) == 0)
                                throw new Exception("El registro seleccionado no contiene el XML. Algunas ocaciones el SAT no regresa el XML verifique el UUID seleccionado en el portal de contribuyente del SAT.");
                            dlgForm.gMaestraInfo = iRow;
                            dlgForm.ShowDialog();
                        }
                    } else {
                        throw new Exception($"Solo debe seleccionar un xml para poder visualizarlo.");
                    }
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                } finally {
                    bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                    // The selection is cleared after every attempt, successful or not.
                    TempGridCheckMarkSelection?.ClearSelection();
                }
            }
        }
        /// <summary>
        /// Shows a cancelled voucher's cancellation receipt in the same viewer used for XML. The
        /// receipt text replaces the row's XML property before the row object is passed to the
        /// dialog.
        /// </summary>
        private void VerACBarButtonItem_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            if (bEnableEvents) {
                bEnableEvents = false;
                this.Cursor = Cursors.WaitCursor;
                try {
                    if (TempGridCheckMarkSelection != null && TempGridCheckMarkSelection.SelectedCount == 1) {
                        using (Forms.xANV100010 dlgForm = new Forms.xANV100010()) {
                            CLS_gMaestraInfo iRow = TempGridCheckMarkSelection.GetSelectedRow(0) as CLS_gMaestraInfo;
                            // Only cancelled rows that also carry a non-empty AcuseCancelado can
                            // be viewed; either check failing is reported as a message.
                            if (!iRow.Cancelado)
                                throw new Exception($"Este comprobante no está cancelado");
                            string ac = iRow.AcuseCancelado;
                            if (string.IsNullOrEmpty(ac))
                                throw new Exception($"Este comprobante no tiene Acuse de Cancelación");
                            iRow.XML = ac;
                            dlgForm.gMaestraInfo = iRow;
                            dlgForm.ShowDialog();
                        }
                    } else {
                        throw new Exception($"Solo debe seleccionar un xml para poder visualizarlo.");
                    }
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace, "Información",
                                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                } finally {
                    bEnableEvents = true;
                    this.Cursor = Cursors.Default;
                    TempGridCheckMarkSelection?.ClearSelection();
                }
            }
        }
    }
}
