/*
 * User-scoped settings for how service calls reach the network: a mode, a host and port, and
 * optional credentials. Each property reads and writes the ApplicationSettingsBase indexer under
 * its own name. When nothing is stored for the user, it falls back to the DefaultSettingValue.
 * Assigned values stay in memory until Save is called on the settings object.
 */
namespace Support.Properties {
    
    
    /// <summary>
    /// User-scoped proxy settings read by ServiceWrapper.InitProxy; by default the system's proxy
    /// is used.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class Proxy : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// UseProxy is stored as an int rather than as this enum. By declaration order AbsentProxy
        /// is 0, SetProxy 1 and DefaultProxy 2, so the default of 2 selects DefaultProxy.
        /// </summary>
        public enum ProxyType
        {
            AbsentProxy,
            SetProxy,
            DefaultProxy
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int UseProxy {
            get {
                // The string key must match the setting's name exactly; an unknown name fails at
                // run time, not at build.
                return ((int)(this["UseProxy"]));
            }
            set {
                this["UseProxy"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Host {
            get {
                return ((string)(this["Host"]));
            }
            set {
                this["Host"] = value;
            }
        }
        
        /// <summary>
        /// The port is kept as a decimal with a default of 8080, so code that needs an integer port
        /// has to convert it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8080")]
        public decimal Port {
            get {
                return ((decimal)(this["Port"]));
            }
            set {
                this["Port"] = value;
            }
        }
        
        /// <summary>
        /// Off by default; Login and Password below are separate settings that hold their values
        /// whether or not this flag is set.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseCredentials {
            get {
                return ((bool)(this["UseCredentials"]));
            }
            set {
                this["UseCredentials"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Login {
            get {
                return ((string)(this["Login"]));
            }
            set {
                this["Login"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Password {
            get {
                return ((string)(this["Password"]));
            }
            set {
                this["Password"] = value;
            }
        }
    }
}
