// Stand-in for Guardata's voucher entity (GuardataVeltevikCore, another product of the maker): one
// voucher of the gMaestra book, and FieldNames, the book's column for each of its fields (Guardata's
// own column names; AuditaNET's CLS_gMaestraSATFieldNames overrides them with the SAT columns).
using System;

namespace GuardataVeltevikCore.EntityObjects
{
    public class CLS_gMaestraInfo
    {
        public int ID { get; set; }
        public int IdPDF { get; set; }
        public int AgrupacionId { get; set; }
        public int Año { get; set; }
        public int Mes { get; set; }
        public bool Cancelado { get; set; }
        public DateTime FechaTimbrado { get; set; }
        public DateTime FechaFacturacion { get; set; }
        public string Origen { get; set; }
        public string uuid { get; set; }
        public string Serie { get; set; }
        public string Folio { get; set; }
        public string RFCEmisor { get; set; }
        public string RFCReceptor { get; set; }
        public string RazonSocialEmisor { get; set; }
        public string RazonSocialReceptor { get; set; }
        public double Subtotal { get; set; }
        public double Iva { get; set; }
        public double Total { get; set; }
        public string XML { get; set; }
        public string TipoComprobante { get; set; }
        public string Moneda { get; set; }
        public double TipoDeCambio { get; set; }
        public string Informacion { get; set; }
        public bool IsValid { get; set; }
        public string ClaveNomina { get; set; }
        public string TipoNomina { get; set; }
        public string PeriodicidadPago { get; set; }
        public DateTime FechaPago { get; set; }
        public bool PolizaGenerada { get; set; }
        public DateTime FechaGeneracionPoliza { get; set; }
        public bool CanceladoContabilizado { get; set; }
        public string AcuseCancelado { get; set; }
        public double Descuento { get; set; }
        public double ISHPorcentaje { get; set; }
        public double ISHImporte { get; set; }
        public string VersionCFDI { get; set; }
        public string FormaDePago { get; set; }
        public string MetodoDePago { get; set; }
        public string EstatusSAT { get; set; }
        public DateTime FechaIniSAT { get; set; }
        public DateTime FechaUltSAT { get; set; }
        public double MontoPago { get; set; }
        public DateTime FechaCancelacion { get; set; }
        public DateTime FechaCambioEstatus { get; set; }
        public string LugarExpedicion { get; set; }
        public string Observaciones1 { get; set; }
        public string Observaciones2 { get; set; }
        public string Observaciones3 { get; set; }
        public string Observaciones4 { get; set; }
        public string Observaciones5 { get; set; }
        /// <summary>Set once the amounts were converted to local currency.</summary>
        public bool SeConvirtioMXN { get; set; }

        public class FieldNames
        {
            public virtual string ID => "ID";
            public virtual string IdPDF => "IdPDF";
            public virtual string AgrupacionId => "AgrupacionId";
            public virtual string Año => "Año";
            public virtual string Mes => "Mes";
            public virtual string Cancelado => "Cancelado";
            public virtual string FechaTimbrado => "FechaTimbrado";
            public virtual string FechaFacturacion => "FechaFacturacion";
            public virtual string Origen => "Origen";
            public virtual string uuid => "uuid";
            public virtual string Serie => "Serie";
            public virtual string Folio => "Folio";
            public virtual string RFCEmisor => "RFCEmisor";
            public virtual string RFCReceptor => "RFCReceptor";
            public virtual string RazonSocialEmisor => "RazonSocialEmisor";
            public virtual string RazonSocialReceptor => "RazonSocialReceptor";
            public virtual string Subtotal => "Subtotal";
            public virtual string Iva => "Iva";
            public virtual string Total => "Total";
            public virtual string XML => "XML";
            public virtual string TipoComprobante => "TipoComprobante";
            public virtual string Moneda => "Moneda";
            public virtual string TipoDeCambio => "TipoDeCambio";
            public virtual string Informacion => "Informacion";
            public virtual string IsValid => "IsValid";
            public virtual string ClaveNomina => "ClaveNomina";
            public virtual string TipoNomina => "TipoNomina";
            public virtual string PeriodicidadPago => "PeriodicidadPago";
            public virtual string FechaPago => "FechaPago";
            public virtual string PolizaGenerada => "PolizaGenerada";
            public virtual string FechaGeneracionPoliza => "FechaGeneracionPoliza";
            public virtual string CanceladoContabilizado => "CanceladoContabilizado";
            public virtual string AcuseCancelado => "AcuseCancelado";
            public virtual string Descuento => "Descuento";
            public virtual string ISHPorcentaje => "ISHPorcentaje";
            public virtual string ISHImporte => "ISHImporte";
            public virtual string VersionCFDI => "VersionCFDI";
            public virtual string FormaDePago => "FormaDePago";
            public virtual string MetodoDePago => "MetodoDePago";
            public virtual string EstatusSAT => "EstatusSAT";
            public virtual string FechaIniSAT => "FechaIniSAT";
            public virtual string FechaUltSAT => "FechaUltSAT";
            public virtual string MontoPago => "MontoPago";
            public virtual string FechaCancelacion => "FechaCancelacion";
            public virtual string FechaCambioEstatus => "FechaCambioEstatus";
            public virtual string LugarExpedicion => "LugarExpedicion";
            public virtual string Observaciones1 => "Observaciones1";
            public virtual string Observaciones2 => "Observaciones2";
            public virtual string Observaciones3 => "Observaciones3";
            public virtual string Observaciones4 => "Observaciones4";
            public virtual string Observaciones5 => "Observaciones5";
        }
    }
}
