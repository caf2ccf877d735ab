/*
 * Opens the one shared SQLite connection the repositories use, creating or extending every table
 * and installing the Ticket RowVersion triggers, and disposes it on Close. Init must have
 * succeeded before any repository call, because the repositories use Conn without checking it.
 */
using GenLib.Utils;
using System;
using System.IO;
using SQLite;
using WeighbridgeModule.Model;

namespace WeighbridgeModule.Repository
{
    static class SQLiteDb
    {
        static readonly string LogSource = "SQLiteDb";

        public static SQLiteConnection Conn { get; private set; }

        /// <summary>
        /// Returns true at once when a connection is already open, so repeated calls do nothing;
        /// Close followed by Init opens a fresh one.
        /// </summary>
        public static bool Init()
        {
            if( Conn != null )
                return true;

            try
            {
                string dbFilename = Path.Combine( Program.AppDataPath, Program.DatabaseFilename );
                Logger.Info( LogSource, $"Creating / opening database at \"{dbFilename}\"" );

                // The second argument is sqlite-net's storeDateTimeAsTicks, so DateTime columns
                // are stored as tick counts.
                Conn = new SQLiteConnection( dbFilename, true );
                Logger.Info( LogSource, $"LibVersionNumber: \"{Conn.LibVersionNumber}\"" );

                // CreateTable creates a missing table and adds columns for properties an existing
                // table lacks, so running this on an existing database keeps its rows.
                Conn.CreateTable<SessionInfo>();
                Conn.CreateTable<InvoiceSetting>();
                Conn.CreateTable<Branch>();
                Conn.CreateTable<User>();
                Conn.CreateTable<Truck>();
                Conn.CreateTable<Customer>();
                Conn.CreateTable<Ticket>();
                Conn.CreateTable<SyncInfo>();
                Conn.CreateTable<Photo>();
                Conn.CreateTable<LogItem>();
                Conn.CreateTable<ServiceCode>();
                Conn.CreateTable<ContainerType>();
                Conn.CreateTable<WasteType>();
                Conn.CreateTable<Vendor>();
                Conn.CreateTable<VendorDisposalRate>();
                Conn.CreateTable<WasteInventory>();
                Conn.CreateTable<Booking>();
                Conn.CreateTable<BillingInfo>();
                Conn.CreateTable<RouteSummary>();

                // Add trigger to handle updating row version on every update
                Conn.Execute( "DROP TRIGGER IF EXISTS IncreaseRowVersion;" );
                // Dropped and recreated on each Init so the stored trigger matches this text,
                // since a plain CREATE TRIGGER fails if the trigger exists. It acts only when an
                // update did not raise RowVersion: stored 5 and an update writing 5 ends at 6,
                // while writing 7 keeps 7. Its own UPDATE sets OLD + 1, which is above OLD, so the
                // WHEN test is false on that write.
                Conn.Execute
                (
                    @"
                    CREATE TRIGGER IncreaseRowVersion
                             AFTER UPDATE
                                ON Ticket
                          FOR EACH ROW
                              WHEN NEW.RowVersion <= OLD.RowVersion
                    BEGIN
                        UPDATE Ticket
                           SET RowVersion = OLD.RowVersion + 1
                         WHERE TicketNumber = NEW.TicketNumber;
                    END;
                    "
                );

                // Add trigger to handle updating row version on every insert
                Conn.Execute( "DROP TRIGGER IF EXISTS IncreaseRowVersionOnInsert;" );
                // Raises each newly inserted ticket's stored RowVersion one above the inserted
                // value, e.g. 0 becomes 1; that write leaves RowVersion above its old value, so
                // IncreaseRowVersion's WHEN test is false for it.
                Conn.Execute
                (
                    @"
                    CREATE TRIGGER IncreaseRowVersionOnInsert
                             AFTER INSERT
                                ON Ticket
                          FOR EACH ROW
                    BEGIN
                        UPDATE Ticket
                           SET RowVersion = NEW.RowVersion + 1
                         WHERE TicketNumber = NEW.TicketNumber;
                    END;
                    "
                );
            }
            catch( Exception ex )
            {
                // Failures are logged by message only and reported as false rather than thrown.
                Logger.Error( LogSource, $"Failed to init database: {ex.Message}" );
                return false;
            }

            Logger.Info( LogSource, $"Database created succ." );
            return true;
        }

        /// <summary>
        /// Nulls Conn after disposing so a later Init opens a new connection instead of returning
        /// early.
        /// </summary>
        public static void Close()
        {
            if( Conn != null )
            {
                Conn.Dispose();
                Conn = null;

                Logger.Info( LogSource, "Connection disposed" );
            }
        }
    }
}
