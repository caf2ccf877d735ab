using GenLib.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using WeighbridgeModule.Model;
using WeighbridgeModule.Repository;
using WeighbridgeModule.Utils;
using WeighbridgeModule.ViewModel;

namespace WeighbridgeModule.PictureViews
{
    /// <summary>
    /// A control to view a list of image thumbnails.
    /// </summary>
    public partial class PictureListView : UserControl
    {
        private static readonly string LogSource = "PictureListView";

        /// <summary>
        /// Constructor.
        /// </summary>
        public PictureListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This event occurs when the user control has been fully initialized and data
        /// has been loaded into it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// Update the view.
        /// </summary>
        public void UpdateView()
        {
            if (ViewModel == null)
                return;

            var ticket = ViewModel.Ticket;
            // On a read-only ticket the whole toolbar is hidden, including Refresh.
            toolStrip1.Visible = !ticket.Readonly;
            btnAddPictures.Enabled = !ticket.Readonly;
            btnDeletePicture.Enabled = !ticket.Readonly;

            UpdatePictureList();
        }

        /// <summary>
        /// The ViewModel object that holds the bindable data for the views.
        /// </summary>
        internal TicketViewModel ViewModel { get; set; }

        /// <summary>
        /// Occurs when the user is requesting to add new pictures (e.g. clicking on a button).
        /// </summary>
        private void btnAddPictures_Click(object sender, EventArgs e)
        {
            PictureForm pictureForm = new PictureForm();
            pictureForm.Settings = Program.Settings;
            pictureForm.SelectedScaleId = ViewModel.SelectedScaleId;

            if (pictureForm.ShowDialog(this) == DialogResult.OK)
            {
                var photos = new List<Photo>();
                foreach (GenLib.Camera.Photo cameraPhoto in pictureForm.Photos)
                {
                    // Each camera photo is added to the ticket through the session. The photos
                    // that come back are passed on so they are selected and scrolled into view.
                    Photo wbPhoto = ViewModel.Session.AddPhotoToTicket(ViewModel.Ticket, cameraPhoto);
                    photos.Add(wbPhoto);
                }

                // Select the new photos
                UpdatePictureList(photos);
            }
        }

        /// <summary>
        /// Update the picture ListView. We first need to reload the images from the disk, and
        /// then we can populate the view.
        /// </summary>
        private void UpdatePictureList(List<Photo> highlighted = null)
        {
            // Clear the items first
            listPictures.BeginUpdate();
            // A new ImageList is built on every refresh, so image indexes always start from zero
            // and match the order in which photos are re-added.
            listPictures.Items.Clear();

            // Make LargeImageList accept larger images than the default
            var imgList = new System.Windows.Forms.ImageList(components);
            imgList.ColorDepth = ColorDepth.Depth32Bit;
            // The tile size is set to 120x100 in the designer, so the thumbnails come out at
            // 110x90, leaving a 10-pixel margin inside each tile.
            imgList.ImageSize = new System.Drawing.Size(listPictures.TileSize.Width - 10, listPictures.TileSize.Height - 10);
            var oldImgList = listPictures.LargeImageList;
            listPictures.LargeImageList = imgList;
            oldImgList?.Dispose();

            var downloadList = new List<Photo>();

            int index = 0;
            var scrollIndex = -1;

            // Re-add all pictures
            foreach (Photo photo in ViewModel.Ticket.Photos)
            {
                ListViewItem lvItem = new ListViewItem();

                if (UpdatePhotoItem(photo, lvItem))
                    downloadList.Add(photo);

                // Add the ListView item!
                listPictures.Items.Add(lvItem);

                // See if should highlight or select this photo's item
                if (highlighted != null && highlighted.Contains(photo))
                {
                    lvItem.Selected = true;
                    scrollIndex = index;
                }

                index++;
            }

            if (scrollIndex >= 0)
                listPictures.EnsureVisible(scrollIndex);

            // Set the view as Large Icon, so that we only see icons without text
            listPictures.View = View.LargeIcon;

            listPictures.EndUpdate();

            // Update the button enabled/disabled state
            listPictures_SelectedIndexChanged(null, null);

            // The downloads are not awaited here, so the list appears at once and each tile
            // updates itself as its download finishes.
            Utils.TaskExtensions.FireAndForget(ReloadPhotos(downloadList));
        }

