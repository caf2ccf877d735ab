/*
 * Tests the ticket repository against a fresh SQLite database for each test, which the
 * TempDatabase base constructor creates and its Dispose deletes. Each test seeds tickets through
 * AddTicket, SaveTicket or direct Conn inserts, then reads them back through the repository's
 * queries. The checks cover row versions, sync status, search filters, merging of concurrent and
 * downloaded edits, and removal of old rows. Because every test starts from an empty database, row
 * counts and schema counts can be asserted exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeighbridgeModule.Model;
using WeighbridgeModule.Repository;
using Xunit;

namespace WeighbridgeModule.Tests
{
    public class TicketRepositoryTests : TempDatabase
    {
        /// <summary>
        /// Builds a minimal site-1 ticket; when sync is null a default SyncInfo is attached, so
        /// callers pass one only when a test needs particular sync flags.
        /// </summary>
        static Ticket NewTicket( string number, SyncInfo sync = null )
        {
            return new Ticket { TicketNumber = number, ScaleSiteNumber = 1, TruckNumber = "TR1", Sync = sync ?? new SyncInfo() };
        }

        /// <summary>
        /// Reads the version from the stored row, not from an in-memory ticket, so it shows the
        /// increments made inside the database.
        /// </summary>
        static int StoredRowVersion( string number ) => TicketRepository.GetTicketWithSyncStatus( number ).RowVersion;

        [Fact]
        public void InitCreatesTablesAndRowVersionTriggers()
        {
            // The name filter leaves out SQLite's own internal tables, so adding or dropping a
            // table in Init changes the expected 19.
            Assert.Equal( 19, SQLiteDb.Conn.ExecuteScalar<int>( "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%'" ) );
            Assert.Equal( 2, SQLiteDb.Conn.ExecuteScalar<int>( "SELECT count(*) FROM sqlite_master WHERE type = 'trigger'" ) );

            // A newly added ticket is expected to start at row version 1.
            TicketRepository.AddTicket( NewTicket( "T1" ) );
            Assert.Equal( 1, StoredRowVersion( "T1" ) );

            // Each save of a re-read ticket raises the stored version by one: 1 after the insert,
            // then 2 and 3 after these two saves.
            TicketRepository.SaveTicket( TicketRepository.GetTicketWithSyncStatus( "T1" ) );
            TicketRepository.SaveTicket( TicketRepository.GetTicketWithSyncStatus( "T1" ) );
            Assert.Equal( 3, StoredRowVersion( "T1" ) );

            // Init must report success on an already open database, and Close must tolerate a
            // second call; after reopening, version 3 is still stored, so Init keeps existing
            // data.
            Assert.True( SQLiteDb.Init() );
            SQLiteDb.Close();
            SQLiteDb.Close();
            Assert.True( SQLiteDb.Init() );
            Assert.Equal( 3, StoredRowVersion( "T1" ) );
        }

        [Fact]
        public void TicketDetailsHoldSubTicketsPhotosLogsAndCustomer()
        {
            // The customer is inserted directly and is found through the ticket's CustomerNumber,
            // 7, when the details are built.
            SQLiteDb.Conn.Insert( new Customer { CustomerNumber = 7, Name = "Acme", AddressLine1 = "1 Main St", City = "Springfield", State = "NSW", PostalCode = "2000" } );
            var ticket = NewTicket( "T1" );
            ticket.CustomerNumber = 7;
            // A photo whose sync is newly created is expected to load with status LocalModified.
            ticket.Photos.Add( new Photo { FileName = "a.jpg", TicketNumber = "T1", Sync = new SyncInfo { IsNewlyCreated = true } } );
            ticket.AppendLog( LogType.Info, "weighed" );
            TicketRepository.AddTicket( ticket );
            // Any ticket whose MasterTicketNumber is T1 is returned among T1's sub-tickets.
            TicketRepository.AddTicket( new Ticket { TicketNumber = "T1-1", MasterTicketNumber = "T1" } );
            // This photo refers to SyncInfoId 999, which has no row, so loading it yields a Sync
            // with a null Id instead of failing.
            SQLiteDb.Conn.Insert( new Photo { FileName = "b.jpg", TicketNumber = "T1", SyncInfoId = 999 } );

            var details = TicketRepository.GetTicketDetails( "T1" );

            Assert.Equal( "T1-1", details.SubTickets.Single().TicketNumber );
            Assert.Equal( SyncStatus.LocalModified, details.Photos.Single( p => p.FileName == "a.jpg" ).Sync.Status );
            Assert.Null( details.Photos.Single( p => p.FileName == "b.jpg" ).Sync.Id );
            Assert.Equal( "weighed", details.Logs.Single().Message );
            Assert.Equal( "Acme", details.CustomerName );
            // The address is expected as the first address line and a comma, a newline, then city,
            // a comma, state and postal code.
            Assert.Equal( "1 Main St,\nSpringfield, NSW 2000", details.CustomerAddress );
            // An unknown ticket number yields null.
            Assert.Null( TicketRepository.GetTicketDetails( "nope" ) );
        }

        [Fact]
        public void LogsAddedLaterAreKeptBesideEarlierOnes()
        {
            var ticket = NewTicket( "T1" );
            ticket.AppendLog( LogType.Info, "first" );
            TicketRepository.AddTicket( ticket );
            // This log is appended after the ticket was stored, so SaveTicket must add it next to
            // the first one; the count of 2 rules out both replacing and duplicating.
            ticket.AppendLog( LogType.Info, "second" );
            TicketRepository.SaveTicket( ticket );

            Assert.Equal( 2, TicketRepository.GetTicketDetails( "T1" ).Logs.Count );
        }

        [Fact]
        public void GetTicketsFiltersBySiteTimeStatusAndMaster()
        {
            // Cutoff for the time filter; the tickets below sit one day after it, one day before
            // it, or carry no timestamp.
            var since = new DateTime( 2026, 1, 1 );
            TicketRepository.AddTicket( NewTicket( "new" ) );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "recent", ScaleSiteNumber = 1, UpdateTimeStamp = since.AddDays( 1 ) } );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "old", ScaleSiteNumber = 1, UpdateTimeStamp = since.AddDays( -1 ) } );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "other site", ScaleSiteNumber = 2 } );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "sub", ScaleSiteNumber = 1, MasterTicketNumber = "new" } );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "deleted", ScaleSiteNumber = 1, Status = TicketStatus.Deleted } );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "deleted error", ScaleSiteNumber = 1, Status = TicketStatus.Deleted, Sync = new SyncInfo { LastError = "x" } } );

            var found = TicketRepository.GetTickets( new TicketSearchFilter { LastUpdatedTime = since, IncludingStatus = { TicketStatus.Open } } );

            // Expected results: "new" has no timestamp and passes, "recent" is after the cutoff,
            // "old" is dropped, as are "other site" and the sub-ticket "sub". "deleted" is
            // excluded by status, yet "deleted error" is kept because its sync holds an error.
            Assert.Equal( new[] { "deleted error", "new", "recent" }, found.Select( t => t.TicketNumber ).OrderBy( n => n ) );
            // A non-empty LastError gives the ticket the status ErrorOccured.
            Assert.Equal( SyncStatus.ErrorOccured, found.Single( t => t.TicketNumber == "deleted error" ).Sync.Status );
        }

        [Fact]
        public void GetTicketsMatchesTruckOrPlateExactlyOrInPart()
        {
            TicketRepository.AddTicket( new Ticket { TicketNumber = "A", ScaleSiteNumber = 1, TruckNumber = "TR10", TruckPlateNumber = "ABC123" } );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "B", ScaleSiteNumber = 1, TruckNumber = "TR1", TruckPlateNumber = "XYZ9" } );

            List<string> Find( string truck, bool exact ) =>
                TicketRepository.GetTickets( new TicketSearchFilter { IncludingStatus = { TicketStatus.Open }, TruckNumber = truck, ExactMatch = exact } )
                                .Select( t => t.TicketNumber ).OrderBy( n => n ).ToList();

            // An exact match ignores case and compares whole values, so "tr1" finds B but not A's
            // TR10, and "abc123" finds A through its plate.
            Assert.Equal( new[] { "B" }, Find( "tr1", true ) );
            Assert.Equal( new[] { "A" }, Find( "abc123", true ) );
            // A partial match finds substrings: TR1 inside TR10, C12 inside ABC123, and an empty
            // string matches every ticket.
            Assert.Equal( new[] { "A", "B" }, Find( "TR1", false ) );
            Assert.Equal( new[] { "A" }, Find( "C12", false ) );
            Assert.Equal( new[] { "A", "B" }, Find( "", false ) );
        }

        [Fact]
        public void SaveTicketMergesWhenTheStoredRowIsNewer()
        {
            // SaveTicket inserts a ticket that is not yet stored, starting it at version 1.
            TicketRepository.SaveTicket( NewTicket( "T1", new SyncInfo { IsNewlyCreated = true } ) );
            // mine and sync are two copies read at the same row version, like two separate
            // editors.
            var mine = TicketRepository.GetTicketWithSyncStatus( "T1" );

            var sync = TicketRepository.GetTicketWithSyncStatus( "T1" );
            sync.IdFromServer = "S-5";
            sync.Sync.DownloadTimeUTC = DateTime.UtcNow;
            // Saving this copy first raises the stored version to 2, which leaves mine one version
            // behind.
            TicketRepository.SaveTicket( sync );

            mine.TruckNumber = "TR2";
            // The outdated save is merged rather than rejected or written blindly. The row keeps
            // mine's truck number and the other copy's server id and Synced status, and ends at
            // version 3. The single SyncInfo row shows the existing sync record was reused.
            TicketRepository.SaveTicket( mine );

            var stored = TicketRepository.GetTicketWithSyncStatus( "T1" );
            Assert.Equal( "TR2", stored.TruckNumber );
            Assert.Equal( "S-5", stored.IdFromServer );
            Assert.Equal( SyncStatus.Synced, stored.SyncStatus );
            Assert.Equal( 3, stored.RowVersion );
            Assert.Single( SQLiteDb.Conn.Table<SyncInfo>() );

            var overwrite = NewTicket( "T1", stored.Sync );
            // This call writes the ticket as given, so the server id the merge had kept is
            // cleared; a null sequence throws ArgumentNullException.
            TicketRepository.SaveTicketsWithoutChecking( new[] { overwrite } );
            Assert.Null( TicketRepository.GetTicketWithSyncStatus( "T1" ).IdFromServer );
            Assert.Throws<ArgumentNullException>( () => TicketRepository.SaveTicketsWithoutChecking( null ) );
        }

        [Fact]
        public void ModifiedTicketsAreMastersWithTheirModifiedSubTickets()
        {
            TicketRepository.AddTicket( NewTicket( "M", new SyncInfo { IsNewlyCreated = true } ) );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "M-1", MasterTicketNumber = "M", Sync = new SyncInfo { IsNewlyCreated = true } } );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "M-2", MasterTicketNumber = "M" } );
            TicketRepository.AddTicket( NewTicket( "E", new SyncInfo { LastError = "x" } ) );
            TicketRepository.AddTicket( NewTicket( "E busy", new SyncInfo { LastError = "x", InProgress = true } ) );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "E new deleted", Status = TicketStatus.Deleted, Sync = new SyncInfo { LastError = "x", IsNewlyCreated = true } } );
            TicketRepository.AddTicket( NewTicket( "S" ) );

            // Expected: M (newly created) and E (error) only. "E busy" is skipped while its upload
            // is in progress, as are the deleted new ticket with an error, the unchanged S, and
            // sub-tickets at the top level.
            var modified = TicketRepository.GetModifiedTickets();

            Assert.Equal( new[] { "E", "M" }, modified.Select( t => t.TicketNumber ).OrderBy( n => n ) );
            // M carries only its modified sub-ticket M-1; the unchanged M-2 is not attached.
            Assert.Equal( "M-1", modified.Single( t => t.TicketNumber == "M" ).SubTickets.Single().TicketNumber );
            // All three tickets with a LastError count as errored, whatever their in-progress or
            // deleted flags.
            Assert.Equal( 3, TicketRepository.GetTicketsWithError().Count() );

            // The reset clears every InProgress flag, so "E busy" is picked up for upload again.
            TicketRepository.ResetUploadingTickets();
            Assert.DoesNotContain( SQLiteDb.Conn.Table<SyncInfo>().ToList(), s => s.InProgress );
            Assert.Contains( "E busy", TicketRepository.GetModifiedTickets().Select( t => t.TicketNumber ) );
        }

        [Fact]
        public void DownloadedTicketsMergeWithLocalOnes()
        {
            TicketRepository.AddTicket( new Ticket { TicketNumber = "err", TruckNumber = "A", Sync = new SyncInfo { LastError = "no id", IsNewlyCreated = true } } );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "mod", TruckNumber = "A", Sync = new SyncInfo { IsNewlyCreated = true } } );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "kept", TruckNumber = "tr1", TruckPlateNumber = "P1", CustomerNumber = 3, CustomerName = "Acme" } );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "no truck", TruckNumber = "X" } );
            // Kept to check that merging reuses the existing sync row rather than adding one.
            int keptSyncId = TicketRepository.GetTicketWithSyncStatus( "kept" ).SyncInfoId;
            var stamp = new DateTime( 2026, 5, 1 );

            // The server copy differs from local rows in the case of its truck number and carries
            // a server id, route, booking, timestamp and customer 3.
            Ticket Server( string number ) => new Ticket { TicketNumber = number, TruckNumber = "TR1", IdFromServer = "S-" + number, RouteSumId = "R", BookingNum = "120.3", UpdateTimeStamp = stamp, CustomerNumber = 3 };
            var result = TicketRepository.SaveAndMergeDownloadedTickets( new List<Ticket> { Server( "err" ), Server( "mod" ), Server( "kept" ), new Ticket { TicketNumber = "no truck" }, Server( "new" ) } );

            // One result is returned for each downloaded ticket, including the new one.
            Assert.Equal( 5, result.Count );
            var err = TicketRepository.GetTicketDetails( "err" );
            // The local ticket in error takes the server's id, route and booking but keeps its own
            // truck number A, turns Synced, and gains a log naming the server id.
            Assert.Equal( new[] { "S-err", "R", "120.3", "A" }, new[] { err.IdFromServer, err.RouteSumId, err.BookingNum, err.TruckNumber } );
            Assert.Equal( SyncStatus.Synced, err.SyncStatus );
            Assert.Contains( "S-err", err.Logs.Single().Message );

            // A locally modified ticket with no error is left unmerged, so its server id stays
            // null.
            Assert.Null( TicketRepository.GetTicketWithSyncStatus( "mod" ).IdFromServer );

            var kept = TicketRepository.GetTicketWithSyncStatus( "kept" );
            // The unmodified ticket takes the server's id and truck number TR1 but keeps its plate
            // and customer name, which the server copy lacks.
            Assert.Equal( new[] { "S-kept", "TR1", "P1", "Acme" }, new[] { kept.IdFromServer, kept.TruckNumber, kept.TruckPlateNumber, kept.CustomerName } );
            Assert.Equal( keptSyncId, kept.SyncInfoId );
            // A server copy with no truck number clears the local truck number.
            Assert.Null( TicketRepository.GetTicketWithSyncStatus( "no truck" ).TruckNumber );
            Assert.NotNull( TicketRepository.GetTicketWithSyncStatus( "new" ) );
            // The most recent update time is expected to equal the downloaded timestamp.
            Assert.Equal( stamp, TicketRepository.GetMostRecentUpdatedTime() );
        }

        [Fact]
        public void RemoveOldTicketsDeletesThemWithTheirSyncInfo()
        {
            TicketRepository.AddTicket( new Ticket { TicketNumber = "old", UpdateTimeStamp = new DateTime( 2020, 1, 1 ) } );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "recent", UpdateTimeStamp = new DateTime( 2026, 1, 1 ) } );
            TicketRepository.AddTicket( new Ticket { TicketNumber = "no time" } );

            // Tickets updated before the cutoff are deleted; the ticket with no timestamp is kept.
            TicketRepository.RemoveOldTickets( new DateTime( 2025, 1, 1 ) );

            Assert.Equal( new[] { "no time", "recent" }, SQLiteDb.Conn.Table<Ticket>().ToList().Select( t => t.TicketNumber ).OrderBy( n => n ) );
            // Sync rows fall from 3 to 2, so the deleted ticket's sync info is removed with it.
            Assert.Equal( 2, SQLiteDb.Conn.Table<SyncInfo>().Count() );
        }
    }
}
