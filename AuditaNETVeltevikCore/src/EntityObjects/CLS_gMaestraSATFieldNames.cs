/*
 * Maps each abstract column name of CLS_gMaestraInfo.FieldNames to a physical column of the SAT
 * master book. The nested DataBaseFieldName class holds the names as string constants, and each
 * property override returns one of them unchanged. The class therefore holds no state, and all
 * instances give the same answers. CLS_gMaestraSAT_DAL hands an instance out through its FieldName
 * property.
 */
using System;
using GuardataVeltevikCore.EntityObjects;

namespace AuditaNETVeltevikCore.EntityObjects
{
    public class CLS_gMaestraSATFieldNames : CLS_gMaestraInfo.FieldNames
    {
        /// <summary>
        /// Constants are compiled into every assembly that references them, so renaming a column
        /// here reaches those assemblies only after they are rebuilt. The overriding properties
        /// below are read at run time and pick up a change at once.
        /// </summary>
        public class DataBaseFieldName 
        {
            /// <summary>
            /// The only column name here without SAT in it.
            /// </summary>
            public const string ID = "Num_doc";    
            public const string IdPDF = "IdPDFSAT";
            public const string AgrupacionId = "AgrupacionIdSAT";
            /// <summary>
            /// The constant is named Año, but the column is spelled AnioSAT.
            /// </summary>
            public const string Año = "AnioSAT";
            public const string Mes = "MesSAT";
            public const string Cancelado = "CanceladoSAT";
            public const string FechaTimbrado = "FechaTimbradoSAT";
            public const string FechaFacturacion = "FechaFacturacionSAT";
            public const string Origen = "OrigenSAT";
            /// <summary>
            /// The constant and property keep the lowercase name uuid, while the column is UUIDSAT.
            /// </summary>
            public const string uuid = "UUIDSAT";
            public const string Serie = "SerieSAT";
            public const string Folio = "FolioSAT";
            public const string RFCEmisor = "RFCEmisorSAT";
            public const string RFCReceptor = "RFCReceptorSAT";
            public const string RazonSocialEmisor = "RazonSocialEmisorSAT";
            public const string RazonSocialReceptor = "RazonSocialReceptorSAT";
            public const string Subtotal = "SubtotalSAT";
            public const string Iva = "IvaSAT";
            public const string Total = "TotalSAT";
            public const string XML = "XmlSAT";
            public const string TipoComprobante = "TipoComprobanteSAT";
            public const string Moneda = "MonedaSAT";
            public const string TipoDeCambio = "TipoCambioSAT";
            public const string Informacion = "InformacionSAT";
            public const string IsValid = "IsValidSAT";

            // Nomina
            public const string ClaveNomina = "ClaveNominaSAT";
            public const string TipoNomina = "TipoNominaSAT";
            public const string PeriodicidadPago = "PeriodicidadPagoSAT";
            public const string FechaPago = "FechaPagoSAT";
            
            // Para Contabilidad
            public const string PolizaGenerada = "PolizaGeneradaSAT";
            public const string FechaGeneracionPoliza = "FechaGeneracionPolizaSAT";
            public const string CanceladoContabilizado = "CanceladoContabilizadoSAT";
            public const string AcuseCancelado = "AcuseCanceladoSAT";
            public const string Descuento = "DescuentoSAT";
            public const string ISHPorcentaje = "ISHPorcentajeSAT";
            public const string ISHImporte = "ISHImporteSAT";
            /// <summary>
            /// Exposed through the VersionCFDI property; the class has no property named Version.
            /// </summary>
            public const string Version = "VersionSAT";

            public const string FormaDePago = "FormaDePagoSAT";
            public const string MetodoDePago = "MetodoDePagoSAT";
            /// <summary>
            /// EstatusSAT and FechaIniSAT already end in SAT, so their column names are the same as
            /// the constant names.
            /// </summary>
            public const string EstatusSAT = "EstatusSAT";
            public const string FechaIniSAT = "FechaIniSAT";
            /// <summary>
            /// The constant FechaUltSAT maps to a column with a different name,
            /// FechaActualizacionSAT.
            /// </summary>
            public const string FechaUltSAT = "FechaActualizacionSAT";
            public const string MontoPago = "MontoPagoSAT";
            public const string FechaCancelacion = "FechaCancelacionSAT";
            public const string FechaCambioEstatus = "FechaCambioEstatusSAT";

