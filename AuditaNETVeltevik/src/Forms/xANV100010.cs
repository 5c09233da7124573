/*
 * A read-only window that shows the XML text of the voucher set in gMaestraInfo, re-indented when
 * that text parses as XML.
 */
using System;
using System.Windows.Forms;
using System.Xml.Linq;
using GuardataVeltevikCore.EntityObjects;

namespace AuditaNETVeltevik.Forms
{
    /// <summary>
    /// Visor del XML de un comprobante: muestra gMaestraInfo.XML con sangría, sólo lectura.
    /// </summary>
    public class xANV100010 : Form
    {
        public CLS_gMaestraInfo gMaestraInfo { get; set; }
        internal readonly TextBox XMLTextBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new System.Drawing.Font("Monospace", 9) };

        public xANV100010()
        {
            Text = "XML del comprobante";
            Width = 800;
            Height = 600;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(XMLTextBox);
            // The text is read on Load, so gMaestraInfo must be set before the form is shown. A
            // null voucher or null XML makes Parse throw, Indent returns null, and the box shows
            // empty.
            Load += (s, e) => XMLTextBox.Text = Indent(gMaestraInfo?.XML);
        }

        static string Indent(string xml)
        {
            // XDocument.ToString writes the document indented and drops any XML declaration. Text
            // that is not well-formed throws and is shown unchanged.
            try { return XDocument.Parse(xml).ToString(); }
            catch { return xml; }
        }
    }
}
