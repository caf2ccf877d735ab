using System;
using System.IO;
using GenLib.Utils;
using WeighbridgeModule.Model;
using WeighbridgeModule.Repository;

namespace WeighbridgeModule
{
    /// <summary>
    /// The operator's work on tickets: adds and removes the photo files and their rows.
    /// </summary>
    class Session
    {
        static readonly string LogSource = "Session";

        /// <summary>
        /// Where the photo files live; created when it is first read.
        /// </summary>
        public string AttachmentFileFolder
        {
            get { return Directory.CreateDirectory( Path.Combine( Program.AppDataPath, "Attachments" ) ).FullName; }
        }

        /// <summary>
        /// Copies the camera's picture into the attachment folder under a new file name and stores
        /// it as a new photo of the ticket, to be uploaded.
        /// </summary>
        public Photo AddPhotoToTicket( Ticket ticket, GenLib.Camera.Photo cameraPhoto )
        {
            var photo = new Photo
            {
                FileName = $"{ticket.TicketNumber}_{Guid.NewGuid():N}{Path.GetExtension( cameraPhoto.FilePath )}",
                TicketNumber = ticket.TicketNumber,
                Sync = new SyncInfo { IsNewlyCreated = true }
            };

            File.Copy( cameraPhoto.FilePath, Path.Combine( AttachmentFileFolder, photo.FileName ) );
            ticket.Photos.Add( photo );
            PhotoRepository.Save( photo );

            Logger.Info( LogSource, $"Photo \"{photo.FileName}\" added to ticket \"{ticket.TicketNumber}\"." );
            return photo;
        }

        public void RemovePhotoFromTicket( Ticket ticket, Photo photo )
        {
            ticket.Photos.Remove( photo );
            SQLiteDb.Conn.Delete<SyncInfo>( photo.SyncInfoId );
            SQLiteDb.Conn.Delete( photo );
            File.Delete( Path.Combine( AttachmentFileFolder, photo.FileName ) );

            Logger.Info( LogSource, $"Photo \"{photo.FileName}\" removed from ticket \"{ticket.TicketNumber}\"." );
        }
    }
}