            // Nuevos CFDI 4.0
            public const string LugarExpedicion = "LugarExpedicionSAT";

            // Observaciones para documentos de nomina
            public const string Observaciones1 = "ObservacionesSAT1";
            /// <summary>
            /// The observation columns put the number after the suffix: Observaciones2 maps to
            /// ObservacionesSAT2, not Observaciones2SAT.
            /// </summary>
            public const string Observaciones2 = "ObservacionesSAT2";
            public const string Observaciones3 = "ObservacionesSAT3";
            public const string Observaciones4 = "ObservacionesSAT4";
            public const string Observaciones5 = "ObservacionesSAT5";
        }

        /// <summary>
        /// Each override returns the matching DataBaseFieldName constant, so ID gives Num_doc. Code
        /// written against the base FieldNames type gets these columns only when it holds an
        /// instance of this class.
        /// </summary>
        public override string ID
        {
            get
            {
                return DataBaseFieldName.ID;
            }
        }

        public override string IdPDF
        {
            get
            {
                return DataBaseFieldName.IdPDF;
            }
        }

        public override string AgrupacionId
        {
            get
            {
                return DataBaseFieldName.AgrupacionId;
            }
        }

        /// <summary>
        /// A query built from this property reads AnioSAT, the spelling stored in the constant.
        /// </summary>
        public override string Año
        {
            get
            {
                return DataBaseFieldName.Año;
            }
        }

        public override string Mes
        {
            get
            {
                return DataBaseFieldName.Mes;
            }
        }

        public override string Cancelado
        {
            get
            {
                return DataBaseFieldName.Cancelado;
            }
        }

       
        public override string FechaTimbrado
        {
            get
            {
                return DataBaseFieldName.FechaTimbrado;
            }
        }

        public override string FechaFacturacion
        {
            get
            {
                return DataBaseFieldName.FechaFacturacion;
            }
        }

        public override string Origen
        {
            get
            {
                return DataBaseFieldName.Origen;
            }
        }

        /// <summary>
        /// Returns UUIDSAT; the casing of the property name and the column differ.
        /// </summary>
        public override string uuid
        {
            get
            {
                return DataBaseFieldName.uuid;
            }
        }

        public override string Serie
        {
            get
            {
                return DataBaseFieldName.Serie;
            }
        }

        public override string Folio
        {
            get
            {
                return DataBaseFieldName.Folio;
            }
        }

        public override string RFCEmisor
        {
            get
            {
                return DataBaseFieldName.RFCEmisor;
            }
        }

        public override string RFCReceptor
        {
            get
            {
                return DataBaseFieldName.RFCReceptor;
            }
        }

        public override string RazonSocialEmisor
        {
            get
            {
                return DataBaseFieldName.RazonSocialEmisor;
            }
        }

        public override string RazonSocialReceptor
        {
            get
            {
                return DataBaseFieldName.RazonSocialReceptor;
            }
        }

        public override string Subtotal
        {
            get
            {
                return DataBaseFieldName.Subtotal;
            }
        }

        public override string Iva
        {
            get
            {
                return DataBaseFieldName.Iva;
            }
        }

        public override string Total
        {
            get
            {
                return DataBaseFieldName.Total;
            }
        }

        public override string XML
        {
            get
            {
                return DataBaseFieldName.XML;
            }
        }

        public override string TipoComprobante
        {
            get
            {
                return DataBaseFieldName.TipoComprobante;
            }
        }

        public override string Moneda
        {
            get
            {
                return DataBaseFieldName.Moneda;
            }
        }

        public override string TipoDeCambio
        {
            get
            {
                return DataBaseFieldName.TipoDeCambio;
            }
        }

        public override string Informacion
        {
            get
            {
                return DataBaseFieldName.Informacion;
            }
        }

