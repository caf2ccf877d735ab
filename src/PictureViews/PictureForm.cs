using GenLib.Camera;
using GenLib.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace WeighbridgeModule.PictureViews
{
    /// <summary>
    /// A dialog that takes a picture with each camera of the selected scale. OK hands the
    /// pictures back in Photos.
    /// </summary>
    public partial class PictureForm : Form
    {
        private static readonly string LogSource = "PictureForm";

        public PictureForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The settings that list the cameras.
        /// </summary>
        internal Settings Settings { get; set; }

        public int SelectedScaleId { get; set; }

        /// <summary>
        /// The pictures taken so far.
        /// </summary>
        public List<Photo> Photos { get; } = new List<Photo>();

        /// <summary>
        /// Takes a picture with each camera that watches the selected scale. A camera that can't
        /// be reached gives no picture, and its error is shown.
        /// </summary>
        private async void btnTakePictures_Click(object sender, EventArgs e)
        {
            btnTakePictures.Enabled = false;
            labError.Text = "";

            foreach (CameraSetting camera in Settings.Cameras.Where(item => item.ScaleId == SelectedScaleId))
            {
                try
                {
                    Photo photo = await SnapshotCamera.TakePictureAsync(camera.SnapshotUrl);
                    imageList.Images.Add(Image.FromFile(photo.FilePath));
                    listPhotos.Items.Add(camera.Name, imageList.Images.Count - 1);
                    Photos.Add(photo);
                }
                catch (Exception ex)
                {
                    Logger.Warn(LogSource, $"Camera '{camera.Name}' gave no picture: {ex.Message}");
                    labError.Text += $"{camera.Name}: {ex.Message} ";
                }
            }

            btnTakePictures.Enabled = true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
