using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace WeighbridgeModule
{
    static class Program
    {
        static readonly string LogSource = "Program";

        public const string DatabaseFilename = "Weighbridge.db";

        /// <summary>
        /// The folder of the database and the attachments; created when it is first read.
        /// </summary>
        public static string AppDataPath
        {
            get
            {
                Directory.CreateDirectory( m_appDataPath );
                return m_appDataPath;
            }
            set { m_appDataPath = value; }
        }
        private static string m_appDataPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "WeighbridgeModule" );

        public static InstallationSettings InstallationSettings { get; set; } = new InstallationSettings();

        public static Settings Settings { get; set; } = new Settings();

        /// <summary>
        /// Reads settings.json, which ships beside the program.
        /// </summary>
        public static void LoadSettings()
        {
            string filename = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "settings.json" );
            GenLib.Utils.Logger.Info( LogSource, $"Loading settings from \"{filename}\"" );

            var json = JObject.Parse( File.ReadAllText( filename ) );
            InstallationSettings = json["InstallationSettings"].ToObject<InstallationSettings>();
            Settings = json["Settings"].ToObject<Settings>();
        }
    }
}
