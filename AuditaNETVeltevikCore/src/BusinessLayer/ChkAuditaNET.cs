/*
 * Installs and verifies this module's database structures and client settings inside one set of
 * connections and transactions. ExecuteAssemblyBookStructure opens the connections and publishes
 * them through the static SqlHelper.CHKConnections. It then adds a required configuration column,
 * runs the base structure check, registers the default report and places the background image
 * before committing. Any failure closes the wait form, rolls back and rethrows. The other
 * overrides give the host its name, icon, an empty URL and an empty list of default books. The
 * menu helpers return an existing option matched by caption before creating one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.BusinessLayer;
using LORVAVEX.MINETRA.WinForms;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;
using LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.EVRERA.Clases;

namespace AuditaNETVeltevikCore.BusinessLayer
{
    public class ChkAuditaNET : CLS_AssemblyStructure
    {
        /// <summary>
        /// This public constant is compiled into referencing assemblies; GetAssemblyName returns
        /// the resource string instead of this value.
        /// </summary>
        public const string m_AssemblyName = "AuditaNETVeltevik";
        private const string m_AssemblyDescription = "";
        private const string m_DefaultGuardataExe = "AuditaNETVeltevik.exe";
        private const string m_DefaultIntegradorCode = "eIntegradorTrabajadores";
    
        public ChkAuditaNET()
        {
        }

        #region Métodos
        public override string GetAssemblyName()
        {
            return Properties.Resources.ProgramName;
        }
        
        public override string GetAssemblyDescription()
        {
            return Properties.Resources.ProgramDescription;
        }

        /// <summary>
        /// Icono representativo del Ensamblado.
        /// </summary>
        /// <returns></returns>
        public override System.Drawing.Image GetAssemblyIcon()
        {
            return Properties.Resources.auditanetICON;
        }

        /// <summary>
        /// Retorna la dirección Web de contacto del Ensamblado.
        /// </summary>
        /// <returns></returns>
        public override string GetAssemblyUrl()
        {
            return "";
        }

        /// <summary>
        /// Colección de objetos que representan las estructuras
        /// predeterminadas del Ensamblado.
        /// </summary>
        public override List<CLS_BookStructure> GetDefaultBookStruct()
        {
            // A new, empty list on each call, so callers get no default book structures from this
            // module and can add to it without affecting later calls.
            List<CLS_BookStructure> bookStruc = new List<CLS_BookStructure>();
            return bookStruc;
        }

        /// <summary>
        /// Ejecuta la estructura del Ensamblado.
        /// </summary>
        /// <returns></returns>
        public override int ExecuteAssemblyBookStructure()
        {
            CLS_CHKConnections chkConnections = new CLS_CHKConnections();
            // Stays 0 unless the base structure run assigns it.
            int result = 0;

            try
            {
                // Every later step in this try runs while these connections and transactions are
                // open; they end either with the commit below or with the rollback in the catch.
                chkConnections.StartConnectionsAndTransactions();
                // Reflection over the public properties of chkConnections: if every one is still
                // null after starting, nothing was opened, so the whole check is skipped and the
                // method falls through to return 0.
                bool objectsWithOutConnections = chkConnections.GetType().GetProperties().All(p => p.GetValue(chkConnections) == null);
                if (!objectsWithOutConnections)
                {
                    // Stored in the static slot that the catch block tests before rolling back;
                    // nothing in this class clears it afterwards.
                    SqlHelper.CHKConnections = chkConnections;

                    // The wait form is shown before the long checks and closed before the commit;
                    // on a failure the catch below closes it.
                    DevExpress.XtraSplashScreen.SplashScreenManager.ShowForm(new Form(), typeof(LORVAVEX.MINETRA.WinForms.WaitForm1),
                    true, true, false);
                    DevExpress.XtraSplashScreen.SplashScreenManager.Default.SetWaitFormDescription("Verificando estructuras...");
                                        
                    // Runs before the base structure check, so the BackupFrecuency column already
                    // exists when that check and the later steps run.
                    RequiredColumns();
                    // On success, the base class's return value becomes this method's result.
                    result = base.ExecuteAssemblyBookStructure();
                    
                    fillDefaultDataSource();                    
                    verifyDefaultReport();
                    verifyDefaultSubsets();
                    verifyDefaultIntegrador();
                    verifyDefaultStoredProcedures();
                    verifyDefaultFunctions();
                    verifyDefaultCube();

                    // The visibility test skips the description update if the wait form is no
                    // longer showing.
                    if (DevExpress.XtraSplashScreen.SplashScreenManager.Default.IsSplashFormVisible)
                        DevExpress.XtraSplashScreen.SplashScreenManager.Default.SetWaitFormDescription("Verificando el menú...");
                    verifyAuditaNETMenu();
                    verifyAuditaNETRibbon();
                    InstallBackgroundImage();

                    if (DevExpress.XtraSplashScreen.SplashScreenManager.Default != null && DevExpress.XtraSplashScreen.SplashScreenManager.Default.IsSplashFormVisible)
                    {
                        DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm();
                    }
                    
                    // The commit comes only after the wait form is closed and every step has
                    // succeeded; an exception in any step skips it and goes to the rollback
                    // instead.
                    chkConnections.CloseWithCommit();

                    return result;
                }
            }
            catch (Exception ex)
            {
                // Closes the wait form only if one is showing, since the failure can happen before
                // or after it was shown.
                if (DevExpress.XtraSplashScreen.SplashScreenManager.Default != null && DevExpress.XtraSplashScreen.SplashScreenManager.Default.IsSplashFormVisible)
                    DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm();
                // The test reads the static slot, which this method assigns only after the
                // connections have started.
                if (SqlHelper.CHKConnections != null)
                {
                    chkConnections.CloseWithRollBack();
                }
                // The rethrown exception carries only the original message, prefixed with the
                // method name.
                throw new Exception(string.Format("ExecuteAssemblyBookStructure: {0}", ex.Message));
            }

            // Reached only when every connection property was null, so the result is 0.
            return result;
        }

        /// <summary>
        /// Se agregan las ampliaciones que requiere el AuditaNeT
        /// </summary>
        private void RequiredColumns()
        {
            try
            {
                // Running this again has no further effect: the column is added only when
                // sys.columns has no BackupFrecuency entry for dbCONFIG99. NOT NULL with
                // DEFAULT(1) fills existing rows with 1. The statement uses the Estuder connection
                // string, not the system one used for reports.
                string statement =
                    @"IF NOT EXISTS(SELECT 1 FROM sys.columns 
                      WHERE Name = N'BackupFrecuency' AND Object_ID = Object_ID(N'dbCONFIG99'))
                      BEGIN
                      ALTER TABLE[dbCONFIG99]
                      ADD[BackupFrecuency] INT NOT NULL DEFAULT(1) 
                      END";
                SqlHelper.ExecuteNonQuery(statement, CONFIG.EstuderConnectionString);
            }
            catch (Exception ex)
            {
                // When nested in ExecuteAssemblyBookStructure, the message reads
                // "ExecuteAssemblyBookStructure: RequiredColumns: " followed by the SQL error
                // text.
                throw new Exception(string.Format("RequiredColumns: {0}", ex.Message));
            }
        }
        #endregion

        #region Funciones de Menú

        private void fillDefaultDataSource()
        {
        }

        private void verifyDefaultReport()
        {
            // The returned report id is not kept; this step only creates or updates the stored
            // report.
            CLS_Reports_BAL rep = new CLS_Reports_BAL();
            rep.GetOrCreateResumenMensualByDateRange();
        }

        private void verifyDefaultSubsets()
        { }

        private void verifyDefaultIntegrador()
        {
        }

        private void verifyDefaultStoredProcedures()
        {}

        private void verifyDefaultFunctions()
        {}

        private void verifyDefaultCube()
        { }

        private void verifyAuditaNETMenu()
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        private void RepairMenu()
        {
            try
            {
                System.Text.StringBuilder query = new System.Text.StringBuilder();
                // Rewrites the menu file rows whose PARAM01 and ProgramCode match the given
                // values. Rewritten rows no longer match the WHERE clause, so running it again
                // changes nothing.
                query.AppendLine("update dbDBFILE01 set PARAM01='&USR &PASS ANFD 1', ARCHIVO01='AuditaNET.exe' where PARAM01='&USR &PASS GAW 1' and ProgramCode='Auditanet'");
                SqlHelper.ExecuteNonQuery(query.ToString(), CONFIG.EstuderConnectionString);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("RepairMenu: {0}", ex.Message));
            }
        }
        #endregion

        #region Métodos Auxiliares
        /// <summary>
        /// Checks the existing options by caption before creating one, so repeated runs get the
        /// same id back instead of adding duplicates. The match uses OptionName alone and ignores
        /// ParentId, and Find returns the first match. A null Menus list always creates a new item.
        /// </summary>
        public int CreateMenuItem(CLS_MENU MenuBAL, List<CLS_MenuInfo> Menus, int ParentId,
            string Caption, string Description, string ProgramCode)
        {
            if (Menus != null)
            {
                CLS_MenuInfo myMENU = Menus.Find(x => x.OptionName == Caption);
                if (myMENU != null)
                    return myMENU.Id;
            }

            return MenuBAL.CreateMenuItem(ParentId, Caption, Description, ProgramCode);
        }

        /// <summary>
        /// Same caption-first lookup as CreateMenuItem, for an option bound to an OptionId; an
        /// empty string is passed as the menu call's final argument.
        /// </summary>
        public int CreateMenuOption(CLS_MENU MenuBAL, List<CLS_MenuInfo> Menus, int ParentId,
            string Caption, string Description, string OptionType, int OptionId,
            byte[] Icon, string UrlDocumentation, string ProgramCode)
        {
            if (Menus != null)
            {
                CLS_MenuInfo myMENU = Menus.Find(x => x.OptionName == Caption);
                if (myMENU != null)
                    return myMENU.Id;
            }

            return MenuBAL.CreateMenuOption(ParentId, Caption, Description, OptionType,
                OptionId, Icon, UrlDocumentation, ProgramCode, "");
        }

        /// <summary>
        /// Overload for an option that launches an assembly with parameters; the lookup and the
        /// final empty argument work as in the other overload.
        /// </summary>
        public int CreateMenuOption(CLS_MENU MenuBAL, List<CLS_MenuInfo> Menus, int ParentId,
            string Caption, string Description, string OptionType, string AssemblyPath, string Parameters,
            byte[] Icon, string UrlDocumentacion, string ProgramCode)
        {
            if (Menus != null)
            {
                CLS_MenuInfo myMENU = Menus.Find(x => x.OptionName == Caption);
                if (myMENU != null)
                    return myMENU.Id;
            }

            return MenuBAL.CreateMenuOption(ParentId, Caption, Description, OptionType,
                AssemblyPath, Parameters, Icon, UrlDocumentacion, ProgramCode, "");
        }
        #endregion

        #region Funciones Ribbon
        private void verifyAuditaNETRibbon()
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion 

        #region Métodos Auxiliares
        private bool InstallBackgroundImage()
        {
            string resourceName = "auditanetICON.png";
            // The file is placed in the process's current working directory, which need not be the
            // executable's folder.
            string fileName = System.IO.Path.Combine(Environment.CurrentDirectory, resourceName);

            // Written only when missing, so an existing file with this name is left as it is and
            // is the one installed.
            if (!System.IO.File.Exists(fileName))
            {
                byte[] buffer = CLS_Image.ConvertImageToByteArray(Properties.Resources.auditanetICON, System.Drawing.Imaging.ImageFormat.Png);
                CLS_FileAccess.WriteFile(fileName, buffer);
            }

            // Checked again in case the write did not produce the file; the configuration is set
            // only when the file exists.
            if (System.IO.File.Exists(fileName))
            {
                CLS_ClientConfiguration CFGBal = new CLS_ClientConfiguration();
                CFGBal.InstallBackgroundImage(fileName);
            }

            // Returns true on every path, whether or not the image was installed.
            return true;
        }
        #endregion
    }
}
