using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WeighbridgeModule.Model;
using WeighbridgeModule.ViewModel;

namespace WeighbridgeModule.PictureViews
{
    /// <summary>
    /// Shows one photo of the ticket, large.
    /// </summary>
    public class PictureDetailForm : Form
    {
        private readonly PictureBox pictureBox = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };

        public PictureDetailForm()
        {
            ClientSize = new Size(800, 600);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(pictureBox);
        }

        /// <summary>
        /// The position of the photo in ViewModel.Ticket.Photos.
        /// </summary>
        public int PhotoIndex { get; set; }

        internal TicketViewModel ViewModel { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Photo photo = ViewModel.Ticket.Photos[PhotoIndex];
            Text = photo.FileName;

            // A photo whose download failed has no file, and shows an empty window.
            string filepath = Path.Combine(ViewModel.Session.AttachmentFileFolder, photo.FileName);
            if (File.Exists(filepath))
                pictureBox.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(filepath)));
        }
    }
}
