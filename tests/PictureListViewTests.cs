/*
 * Drives PictureListView as the user would. Each test stores ticket T1 with its photos, opens the
 * view the way Program.Main does, then finds controls by name to click toolbar items, select list
 * items and handle dialogs. It checks the list texts and state images, the rows in the database
 * and the files in the attachment folder. LocalHttpServer serves chosen files and records which
 * names were requested, so downloads and camera snapshots can be counted.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WeighbridgeModule.Model;
using WeighbridgeModule.PictureViews;
using WeighbridgeModule.Repository;
using WeighbridgeModule.ViewModel;
using Xunit;

namespace WeighbridgeModule.Tests
{
    public class PictureListViewTests : TempDatabase
    {
        /// <summary>
        /// The view reads photo files from this session's attachment folder, and Stored writes them
        /// there.
        /// </summary>
        readonly Session session = new Session();
        readonly Form window = new Form();

        /// <summary>
        /// Shows the ticket's photos the way Program.Main does.
        /// </summary>
        PictureListView Open( Ticket ticket )
        {
            // Awaits in the view resume through this context on the test thread, not on the thread
            // pool.
            SynchronizationContext.SetSynchronizationContext( new WindowsFormsSynchronizationContext() );
            // The ticket is stored, then reloaded below, so the view sees what the database
            // returns, as in Main.
            TicketRepository.AddTicket( ticket );

            var view = new PictureListView { Dock = DockStyle.Fill };
            view.ViewModel = new TicketViewModel { Ticket = TicketRepository.GetTicketDetails( ticket.TicketNumber ), Session = session, SelectedScaleId = Program.InstallationSettings.ScaleId };
            // The window is sized to the view before the view docks, as Main sizes its form.
            window.ClientSize = view.Size;
            window.Controls.Add( view );
            window.Show();
            view.UpdateView();
            return view;
        }

        static Ticket TicketWith( params Photo[] photos )
        {
            var ticket = new Ticket { TicketNumber = "T1" };
            ticket.Photos.AddRange( photos );
            return ticket;
        }

        Photo Stored( string fileName, SyncInfo sync )
        {
            // Writing the file first makes the photo present locally. Photos built without Stored
            // have no file.
            File.WriteAllBytes( Path.Combine( session.AttachmentFileFolder, fileName ), LocalHttpServer.Png() );
            return new Photo { FileName = fileName, TicketNumber = "T1", Sync = sync };
        }

        static ListView List( PictureListView view ) => Ui.Find<ListView>( view, "listPictures" );

        static ToolStripItem Tool( PictureListView view, string name ) => Ui.Find<ToolStrip>( view, "toolStrip1" ).Items[name];

        static string[] Texts( PictureListView view ) => List( view ).Items.Cast<ListViewItem>().Select( item => item.Text ).ToArray();

        public override void Dispose()
        {
            window.Dispose();
            base.Dispose();
        }

        [Fact]
        public void ShowsEachPhotoWithItsState()
        {
            // One photo per state: a missing file with a link starts a download, LastError shows
            // ERROR, a download time shows Synced, a new record in progress is uploading and a new
            // record alone shows New.
            var view = Open( TicketWith( new Photo { FileName = "missing.png", TicketNumber = "T1", DownloadLink = "http://localhost/none" },
                                         new Photo { FileName = "failed.png", TicketNumber = "T1", Sync = new SyncInfo { LastError = "404" } },
                                         Stored( "synced.png", new SyncInfo { DownloadTimeUTC = DateTime.UtcNow } ),
                                         Stored( "uploading.png", new SyncInfo { IsNewlyCreated = true, InProgress = true } ),
                                         Stored( "new.png", new SyncInfo { IsNewlyCreated = true } ) ) );

            Assert.Equal( new[] { "Downloading...", "ERROR", "Synced", "Uploading...", "New" }, Texts( view ) );
            // Paired with the texts, the state images are New 0, Downloading and Uploading 1,
            // ERROR 2 and Synced 3.
            Assert.Equal( new[] { 1, 2, 3, 1, 0 }, List( view ).Items.Cast<ListViewItem>().Select( item => item.StateImageIndex ) );
            Assert.True( Tool( view, "btnAddPictures" ).Owner.Visible );

            // A read-only ticket hides the toolbar holding the add button, once UpdateView runs
            // again.
            view.ViewModel.Ticket.Readonly = true;
            view.UpdateView();
            Assert.False( Tool( view, "btnAddPictures" ).Owner.Visible );
        }

        [Fact]
        public void DownloadsMissingPhotosAndRetriesFailedOnesOnRefresh()
        {
            using var server = new LocalHttpServer();
            server.Files["a.png"] = LocalHttpServer.Png();
            // Only a.png is served, so the download of b.png fails.
            var view = Open( TicketWith( new Photo { FileName = "a.png", TicketNumber = "T1", DownloadLink = server.Address + "a.png" },
                                         new Photo { FileName = "b.png", TicketNumber = "T1", DownloadLink = server.Address + "b.png" } ) );

            Ui.WaitFor( () => Tool( view, "btnRefresh" ).Enabled && !Texts( view ).Contains( "Downloading..." ) );
            Assert.Equal( new[] { "Synced", "ERROR" }, Texts( view ) );
            Assert.True( File.Exists( Path.Combine( session.AttachmentFileFolder, "a.png" ) ) );
            // The finished download is written back to the stored sync row: the download time is
            // set and InProgress is cleared.
            var stored = PhotoRepository.GetByTicketNumber( "T1" ).Single( photo => photo.FileName == "a.png" ).Sync;
            Assert.True( stored.DownloadTimeUTC != null && !stored.InProgress );

            // UpdateView alone retries nothing, so b.png stays in error.
            view.UpdateView();
            Assert.Equal( "ERROR", Texts( view ).Last() );

            Tool( view, "btnRefresh" ).PerformClick();
            // The open made two requests and the refresh two more. The last two name both files,
            // so a refresh fetches the synced photo again as well as the failed one.
            Ui.WaitFor( () => server.Requests.Count == 4 && Tool( view, "btnRefresh" ).Enabled );
            Assert.Equal( new[] { "a.png", "b.png" }, server.Requests.Skip( 2 ).OrderBy( name => name ) );
        }

        [Fact]
        public void AddsThePicturesThatTheCamerasTake()
        {
            using var server = new LocalHttpServer();
            server.Files["front.jpg"] = LocalHttpServer.Png();
            // Only front.jpg is served, so Rear fails. Other watches scale 2.
            Program.Settings = new Settings { Cameras = { new CameraSetting { Name = "Front", ScaleId = 1, SnapshotUrl = server.Address + "front.jpg" },
                                                          new CameraSetting { Name = "Rear", ScaleId = 1, SnapshotUrl = server.Address + "rear.jpg" },
                                                          new CameraSetting { Name = "Other", ScaleId = 2, SnapshotUrl = server.Address + "other.jpg" } } };
            var view = Open( TicketWith() );
            string error = null;

            // Runs while PictureForm is shown. It clicks Take only while the button is enabled,
            // because the button stays disabled during the capture, and returns false to be called
            // again until a picture arrives. It then records the error label, presses the named
            // button and returns true to stop.
            void TakeThenPress( string buttonName ) => Ui.WhenShown<PictureForm>( form =>
            {
                var take = Ui.Find<Button>( form, "btnTakePictures" );
                if( form.Photos.Count == 0 )
                {
                    if( take.Enabled )
                        take.PerformClick();
                    return false;
                }
                error = Ui.Find<Label>( form, "labError" ).Text;
                Ui.Find<Button>( form, buttonName ).PerformClick();
                return true;
            } );

            TakeThenPress( "btnOK" );
            Tool( view, "btnAddPictures" ).PerformClick();

            var photo = view.ViewModel.Ticket.Photos.Single();
            // PictureForm writes each failure as the camera name, a colon and the message.
            Assert.StartsWith( "Rear: ", error );
            Assert.Equal( "New", List( view ).SelectedItems.Cast<ListViewItem>().Single().Text );
            Assert.True( File.Exists( Path.Combine( session.AttachmentFileFolder, photo.FileName ) ) );
            // AddPhotoToTicket marks the photo newly created and it has no download time, so the
            // stored record reads LocalModified.
            Assert.Equal( SyncStatus.LocalModified, PhotoRepository.GetByTicketNumber( "T1" ).Single().Sync.Status );
            Assert.DoesNotContain( "other.jpg", server.Requests );

            TakeThenPress( "btnCancel" );
            Tool( view, "btnAddPictures" ).PerformClick();
            // Cancel discards the taken picture, so the ticket keeps its one photo.
            Assert.Single( view.ViewModel.Ticket.Photos );
        }

        [Fact]
        public void DeletesOnlyPhotosThatWereNotSent()
        {
            var view = Open( TicketWith( Stored( "sent.png", new SyncInfo { DownloadTimeUTC = DateTime.UtcNow } ),
                                         Stored( "new.png", new SyncInfo { IsNewlyCreated = true } ) ) );
            var items = List( view ).Items;

            items[0].Selected = true;
            items[1].Selected = true;
            // With a sent photo in the selection, delete is disabled and the warning shows.
            Assert.False( Tool( view, "btnDeletePicture" ).Enabled );
            Assert.True( Tool( view, "labWarning" ).Visible );

            items[0].Selected = false;
            Assert.True( Tool( view, "btnDeletePicture" ).Enabled );
            Tool( view, "btnDeletePicture" ).PerformClick();

            Assert.Equal( "sent.png", view.ViewModel.Ticket.Photos.Single().FileName );
            Assert.Equal( new[] { "Synced" }, Texts( view ) );
            Assert.Equal( "sent.png", PhotoRepository.GetByTicketNumber( "T1" ).Single().FileName );
            Assert.Equal( 2, SQLiteDb.Conn.Table<SyncInfo>().Count() );
            // Deletion also removes the file from the attachment folder.
            Assert.False( File.Exists( Path.Combine( session.AttachmentFileFolder, "new.png" ) ) );
        }

        [Fact]
        public void DoubleClickOpensThePhotoLarge()
        {
            var view = Open( TicketWith( Stored( "a.png", new SyncInfo() ), Stored( "b.png", new SyncInfo() ) ) );
            string shown = null;
            Ui.WhenShown<PictureDetailForm>( form =>
            {
                // The window title is recorded only if the image loaded.
                shown = form.Controls.OfType<PictureBox>().Single().Image != null ? form.Text : "no image";
                form.Close();
                return true;
            } );

            List( view ).Items[1].Selected = true;
            // OnItemActivate is protected, so it is called by reflection to raise ItemActivate as
            // a double-click would.
            typeof( ListView ).GetMethod( "OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( List( view ), new object[] { EventArgs.Empty } );

            Assert.Equal( "b.png", shown );
        }

        [Fact]
        public void StartShowsTheTicketOrReportsAnUnknownOne()
        {
            // Open stores T1 in the database that Main then reads. The window it shows is skipped
            // by the handler below.
            Open( TicketWith( Stored( "a.png", new SyncInfo() ) ) );
            string[] shown = null;
            Ui.WhenShown<Form>( form =>
            {
                var view = form.Controls.OfType<PictureListView>().SingleOrDefault();
                if( form == window || view == null )
                    return false;
                shown = new[] { form.Text }.Concat( Texts( view ) ).ToArray();
                form.Close();
                return true;
            } );

            // Main blocks in Application.Run until the handler closes its form.
            Program.Main( new[] { "T1" } );
            Assert.Equal( new[] { "Ticket T1", "Synced" }, shown );
            // Main closes the database on return.
            Assert.Null( SQLiteDb.Conn );

            string dialog = null;
            Ui.WhenShown<Form>( form =>
            {
                if( form == window )
                    return false;
                dialog = form.GetType().Name;
                form.Close();
                return true;
            } );

            // An unknown number takes the error path: a dialog is shown, the database is closed
            // and Main returns.
            Program.Main( new[] { "nope" } );
            Assert.Equal( "MessageBoxForm", dialog );
            Assert.Null( SQLiteDb.Conn );
        }
    }
}