        /// <summary>
        /// When no item is passed, the item is found by matching FileName. The method returns true
        /// only when the caller should start a download for this photo.
        /// </summary>
        private bool UpdatePhotoItem(Photo photo, ListViewItem lvItem = null)
        {
            if (lvItem == null)
            {
                // Get the corresponding ListViewItem
                foreach (ListViewItem existingLvi in listPictures.Items)
                {
                    Photo existingPhoto = existingLvi.Tag as Photo;
                    if (existingPhoto != null && existingPhoto.FileName == photo.FileName)
                    {
                        lvItem = existingLvi;
                        break;
                    }
                }
            }

            // If we didn't find a ListView item, exit the function
            if (lvItem == null) return false;

            var startDownload = false;

            // Read the image file
            var imageList = listPictures.LargeImageList;
            int imageIndex = -1;
            if (!photo.IsDownloading)
            {
                string filepath = Path.Combine(ViewModel.Session.AttachmentFileFolder, photo.FileName);
                try
                {
                    // The thumbnail is only read when no download is running, because the file may
                    // be partly written during a download.
                    // Read through memory, so the file is not kept locked for a later download.
                    Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(filepath)));
                    imageList.Images.Add(image);
                    imageIndex = imageList.Images.Count - 1;
                }
                catch (Exception)
                {
                    // A missing or unreadable file starts a download only when the photo has no
                    // earlier sync error. A photo whose download failed before stays in the ERROR
                    // state until the user presses Refresh.
                    if (String.IsNullOrEmpty(photo.Sync.LastError))
                        startDownload = true;
                }
            }
            // When the file could not be read, the index stays at -1, so the tile shows only its
            // state icon and text.
            lvItem.ImageIndex = imageIndex;

            lvItem.Tag = photo;

            // The order of these checks decides which state wins. A running download comes before
            // an error, and an error comes before Synced, Uploading and New. The StateImageIndex
            // values follow the order of the keys in imageList2.
            if (photo.IsDownloading || startDownload)
            {
                lvItem.StateImageIndex = 1;
                lvItem.Text = "Downloading...";
            }
            else if (!String.IsNullOrEmpty(photo.Sync.LastError))
            {
                lvItem.StateImageIndex = 2;
                lvItem.Text = "ERROR";
            }
            else if (photo.Sync.Status == SyncStatus.Synced)
            {
                lvItem.StateImageIndex = 3;
                lvItem.Text = "Synced";
            }
            else if (photo.Sync.InProgress)
            {
                lvItem.StateImageIndex = 1;
                lvItem.Text = "Uploading...";
            }
            else
            {
                lvItem.StateImageIndex = 0;
                lvItem.Text = "New";
            }

