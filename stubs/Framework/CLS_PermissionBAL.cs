// Stand-in for the maker's permissions (eBook CLS_PermissionBAL, CLS_PERMISOS): the Pass database's
// table Permisos (Usuario, Programa, Indice, Permitido) for the signed-in user.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LORVAVEX.EVRERA.DataAccess;
using LORVAVEX.EVRERA.GLOBAL;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects
{
    public class CLS_PERMISOS
    {
        readonly HashSet<int> allowed;

        public CLS_PERMISOS(IEnumerable<int> allowed)
        {
            this.allowed = new HashSet<int>(allowed);
        }

        /// <summary>Whether the permission of that index is granted; false when it is missing.</summary>
        public bool this[int index] => allowed.Contains(index);
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    public class CLS_PermissionBAL
    {
        public CLS_PERMISOS GetUserPermissionsOverAuditaNet() => GetPermissions("AuditaNET");

        public CLS_PERMISOS GetUserPermissionsOverGuardata() => GetPermissions("Guardata");

        /// <summary>The user's permissions over the program; null when the user has none there.</summary>
        static CLS_PERMISOS GetPermissions(string program)
        {
            DataTable permisos = SqlHelper.Table(SqlHelper.Open(CONFIG.PassConnectionString), "Permisos", "Usuario", "Programa", "Indice:int", "Permitido:bool");
            List<DataRow> rows = permisos.AsEnumerable().Where(r => string.Equals(r["Usuario"].ToString(), gUsuario.Usuario, StringComparison.OrdinalIgnoreCase)
                && string.Equals(r["Programa"].ToString(), program, StringComparison.OrdinalIgnoreCase)).ToList();
            if (rows.Count == 0) return null;
            return new CLS_PERMISOS(rows.Where(r => r["Permitido"] as bool? ?? false).Select(r => r.Field<int>("Indice")));
        }
    }
}