        public override string IsValid
        {
            get
            {
                return DataBaseFieldName.IsValid;
            }
        }

        public override string ClaveNomina
        {
            get
            {
                return DataBaseFieldName.ClaveNomina;
            }
        }

        public override string TipoNomina
        {
            get
            {
                return DataBaseFieldName.TipoNomina;
            }
        }

        public override string PeriodicidadPago
        {
            get
            {
                return DataBaseFieldName.PeriodicidadPago;
            }
        }

        public override string FechaPago
        {
            get
            {
                return DataBaseFieldName.FechaPago;
            }
        }

        public override string PolizaGenerada
        {
            get
            {
                return DataBaseFieldName.PolizaGenerada;
            }
        }

        public override string FechaGeneracionPoliza
        {
            get
            {
                return DataBaseFieldName.FechaGeneracionPoliza;
            }
        }

        public override string CanceladoContabilizado
        {
            get
            {
                return DataBaseFieldName.CanceladoContabilizado;
            }
        }

        public override string AcuseCancelado
        {
            get
            {
                return DataBaseFieldName.AcuseCancelado;
            }
        }

        public override string Descuento
        {
            get
            {
                return DataBaseFieldName.Descuento;
            }
        }

        public override string ISHPorcentaje
        {
            get
            {
                return DataBaseFieldName.ISHPorcentaje;
            }
        }

        public override string ISHImporte
        {
            get
            {
                return DataBaseFieldName.ISHImporte;
            }
        }

        /// <summary>
        /// The base class names this property VersionCFDI; it returns DataBaseFieldName.Version,
        /// which is VersionSAT.
        /// </summary>
        public override string VersionCFDI
        {
            get
            {
                return DataBaseFieldName.Version;
            }
        }

        public override string FormaDePago
        {
            get
            {
                return DataBaseFieldName.FormaDePago;
            }
        }

        public override string MetodoDePago
        {
            get
            {
                return DataBaseFieldName.MetodoDePago;
            }
        }

        /// <summary>
        /// The property, constant and column all share the name EstatusSAT.
        /// </summary>
        public override string EstatusSAT
        {
            get
            {
                return DataBaseFieldName.EstatusSAT;
            }
        }

        public override string FechaIniSAT
        {
            get
            {
                return DataBaseFieldName.FechaIniSAT;
            }
        }

        /// <summary>
        /// Returns FechaActualizacionSAT, not a column called FechaUltSAT.
        /// </summary>
        public override string FechaUltSAT
        {
            get
            {
                return DataBaseFieldName.FechaUltSAT;
            }
        }

        public override string MontoPago
        {
            get
            {
                return DataBaseFieldName.MontoPago;
            }
        }

        public override string FechaCancelacion
        {
            get
            {
                return DataBaseFieldName.FechaCancelacion;
            }
        }

        public override string FechaCambioEstatus
        {
            get
            {
                return DataBaseFieldName.FechaCambioEstatus;
            }
        }

        // CFDI 4.0
        public override string LugarExpedicion
        {
            get
            {
                return DataBaseFieldName.LugarExpedicion;
            }
        }
       
        // Observaciones para documentos Nomina
        public override string Observaciones1
        {
            get
            {
                return DataBaseFieldName.Observaciones1;
            }
        }

        /// <summary>
        /// Observaciones2 through Observaciones5 follow the same pattern as Observaciones1, giving
        /// ObservacionesSAT2 to ObservacionesSAT5.
        /// </summary>
        public override string Observaciones2
        {
            get
            {
                return DataBaseFieldName.Observaciones2;
            }
        }
        
        public override string Observaciones3
        {
            get
            {
                return DataBaseFieldName.Observaciones3;
            }
        }

        public override string Observaciones4
        {
            get
            {
                return DataBaseFieldName.Observaciones4;
            }
        }
        
        /// <summary>
        /// Last of the five observation columns. Adding a sixth needs a constant in
        /// DataBaseFieldName and an override here, and the override compiles only if the base
        /// FieldNames type declares that property.
        /// </summary>
        public override string Observaciones5
        {
            get
            {
                return DataBaseFieldName.Observaciones5;
            }
        }
    }
}
