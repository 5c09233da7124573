namespace AuditaNETVeltevik.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("AuditaNETVeltevik.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AuditaNet.
        /// </summary>
        internal static string ProgramName {
            get {
                return ResourceManager.GetString("ProgramName");
            }
        }
        
        /// <summary>
        ///   Looks up the grid layout of the payroll receipts.
        /// </summary>
        internal static string Recibo {
            get {
                return ResourceManager.GetString("Recibo");
            }
        }
    }
}
