// Stand-in for the maker's report runner (eBook CLS_Report): shows a report in a non-modal window
// titled with its name and listing its parameter values, and loads Crystal files (CrystalDecisions
// stand-in) with their parameter values.
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_Report
    {
        public void PerformReport(int reportId, ArrayList parameters, int x)
        {
            CLS_ReportInfo report = new CLS_ReportDAL().GetReport(reportId);
            if (report == null)
                throw new Exception(string.Format("No existe el reporte {0}.", reportId));
            string[] values = parameters.Cast<object>().Select((p, i) => string.Format("Parámetro {0}: {1}", i + 1, p)).ToArray();
            Form frm = new Form { Text = report.Name, Width = 480, Height = 320 };
            frm.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, Text = string.Join(Environment.NewLine, values) });
            frm.Show();
        }

        public static ReportDocument LoadRPT(string path, Hashtable parameterValues)
        {
            ReportDocument document = new ReportDocument();
            document.Load(path);
            if (parameterValues != null)
                foreach (DictionaryEntry p in parameterValues)
                    document.SetParameterValue(p.Key.ToString(), p.Value);
            return document;
        }
    }
}
