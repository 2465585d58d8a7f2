/*
 * Gives typed access to the app's settings through one synchronized shared instance. It holds two
 * user-scoped strings, the saved login ID and the download folder, both empty by default and
 * writable. It also holds the read-only, application-scoped login service address. User values
 * persist only when Save is called, as the folder dialog does.
 */
using System.Configuration;

namespace AwsDynamoDBQueryApp.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LoginIDSave
        {
            get { return (string)this["LoginIDSave"]; }
            set { this["LoginIDSave"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DownLoadFolderPath
        {
            get { return (string)this["DownLoadFolderPath"]; }
            set { this["DownLoadFolderPath"] = value; }
        }

        // The address that LoginWindow posts the sign-in to; App.config can point it elsewhere.
        [ApplicationScopedSetting]
        [DefaultSettingValue("https://login-service.example/tools/api_login.php")]
        public string LoginServiceUrl
        {
            get { return (string)this["LoginServiceUrl"]; }
        }
    }
}
