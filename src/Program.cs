/*
 * Starts the program: it loads settings.json into the static settings, opens the database, loads
 * the ticket named by the first argument and shows its photos in a PictureListView inside a plain
 * form. The database is closed on every return path once it is open. AppDataPath,
 * InstallationSettings and Settings are static, so the rest of the program reads them from here.
 * Settings must be loaded before the view model is built, because the scale id comes from them.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GenLib.Utils;
using Newtonsoft.Json.Linq;
using WeighbridgeModule.PictureViews;
using WeighbridgeModule.Repository;
using WeighbridgeModule.ViewModel;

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
                // CreateDirectory does nothing when the folder exists, so each read is cheap and
                // callers never check for the folder first.
                Directory.CreateDirectory( m_appDataPath );
                return m_appDataPath;
            }
            set { m_appDataPath = value; }
        }
        /// <summary>
        /// The default folder sits under the user's local application data. The setter can point it
        /// elsewhere before it is first read.
        /// </summary>
        private static string m_appDataPath = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), "WeighbridgeModule" );

        public static InstallationSettings InstallationSettings { get; set; } = new InstallationSettings();

        public static Settings Settings { get; set; } = new Settings();

        /// <summary>
        /// Shows the photos of the ticket whose number is the first argument.
        /// </summary>
        [STAThread]
        public static void Main( string[] args )
        {
            Application.EnableVisualStyles();
            // A missing settings.json or malformed JSON throws here, before the database is
            // touched.
            LoadSettings();

            if( !SQLiteDb.Init() )
            {
                MessageBox.Show( "The database could not be opened.", "Weighbridge", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return;
            }

            // With no argument the ticket stays null, so a missing argument and an unknown number
            // share the error path below.
            var ticket = args.Length > 0 ? TicketRepository.GetTicketDetails( args[0] ) : null;
            if( ticket == null )
            {
                string message = args.Length > 0 ? $"Ticket \"{args[0]}\" is not in the database." : "Give a ticket number.";
                Logger.Error( LogSource, message );
                MessageBox.Show( message, "Weighbridge", MessageBoxButtons.OK, MessageBoxIcon.Error );
                // This early return closes the database as the normal exit does, leaving
                // SQLiteDb.Conn null either way.
                SQLiteDb.Close();
                return;
            }

            var view = new PictureListView { Dock = DockStyle.Fill };
            view.ViewModel = new TicketViewModel { Ticket = ticket, Session = new Session(), SelectedScaleId = InstallationSettings.ScaleId };

            // The form's client area takes the view's designed size, so the view keeps that size
            // once it docks to fill.
            var form = new Form { Text = $"Ticket {ticket.TicketNumber}", ClientSize = view.Size };
            form.Controls.Add( view );
            view.UpdateView();

            Application.Run( form );
            // Application.Run blocks until the form closes, so the database stays open as long as
            // the view is shown.
            SQLiteDb.Close();
        }

        /// <summary>
        /// Reads settings.json, which ships beside the program.
        /// </summary>
        public static void LoadSettings()
        {
            string filename = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "settings.json" );
            Logger.Info( LogSource, $"Loading settings from \"{filename}\"" );

            var json = JObject.Parse( File.ReadAllText( filename ) );
            // If a section is missing from the file, the indexer returns null and ToObject throws.
            InstallationSettings = json["InstallationSettings"].ToObject<InstallationSettings>();
            Settings = json["Settings"].ToObject<Settings>();
        }
    }
}
