// Stand-in for Guardata's CFDI XML reader (GuardataVeltevikCore CLS_IoXMLBAL): finds a voucher's
// Addenda element.
using System.Xml;

namespace GuardataVeltevikCore.BusinessLayer
{
    public class CLS_IoXMLBAL
    {
        /// <summary>The Addenda element (any prefix) of the parsed XML; null when it has none.</summary>
        public XmlNode GetAddendaNode(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.SelectSingleNode("//*[local-name()='Addenda']");
        }
    }
}
