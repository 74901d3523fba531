namespace TELLERA.Components.Config.Settings {
    /// <summary>
    /// Application settings for the chunk size and the signing folders.
    /// </summary>
    [global::System.Configuration.SettingsSerializeAs(global::System.Configuration.SettingsSerializeAs.String)]
    [global::System.Configuration.SettingsProvider(typeof(global::TELLERA.Components.Config.TelleraSettingsProvider))]
    public class MainConfig : global::System.Configuration.ApplicationSettingsBase {
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("16384")]
        public int MaximumChunkSize {
            get {
                return ((int)(this["MaximumChunkSize"]));
            }
            set {
                this["MaximumChunkSize"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Signing Temp\\Signed")]
        public string SignedFileDirectory {
            get {
                return ((string)(this["SignedFileDirectory"]));
            }
            set {
                this["SignedFileDirectory"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Signing Temp\\ToSign")]
        public string UnsignedFileDirectory {
            get {
                return ((string)(this["UnsignedFileDirectory"]));
            }
            set {
                this["UnsignedFileDirectory"] = value;
            }
        }
    }
}
