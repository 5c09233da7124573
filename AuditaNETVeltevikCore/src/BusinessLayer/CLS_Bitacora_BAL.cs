using GuardataVeltevikCore.BusinessLayer;

namespace AuditaNETVeltevikCore.BusinessLayer
{
    /// <summary>
    /// AuditaNET's log: the Guardata log, written to the BitacoraSAT table.
    /// </summary>
    public class CLS_Bitacora_BAL : CLS_BitacoraBAL
    {
        public static void pushBitacoraSAT(string Proceso, string Archivo, string Ruta, int Numero, string Estado,
            string Origen, string Observaciones)
        {
            Push("BitacoraSAT", Proceso, Archivo, Ruta, Numero, Estado, Origen, Observaciones);
        }
    }
}
