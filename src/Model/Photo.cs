using System;
using SQLite;

namespace WeighbridgeModule.Model
{
    [Serializable]
    class Photo
    {
        /// <summary>
        /// The name of the image file in the attachment folder.
        /// </summary>
        [PrimaryKey, Unique]
        public string FileName { get; set; }

        public string TicketNumber { get; set; }

        public string DownloadLink { get; set; }

        public int SyncInfoId { get; set; }

        [Ignore]
        public SyncInfo Sync { get; set; } = new SyncInfo();

        [Ignore]
        public bool IsDownloading { get; set; }
    }
}
