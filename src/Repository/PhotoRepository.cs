using System.Collections.Generic;
using System.Linq;
using GenLib.Utils;
using WeighbridgeModule.Model;

namespace WeighbridgeModule.Repository
{
    static class PhotoRepository
    {
        static readonly string LogSource = "PhotoRepository";

        /// <summary>
        /// The SyncInfo row is saved first, because the photo stores its Id.
        /// </summary>
        public static void Save( Photo photo )
        {
            SQLiteDb.Conn.InsertOrReplace( photo.Sync );
            photo.SyncInfoId = photo.Sync.Id.Value;

            SQLiteDb.Conn.InsertOrReplace( photo );
            Logger.Info( LogSource, $"Photo \"{photo.FileName}\" saved: {photo.Sync}" );
        }

        /// <summary>
        /// A photo whose SyncInfo row is missing gets a fresh, unsaved SyncInfo.
        /// </summary>
        public static List<Photo> GetByTicketNumber( string ticketNumber )
        {
            var photos = SQLiteDb.Conn.Table<Photo>()
                                      .Where( item => item.TicketNumber == ticketNumber )
                                      .ToList();

            foreach( var photo in photos )
            {
                int syncInfoId = photo.SyncInfoId;
                photo.Sync = SQLiteDb.Conn.Table<SyncInfo>()
                                          .Where( item => item.Id == syncInfoId )
                                          .FirstOrDefault() ?? new SyncInfo();
            }

            return photos;
        }
    }
}
