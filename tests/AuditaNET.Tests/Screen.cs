using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using AuditaNETVeltevik.Classes;
using AuditaNETVeltevik.Controls;
using AuditaNETVeltevik.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.MINETRA.WinForms.Common;
using Xunit;

namespace AuditaNET.Tests
{
    /// <summary>Opens the vouchers screen through the ANAA option and drives it as a person would.</summary>
    public static class Screen
    {
        public static void Run(Action<xANC110012, Dialogs> body, params string[] parameters) =>
            Open(body, () => new CLS_MenuOptions("ANAA") { ParameterList = parameters.ToList() }.PerformOption());

        /// <summary>Runs the body on the screen that open shows modally, then closes it.</summary>
        public static void Open(Action<xANC110012, Dialogs> body, Action open)
        {
            Exception error = null;
            bool ran = false;
            using (Dialogs dialogs = new Dialogs())
            {
                dialogs.On<xANC110012>(f =>
                {
                    try { body(f, dialogs); ran = true; }
                    catch (Exception e) { error = e; }
                    finally { f.Close(); }
                });
                open();
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            Assert.True(ran);
        }

        public static T Field<T>(this xANC110012 f, string name) => ProgramTests.Field<T>(f, name);
        public static CTRL_GeneralAgrupacion Pivot(this xANC110012 f) => f.Field<CTRL_GeneralAgrupacion>("ctrL_GeneralAgrupacion1");
        public static GridView View(this xANC110012 f) => f.ImportGrid1View;
        public static GridCheckBoxRowSelector Selector(this xANC110012 f) => f.Field<GridCheckBoxRowSelector>("TempGridCheckMarkSelection");
        public static List<CLS_gMaestraInfo> Rows(this xANC110012 f) => Enumerable.Range(0, f.View().RowCount).Select(i => (CLS_gMaestraInfo)f.View().GetRow(i)).ToList();

        /// <summary>Waits until the screen takes clicks again (summary and vouchers loaded).</summary>
        public static void Wait(this xANC110012 f) => Dialogs.Pump(() => f.bEnableEvents && f.Pivot().pivot.Enabled);

        public static void Search(this xANC110012 f, int year, int month, int finalMonth = 0, bool wait = true)
        {
            f.AnioSpinEdit.EditValue = year;
            f.MonthComboBoxEdit.SelectedIndex = month - 1;
            if (finalMonth > 0) f.Field<ComboBoxEdit>("MesFinalcomboBoxEdit").SelectedIndex = finalMonth - 1;
            f.SearchSimpleButton.PerformClick();
            if (wait) f.Wait();
        }

        /// <summary>Chooses a row of the summary pivot, as a click does, and waits for its vouchers.</summary>
        public static void Choose(this xANC110012 f, int pivotRow)
        {
            f.Pivot().FocusRow(pivotRow);
            f.Wait();
        }

        public static void Press(this xANC110012 f, string button) => f.Field<BarButtonItem>(button).PerformClick();

        /// <summary>Checks the grid's rows of these voucher IDs in the check-box selector.</summary>
        public static void Select(this xANC110012 f, params int[] ids)
        {
            f.Selector().ClearSelection();
            List<CLS_gMaestraInfo> rows = f.Rows();
            foreach (int id in ids) f.Selector().SelectRow(rows.FindIndex(x => x.ID == id), true);
        }
    }
}
