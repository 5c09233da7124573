// Stand-in for Crystal Reports (CrystalDecisions), a renderer: a ReportDocument takes the path of its
// report and parameter values, and exports a one-page PDF naming the report and those values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CrystalDecisions.Shared;

namespace CrystalDecisions.Shared
{
    public enum ExportFormatType { PortableDocFormat }
}

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : IDisposable
    {
        string path;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>
        /// This stub only stores the path and never opens the file, so a missing report loads
        /// without error. Crystal Reports' Load throws for a report it can't open.
        /// </summary>
        public void Load(string path)
        {
            this.path = path;
            parameters.Clear();
        }

        public void SetParameterValue(string name, object value)
        {
            parameters[name] = value;
        }

        /// <summary>
        /// This stub ignores the format argument and always writes the one-page PDF built by Pdf,
        /// where Crystal Reports renders the report's own design.
        /// </summary>
        public void ExportToDisk(ExportFormatType format, string file)
        {
            if (path == null)
                throw new InvalidOperationException("Load report failed.");
            List<string> lines = new List<string> { "Reporte: " + Path.GetFileName(path) };
            lines.AddRange(parameters.Select(p => string.Format("{0} = {1}", p.Key, p.Value)));
            File.WriteAllBytes(file, Pdf(lines));
        }

        public void Close()
        {
            path = null;
            parameters.Clear();
        }

        public void Dispose() => Close();

        /// <summary>A PDF 1.4 file with one page showing the lines in Helvetica (Latin-1 text).</summary>
        static byte[] Pdf(List<string> lines)
        {
            string text = "BT /F1 12 Tf 14 TL 72 720 Td " + string.Concat(lines.Select(l => "(" + l.Replace(@"\", @"\\").Replace("(", @"\(").Replace(")", @"\)") + ") Tj T* ")) + "ET";
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.AppendFormat("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]);
            }
            int xref = pdf.Length;
            pdf.AppendFormat("xref\n0 {0}\n0000000000 65535 f \n", objects.Length + 1);
            foreach (int offset in offsets)
                pdf.AppendFormat("{0:D10} 00000 n \n", offset);
            pdf.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Length + 1, xref);
            return pdf.ToString().Select(c => c < 256 ? (byte)c : (byte)'?').ToArray();
        }
    }
}