            return startDownload;
        }

        private async Task StartDownloadPhoto(Photo photo)
        {
            // A photo that is already syncing (uploading or downloading) is skipped, so Refresh
            // cannot start a second download of the same file.
            if (photo.Sync.InProgress)
                return;

            if (String.IsNullOrEmpty(photo.DownloadLink))
            {
                Logger.Warn(LogSource, $"Ignoring photo '{photo.FileName}' because its download link is empty.");
                return;
            }

            Logger.Info(LogSource, $"Downloading photo '{photo.FileName}'...");

            try
            {
                // These calls mark the photo as syncing and out of date before the first await.
                // This way the InProgress check above blocks any overlapping call made after this
                // point.
                photo.Sync.StartSync();
                photo.Sync.MarkAsOutOfDate();
                photo.IsDownloading = true;

                // We need this to "refresh" the icon on ListViewItem, if not the GUI will also go to Downloading status but icon will remain with error status.
                UpdatePhotoItem(photo);

                // The random delay of 200 to 1199 ms spreads the downloads out, so a ticket with
                // many photos does not send all its requests at the same moment.
                await Task.Delay(200 + new Random().Next(1000)); // to spread out the downloads

                using (var client = new HttpClient())
                {
                    var downloadUri = new Uri(photo.DownloadLink);
                    client.Timeout = new TimeSpan(0, 0, 10);
                    HttpResponseMessage response = await client.GetAsync(downloadUri);
                    response.EnsureSuccessStatusCode();

                    string filepath = Path.Combine(ViewModel.Session.AttachmentFileFolder, photo.FileName);
                    Logger.Info(LogSource, $"Saving to '{filepath}'...");
                    // FileMode.Create replaces any existing or partial file with the same name.
                    using var fs = new FileStream(filepath, FileMode.Create);
                    await response.Content.CopyToAsync(fs);
                }
                Logger.Info(LogSource, $"Saved '{photo.FileName}'.");
                // The download time is saved only after the file has been fully written. On
                // failure, only LastError is set, and that error stops automatic retries when the
                // list is rebuilt. The sync is ended before saving, so the stored row is not left
                // in progress.
                photo.Sync.DownloadTimeUTC = System.DateTime.UtcNow;
                photo.Sync.EndSync();
                PhotoRepository.Save(photo);
            }
            catch (Exception ex)
            {
                Logger.Warn(LogSource, $"Error when downloading photo '{photo.FileName}': {ex.Message}");
                photo.Sync.LastError = ex.Message;
            }

            // Download complete
            photo.IsDownloading = false;
            photo.Sync.EndSync();

            // Mark as needing update
            UpdatePhotoItem(photo);
        }

        /// <summary>
        /// Every photo is passed to StartDownloadPhoto, which skips any photo that is already
        /// syncing or has no download link. The Refresh button stays disabled until all the
        /// downloads have finished.
        /// </summary>
        private async Task ReloadPhotos(List<Photo> photos)
        {
            // This control gets disabled so users don't click refresh too often (which would
            // trigger server requests too often).
            btnRefresh.Enabled = false;

            // Download all missing photos
            Logger.Info(LogSource, $"Reloading {photos.Count} photos...");

            var downloadTasks = new List<Task>();
            foreach (Photo photo in photos)
            {
                downloadTasks.Add(StartDownloadPhoto(photo));
            }
            // Wait for all tasks to complete
            await Task.WhenAll(downloadTasks.ToArray());

            // Allow clicking again
            btnRefresh.Enabled = true;
        }

        /// <summary>
        /// Occurs when the items in the photo list view are changed. This is to update the
        /// Enabled state of the buttons. (e.g. Delete button should not be enabled if no
        /// picture is selected.)
        /// </summary>
        private void listPictures_SelectedIndexChanged(object sender, EventArgs e)
        {
            labWarning.Visible = false;

            // Only photos in the LocalModified state, which have not been uploaded, can be
            // deleted. If any selected photo is in another state, the whole delete is blocked and
            // the warning is shown.
            if (ViewModel.Ticket.Readonly || listPictures.SelectedItems.Count <= 0)
            {
                btnDeletePicture.Enabled = false;
                return;
            }

            foreach (ListViewItem photoItem in listPictures.SelectedItems)
            {
                Photo photo = photoItem.Tag as Photo;
                if (photo.Sync.Status != SyncStatus.LocalModified)
                {
                    btnDeletePicture.Enabled = false;
                    labWarning.Visible = true;
                    return;
                }
            }

            btnDeletePicture.Enabled = true;
        }

        /// <summary>
        /// Occurs when the user is requesting to delete the selected photos.
        /// </summary>
        private void btnDeletePicture_Click(object sender, EventArgs e)
        {
            if (listPictures.SelectedItems.Count == 0)
                return;

            foreach (ListViewItem photoItem in listPictures.SelectedItems)
            {
                Photo photo = photoItem.Tag as Photo;
                // This state check is repeated here so that only photos in the LocalModified state
                // are ever removed, whatever the button state.
                if (photo.Sync.Status == SyncStatus.LocalModified)
                {
                    ViewModel.Session.RemovePhotoFromTicket(ViewModel.Ticket, photo);
                }
            }

            UpdatePictureList();
        }

        /// <summary>
        /// Occurs when the user double-clicks on an item in the photo list view.
        /// </summary>
        private void listPictures_ItemActivate(object sender, EventArgs e)
        {
            if (listPictures.SelectedItems.Count != 1)
                return;

            ListViewItem clickedItem = listPictures.SelectedItems[0];

            using (var pictureDetailForm = new PictureDetailForm())
            {
                // The item index matches the photo's position in Ticket.Photos, because the list
                // is filled in that order.
                pictureDetailForm.PhotoIndex = clickedItem.Index;
                pictureDetailForm.ViewModel = this.ViewModel;
                pictureDetailForm.ShowDialog(this);
            }
        }

        /// <summary>
        /// Occurs when clicking on the Refresh button. We simply redownload the
        /// photos.
        /// </summary>
        private async void btnRefresh_Click(object sender, EventArgs e)
        {
           // Refresh passes every photo on the ticket, not only the missing ones. Any photo that
           // has a link is downloaded again and its local file is overwritten.
           await this.ReloadPhotos(this.ViewModel.Ticket.Photos);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
