namespace TelbeNia.Properties {
    
    /// <summary>
    /// Settings da aplicação.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// Singleton de settings.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Username de FTP.
        /// </summary>     
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("live@tracking.example")]
        public string Username_ftp {
            get {
                return ((string)(this["Username_ftp"]));
            }
            set {
                this["Username_ftp"] = value;
            }
        }
        
        /// <summary>
        /// Password para ser usada no endereco de ftp.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("YOUR_FTP_PASSWORD")]
        public string Password_ftp {
            get {
                return ((string)(this["Password_ftp"]));
            }
            set {
                this["Password_ftp"] = value;
            }
        }
       
        /// <summary>
        /// Endereco de FTP.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ftp://ftp.tracking.example/")]
        public string Endereco_FTP {
            get {
                return ((string)(this["Endereco_FTP"]));
            }
            set {
                this["Endereco_FTP"] = value;
            }
        }

        /// <summary>
        /// Endereco temporario.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("c:\\temp\\xpto\\")]
        public string Endereco_TMP {
            get {
                return ((string)(this["Endereco_TMP"]));
            }
            set {
                this["Endereco_TMP"] = value;
            }
        }
        
        /// <summary>
        /// Endereco de site de imagens.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://tracking.example/live/ico/")]
        public string Path_IMG {
            get {
                return ((string)(this["Path_IMG"]));
            }
            set {
                this["Path_IMG"] = value;
            }
        }
        
        /// <summary>
        /// Enderecoo de root.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://tracking.example/live/")]
        public string Path_root {
            get {
                return ((string)(this["Path_root"]));
            }
            set {
                this["Path_root"] = value;
            }
        }
        
        /// <summary>
        /// Endereco de site.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.tracking.example/")]
        public string Path_site {
            get {
                return ((string)(this["Path_site"]));
            }
            set {
                this["Path_site"] = value;
            }
        }
        
        /// <summary>
        /// Endereco de imagem.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://tracking.example/live/logo.bmp")]
        public string Paht_IMG_EARTH {
            get {
                return ((string)(this["Paht_IMG_EARTH"]));
            }
            set {
                this["Paht_IMG_EARTH"] = value;
            }
        }
        
        /// <summary>
        /// Endereco de imagem.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://tracking.example/live/1.png")]
        public string Path_Car_ICON {
            get {
                return ((string)(this["Path_Car_ICON"]));
            }
            set {
                this["Path_Car_ICON"] = value;
            }
        }
        
        /// <summary>
        /// Path del kml de la prova
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("data.kml")]
        public string UniqueNameProva {
            get {
                return ((string)(this["UniqueNameProva"]));
            }
            set {
                this["UniqueNameProva"] = value;
            }
        }
        
        /// <summary>
        /// Path del kml de los concorrentes
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("concorrentes.kml")]
        public string UniqueConcorrentesProva {
            get {
                return ((string)(this["UniqueConcorrentesProva"]));
            }
            set {
                this["UniqueConcorrentesProva"] = value;
            }
        }
    }
}
