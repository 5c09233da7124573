/*
 * Declares nested types for the form: a settings struct that groups naming strings, display flags
 * and business-layer objects, a struct pairing a name with a consulted flag, and a two-value enum.
 */
using GuardataVeltevikCore.BusinessLayer;
using GuardataVeltevikCore.EntityObjects;
using LORVAVEX.MINETRA.WinForms;
using System;

namespace AuditaNETVeltevik.Forms
{
    public partial class xANC110010_MISATIX : eBookGeneralRibbonForm
    {
        #region Propiedades
        #region Structs
        /// <summary>
        /// Being a struct, assigning or passing it copies its fields, so changes made to a copy do
        /// not reach the original.
        /// </summary>
        public struct GeneralSettings
        {
            public String OutputNameFormat;
            public String ReportNamegComprobante;
            public String ReportNamegRecibos;
            public String SatelliteName;
            public String IdEspirit;
            public Int32 TipoMigracion;
            public Boolean ImportEspirit;
            public Boolean ShowTaxes;
            public Boolean ShowTaxesDetail;
            public Boolean ShowTaxesSum;
            public CLS_GruposComprobantesBAL GruposBAL;
            public CLS_GruposNombresBAL GruposNombresBAL;
            public CLS_gMaestraBAL m_gMaestraBAL;
            public CLS_AgrupacionesBAL AgrupacionesBAL;
            public CLS_gComprobanteBAL ComprobanteBAL;
            public CLS_ReciboBAL ReciboBAL;
            public CLS_gMaestraInfo.FieldNames FieldsMaestra;
        }

        public struct OrigenStruct
        {
            public String Nombre;
            /// <summary>
            /// Defaults to false in a default-initialized instance, with Nombre null.
            /// </summary>
            public Boolean Consultado;
        }

        /// <summary>
        /// Values follow declaration order: Guardata is 0 and AuditaNET is 1, so
        /// default(SatelliteType) is Guardata.
        /// </summary>
        public enum SatelliteType
        {
            Guardata,
            AuditaNET
        }
        #endregion
        #endregion Propiedades
    }
}
