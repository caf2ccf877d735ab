/*
 * Reads and writes tickets in the local SQLite store through SQLiteDb.Conn, keeping each ticket's
 * SyncInfo row, photos and log items in step with it. Loads pass through LoadSyncInfo, which
 * attaches the SyncInfo row named by SyncInfoId and copies its status onto the ticket. Writes call
 * SaveSyncInfo first, so the ticket row records the id and status of the SyncInfo just stored. A
 * master ticket has a null, empty or "0" MasterTicketNumber, and its sub-tickets hold the master's
 * TicketNumber there. SaveTicket and SaveAndMergeDownloadedTickets decide between the incoming and
 * the stored copy by RowVersion and by local sync status respectively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GenLib.Utils;
using SQLite;
using WeighbridgeModule.Model;

namespace WeighbridgeModule.Repository
{
    static class TicketRepository
    {
        static readonly string LogSource = "TicketRepository";

        /// <summary>
        /// Takes the largest UpdateTimeStamp over every local ticket, with no filter by site or by
        /// master or sub-ticket.
        /// </summary>
        public static DateTime? GetMostRecentUpdatedTime()
        {
            return SQLiteDb.Conn.Table<Ticket>()
                                .Max( e => e.UpdateTimeStamp );
        }

        /// <summary>
        /// Filters on the SyncStatus column stored in the ticket row, not on the SyncInfo row, and
        /// returns the query unrun, so it executes each time it is enumerated.
        /// </summary>
        public static IEnumerable<Ticket> GetTicketsWithError()
        {
            return SQLiteDb.Conn.Table<Ticket>()
                                .Where( e => e.SyncStatus == SyncStatus.ErrorOccured );
        }

        /// <summary>
        /// Only SyncInfo rows whose InProgress is true are passed to EndSync and written back; the
        /// ticket rows themselves are not touched here.
        /// </summary>
        public static void ResetUploadingTickets()
        {
            Logger.Info( LogSource, "Reseting the \"Uploading\" tickets status." );

            var infos = SQLiteDb.Conn.Table<SyncInfo>().AsEnumerable();

            foreach( SyncInfo info in infos )
            {
                if( info.InProgress )
                {
                    info.EndSync();

                    SQLiteDb.Conn.Update( info );
                    Logger.Info( LogSource, $"Sync #{info.Id}: \"Uploading\" status has been reset." );
                }
            }
        }

        /// <summary>
        /// Writes the Sync object first, then copies its Id and Status onto the ticket, so callers
        /// must call this before writing the ticket row or the row would keep a stale SyncInfoId
        /// and SyncStatus.
        /// </summary>
        static void SaveSyncInfo( Ticket ticket )
        {
            SQLiteDb.Conn.InsertOrReplace( ticket.Sync );
            ticket.SyncInfoId = ticket.Sync.Id.Value;
            ticket.SyncStatus = ticket.Sync.Status;

            Logger.Info( LogSource, $"Ticket \"{ticket.TicketNumber}\" SyncInfo saved: {ticket.Sync}" );
        }

        /// <summary>
        /// Never leaves Sync null: a SyncInfoId with no matching row gets a new, unsaved SyncInfo.
        /// The ticket's SyncStatus is then overwritten from that SyncInfo, so the SyncInfo row wins
        /// over the value stored in the ticket row.
        /// </summary>
        static void LoadSyncInfo( Ticket ticket )
        {
            int syncInfoId = ticket.SyncInfoId;
            var syncInfo = SQLiteDb.Conn.Table<SyncInfo>()
                                        .Where( item => item.Id == syncInfoId )
                                        .FirstOrDefault();

            if( syncInfo == null )
                syncInfo = new SyncInfo();

            ticket.Sync = syncInfo;
            ticket.SyncStatus = syncInfo.Status;
        }

        public static List<Ticket> GetModifiedTickets()
        {
            // First pass uses the SyncStatus column to pick master tickets that may need upload;
            // sub-tickets never appear at the top level of the result.
            var list = SQLiteDb.Conn.Table<Ticket>()
                               .Where( item => ( item.MasterTicketNumber == null ||
                                                 item.MasterTicketNumber == "" ||
                                                 item.MasterTicketNumber == "0")  && 
                                               ( item.SyncStatus == SyncStatus.LocalModified ||
                                                 item.SyncStatus == SyncStatus.ErrorOccured ) )
                               .ToList();

            foreach( var ticket in list )
                LoadSyncInfo( ticket );

            // Second pass uses the loaded SyncInfo status: LocalModified is always kept, while
            // ErrorOccured is kept only when no sync is in progress and the ticket is not both
            // newly created and Deleted. E.g. an errored ticket created locally and then deleted
            // is skipped. This is a lazy filter over list, so the loop below and the final ToList
            // each run it, and both yield the same Ticket objects.
            var modifiedMasters = list.Where( item => item.Sync.Status == SyncStatus.LocalModified ||
                                                      ( item.Sync.Status == SyncStatus.ErrorOccured &&
                                                        ( item.Sync.IsNewlyCreated == false || item.Status != TicketStatus.Deleted ) && 
                                                        item.Sync.InProgress == false ) );

            // Adding sub-tickets into modified master
            foreach( var master in modifiedMasters )
            {
                // Sub-tickets pass the same rule as masters, so unmodified sub-tickets of a
                // modified master are left out of its SubTickets.
                var subList = GetSubTickets( master.TicketNumber )
                              .Where( item => item.Sync.Status == SyncStatus.LocalModified ||
                                              ( item.Sync.Status == SyncStatus.ErrorOccured &&
                                                ( item.Sync.IsNewlyCreated == false || item.Status != TicketStatus.Deleted ) &&
                                                item.Sync.InProgress == false ) );

                // Cleared first so sub-tickets already held by the object are not added twice.
                master.SubTickets.Clear();
                master.SubTickets.AddRange( subList );
            }

            return modifiedMasters.ToList();
        }

        /// <summary>
        /// Does no lookup of an existing row, unlike SaveTicket; photos, logs and SyncInfo are
        /// written before the ticket so the row carries the new SyncInfoId.
        /// </summary>
        public static void AddTicket( Ticket ticket )
        {
            SaveSyncInfo( ticket );
            SaveTicketPhotos( ticket );
            SaveTicketLogs( ticket );

            // The insert trigger raises the stored RowVersion one above the object's value, and
            // the in-memory ticket keeps the lower number.
            SQLiteDb.Conn.Insert( ticket );
            Logger.Info( LogSource, $"Ticket added: {ticket}" );
        }

        /// <summary>
        /// Loads only the ticket row and its SyncInfo; sub-tickets, photos and logs are not loaded.
        /// Returns null when no ticket has this number.
        /// </summary>
        public static Ticket GetTicketWithSyncStatus( string ticketNum )
        {
            Logger.Info( LogSource, $"Getting ticket with sync \"{ticketNum}\"" );

            var ticket = SQLiteDb.Conn.Table<Ticket>()
                                      .Where( item => item.TicketNumber == ticketNum )
                                      .FirstOrDefault();
            if( ticket == null )
            {
                Logger.Warn( LogSource, $"Failed to load ticket \"{ticketNum}\"." );
            }
            else
            {
                LoadSyncInfo( ticket );
            }

            return ticket;
        }

        /// <summary>
        /// Each sub-ticket gets its SyncInfo and photos, but not its logs or any sub-tickets of its
        /// own.
        /// </summary>
        public static List<Ticket> GetSubTickets( string masterTicketNum )
        {
            var list = SQLiteDb.Conn.Table<Ticket>()
                               .Where( item => item.MasterTicketNumber == masterTicketNum )
                               .ToList();

            if( list.Count > 0 )
            {
                Logger.Info( LogSource, $"Found {list.Count} sub-tickets for \"{masterTicketNum}\"" );
            }

            foreach( var ticket in list )
            {
                LoadSyncInfo( ticket );

                ticket.Photos = PhotoRepository.GetByTicketNumber( ticket.TicketNumber );
            }

            return list;
        }

        /// <summary>
        /// Fullest load of a single ticket: SyncInfo, sub-tickets, photos, logs and, when found,
        /// customer name and address refreshed from the Customer table. Returns null when the
        /// ticket is missing.
        /// </summary>
        public static Ticket GetTicketDetails( string num )
        {
            Logger.Info( LogSource, $"Getting ticket details \"{num}\"" );

            var ticket = GetTicketWithSyncStatus( num );

            if( ticket == null )
            {
                Logger.Warn( LogSource, $"Failed to load the details of ticket with id \"{num}\"." );
                return ticket;
            }

            var subList = GetSubTickets( ticket.TicketNumber );
            ticket.SubTickets.Clear();
            ticket.SubTickets.AddRange( subList );

            ticket.Photos = PhotoRepository.GetByTicketNumber( ticket.TicketNumber );

            var logQuery = SQLiteDb.Conn.Table<LogItem>()
                                        .Where( item => item.TicketNumber == ticket.TicketNumber );

            ticket.Logs = logQuery.ToList();

            // Customer numbers of zero or below skip the lookup, and an unknown number keeps the
            // name and address already stored on the ticket.
            if( ticket.CustomerNumber>0 )
            {
                var customer = SQLiteDb.Conn.Table<Customer>()
                                            .Where( item => item.CustomerNumber == ticket.CustomerNumber )
                                            .FirstOrDefault();
                if( customer != null )
                {
                    ticket.CustomerName = customer.Name;
                    ticket.CustomerAddress = customer.GetFormatedAddress();
                }
            }

            Logger.Debug( LogSource,
                          "Loaded ticket detail: id={0}, photo={1}, logs={2}. {3}",
                          ticket.TicketNumber, 
                          ticket.Photos.Count, 
                          ticket.Logs.Count,
                          ticket );

            return ticket;
        }

        /// <summary>
        /// Returns master tickets only, with SyncInfo loaded but no sub-tickets, photos or logs
        /// attached.
        /// </summary>
        public static List<Ticket> GetTickets( TicketSearchFilter filter )
        {
            var items = new List<Ticket>();
            // Read into a local before the query so the filter compares against a plain value.
            int siteNum = Program.InstallationSettings.ScaleSiteNumber;
            // Keeps tickets of this installation's site updated after filter.LastUpdatedTime or
            // never stamped; a ticket whose status is outside IncludingStatus still appears when
            // its stored SyncStatus is ErrorOccured.
            var query = SQLiteDb.Conn.Table<Ticket>()
                                .Where( item => item.ScaleSiteNumber == siteNum &&
                                                ( item.UpdateTimeStamp == null || 
                                                  item.UpdateTimeStamp > filter.LastUpdatedTime ) &&
                                                ( item.MasterTicketNumber == null ||
                                                  item.MasterTicketNumber == "" ||
                                                  item.MasterTicketNumber == "0" ) &&
                                                ( filter.IncludingStatus.Contains( item.Status ) || 
                                                  item.SyncStatus == SyncStatus.ErrorOccured ) );

            // Exact mode compares whole values in upper case against either the truck number or
            // the plate number; otherwise a non-empty TruckNumber matches as a substring of
            // either, and an empty one adds no truck filter.
            if( filter.ExactMatch )
            {
                query = query.Where( item => item.TruckNumber.ToUpper() == filter.TruckNumber.ToUpper() ||
                                             item.TruckPlateNumber.ToUpper() == filter.TruckNumber.ToUpper() );
            }
            else if( !string.IsNullOrEmpty( filter.TruckNumber ) )
            {
                query = query.Where( item => item.TruckNumber.Contains( filter.TruckNumber ) ||
                                             item.TruckPlateNumber.Contains( filter.TruckNumber ) );
            }


            items = query.ToList();

            foreach( var ticket in items )
            {
                LoadSyncInfo( ticket );
            }

            return items;
        }

        /// <summary>
        /// Photos and logs are written before the conflict check, so they are stored even when the
        /// ticket itself is merged.
        /// </summary>
        public static void SaveTicket( Ticket ticket )
        {
            Logger.Info( LogSource, $"Saving ticket \"{ticket.TicketNumber}\" (RowVersion={ticket.RowVersion})..." );

            SaveTicketPhotos( ticket );
            SaveTicketLogs( ticket );

            // The stored RowVersion read here includes any raises made by the RowVersion triggers
            // on earlier writes.
            var existing = GetTicketWithSyncStatus( ticket.TicketNumber );
            if( existing != null )
            {
                Logger.Info( LogSource, $"Existing: {ticket}" );

                // Only an older incoming version merges: incoming 3 against stored 5 merges, while
                // incoming 5 against stored 5 overwrites the stored row directly.
                if( ticket.RowVersion < existing.RowVersion )
                {
                    Logger.Warn( LogSource, $"Conflict! Existing RowVersion={existing.RowVersion} > To be Saved RowVersion={ticket.RowVersion}" );
                    Logger.Info( LogSource, $"     Existing: {existing}" );
                    Logger.Info( LogSource, $"  To be saved: {ticket}" );

                    // The merge rules live in Ticket.Merge and SyncInfo.Merge; both ticket and
                    // sync state are merged into the object about to be saved.
                    ticket.Merge( existing );
                    ticket.Sync.Merge( existing.Sync );

                    Logger.Info( LogSource, $"  After merge: {ticket}" );
                }

                SaveSyncInfo( ticket );

                // When the written RowVersion is not above the stored one, the update trigger
                // raises the stored value to old plus one, moving the row ahead of this in-memory
                // object.
                SQLiteDb.Conn.Update( ticket );
            }
            else
            {
                SaveSyncInfo( ticket );
                SQLiteDb.Conn.Insert( ticket );
            }
        }

        /// <summary>
        /// Overwrites stored rows with InsertOrReplace and skips the RowVersion comparison and
        /// merge done by SaveTicket. A null sequence throws ArgumentNullException.
        /// </summary>
        public static void SaveTicketsWithoutChecking( IEnumerable<Ticket> tickets )
        {
            if( tickets == null )
                throw new ArgumentNullException( "tickets" );

            foreach( var ticket in tickets )
            {
                Logger.Info( LogSource, $"Saving ticket \"{ticket.TicketNumber}\" without checking." );

                SaveSyncInfo( ticket );
                SaveTicketPhotos( ticket );
                SaveTicketLogs( ticket );

                SQLiteDb.Conn.InsertOrReplace( ticket );

                GetTicketWithSyncStatus( ticket.TicketNumber );

                Logger.Debug( LogSource, $"After saving without checking: {ticket}" );
            }
        }

        /// <summary>
        /// A photo whose last error is critical has that error cleared before saving; other errors
        /// are stored as they are.
        /// </summary>
        static void SaveTicketPhotos( Ticket ticket )
        {
            foreach( var photo in ticket.Photos )
            {
                if( photo.Sync.LastErrorIsCritical )
                    photo.Sync.LastError = null;

                PhotoRepository.Save( photo );
            }
        }

        /// <summary>
        /// InsertOrReplace lets the same log items be saved again on each ticket save, replacing
        /// rows with the same LogItem primary key.
        /// </summary>
        static void SaveTicketLogs( Ticket ticket )
        {
            // Save logs
            foreach( var item in ticket.Logs )
                SQLiteDb.Conn.InsertOrReplace( item );
        }

        /// <summary>
        /// Decides per downloaded ticket by the local copy's sync status: ErrorOccured keeps local
        /// data and takes only the server ids, LocalModified keeps the local copy untouched, any
        /// other status replaces it with the server copy, and an unknown ticket is inserted. The
        /// result holds the object that ends up stored for each, local or downloaded. A null list
        /// throws ArgumentNullException.
        /// </summary>
        public static List<Ticket> SaveAndMergeDownloadedTickets( List<Ticket> downloaded )
        {
            if( downloaded == null )
                throw new ArgumentNullException( "downloaded" );

            var result = new List<Ticket>();

            foreach( var newTicket in downloaded )
            {
                // Stamped before the lookup so the error branch can copy the same time onto the
                // local SyncInfo.
                newTicket.Sync.DownloadTimeUTC = DateTime.UtcNow;

                // Check if this ticket already exists in local db
                var localTicket = GetTicketWithSyncStatus( newTicket.TicketNumber );
                if( localTicket != null )
                {
                    // Only IdFromServer, RouteSumId and BookingNum come from the server here;
                    // everything else stays as the local copy had it.
                    if( localTicket.Sync.Status == SyncStatus.ErrorOccured )
                    {
                        // Update the ID, 
                        localTicket.IdFromServer = newTicket.IdFromServer;
                        localTicket.RouteSumId = newTicket.RouteSumId;
                        localTicket.BookingNum = newTicket.BookingNum;

                        // Clear any error since we now have a valid ID from server
                        localTicket.Sync.DownloadTimeUTC = newTicket.Sync.DownloadTimeUTC;
                        // Cleared before SaveSyncInfo so the stored SyncInfo no longer carries the
                        // error.
                        localTicket.Sync.LastError = null;

                        SaveSyncInfo( localTicket );

                        localTicket.AppendLog( LogType.Info, $"Got ID from server: \"{newTicket.IdFromServer}\"" );
                        SaveTicketLogs( localTicket );

                        // Save ticket with ID info
                        SQLiteDb.Conn.Update( localTicket );
                        // This branch adds the local ticket to the result and skips the shared add
                        // at the end of the loop.
                        CrashReporter.TrackEvent( "Fixed critical error" );

                        result.Add( localTicket );
                        continue;
                    }
                    else if( localTicket.Sync.Status == SyncStatus.LocalModified )
                    {
                        // We don't apply the changes from server, local changes have higher priority
                        Logger.Warn( LogSource, $"Ticket #{newTicket.IdFromServer} has been modified locally. Ignoring the downloaded data." );

                        CrashReporter.TrackEvent( "Discarded downloaded data due to local modified" );

                        // Nothing is written for this ticket, so local changes stay queued for
                        // upload and the server data is dropped.
                        result.Add( localTicket );
                        continue;
                    }
                    else
                    {
                        // Reusing the local SyncInfo keeps the same SyncInfoId row instead of
                        // creating a new one; its download time is stamped again because the
                        // object was just swapped.
                        newTicket.Sync = localTicket.Sync;
                        newTicket.Sync.DownloadTimeUTC = DateTime.UtcNow;

                        // Customer name and address carry over from the local copy only when the
                        // customer number is unchanged.
                        if( newTicket.CustomerNumber == localTicket.CustomerNumber )
                        {
                            newTicket.CustomerName = localTicket.CustomerName;
                            newTicket.CustomerAddress = localTicket.CustomerAddress;
                        }

                        // Plate number carries over when truck numbers match ignoring case and the
                        // local plate is non-empty, e.g. server "tr12" against local "TR12" with
                        // plate "ABC123" keeps "ABC123".
                        if( string.Equals( newTicket.TruckNumber, localTicket.TruckNumber, StringComparison.OrdinalIgnoreCase ) &&
                            !string.IsNullOrEmpty( localTicket.TruckPlateNumber ) )
                        {
                            newTicket.TruckPlateNumber = localTicket.TruckPlateNumber;
                        }

                        SaveSyncInfo( newTicket );
                        // Update rather than Insert because a row with this ticket number already
                        // exists locally.
                        SQLiteDb.Conn.Update( newTicket );
                    }
                }
                else
                {
                    // New to this store: the insert trigger will raise the stored RowVersion one
                    // above the downloaded value.
                    SaveSyncInfo( newTicket );
                    SQLiteDb.Conn.Insert( newTicket );
                }

                result.Add( newTicket );
            }

            return result;
        }

        /// <summary>
        /// Deletes each ticket last updated before the cutoff together with its SyncInfo row;
        /// photos and log items are not deleted here. A ticket with a null UpdateTimeStamp never
        /// satisfies the SQL comparison and is kept.
        /// </summary>
        public static void RemoveOldTickets( DateTime updatedBefore )
        {
            Logger.Info( LogSource, $"Removing old tickets from local db that's updated before: {updatedBefore:s}" );

            try
            {
                var items = SQLiteDb.Conn.Table<Ticket>()
                                        .Where( item => item.UpdateTimeStamp < updatedBefore );

                int removedCount = 0;
                foreach( var item in items )
                {
                    removedCount++;

                    Logger.Info( LogSource, $"Removing ticket #{item.IdFromServer} from local db, updated time: {item.UpdateTimeStamp:s}" );

                    // SyncInfo is deleted by its primary key, taken from the ticket's SyncInfoId.
                    SQLiteDb.Conn.Delete<SyncInfo>( item.SyncInfoId );
                    SQLiteDb.Conn.Delete( item );
                }

                Logger.Info( LogSource, $"{removedCount} old tickets have been removed from local db." );
            }
            catch( SQLiteException ex )
            {
                // Only SQLiteException is rethrown as the innermost exception; deletions already
                // done stay done, since no transaction wraps the loop.
                throw Shared.FindInnerMostException( ex );
            }
        }
    }
}
