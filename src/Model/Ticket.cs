using System;
using System.Collections.Generic;
using SQLite;

namespace WeighbridgeModule.Model
{
    [Serializable]
    class Ticket
    {
        [PrimaryKey, Unique]
        public string TicketNumber { get; set; }

        public string MasterTicketNumber { get; set; }

        public int ScaleSiteNumber { get; set; }

        public TicketStatus Status { get; set; }

        /// <summary>
        /// The stored copy of Sync.Status, so that queries can filter on it.
        /// </summary>
        public SyncStatus SyncStatus { get; set; }

        public int SyncInfoId { get; set; }

        public DateTime? UpdateTimeStamp { get; set; }

        /// <summary>
        /// Raised by the database triggers on every insert and update.
        /// </summary>
        public int RowVersion { get; set; }

        public string IdFromServer { get; set; }

        public string RouteSumId { get; set; }

        public string BookingNum { get; set; }

        public decimal CustomerNumber { get; set; }

        public string CustomerName { get; set; }

        public string CustomerAddress { get; set; }

        public string TruckNumber { get; set; }

        public string TruckPlateNumber { get; set; }

        public bool Readonly { get; set; }

        [Ignore]
        public SyncInfo Sync { get; set; } = new SyncInfo();

        [Ignore]
        public List<Ticket> SubTickets { get; set; } = new List<Ticket>();

        [Ignore]
        public List<Photo> Photos { get; set; } = new List<Photo>();

        [Ignore]
        public List<LogItem> Logs { get; set; } = new List<LogItem>();

        public void AppendLog( LogType type, string message )
        {
            Logs.Add( new LogItem { TicketNumber = TicketNumber, Type = type, Message = message, Time = DateTime.Now } );
        }

        /// <summary>
        /// Keeps this copy's own edits and takes from the stored copy what the server and the
        /// sync wrote after this copy was loaded.
        /// </summary>
        public void Merge( Ticket stored )
        {
            IdFromServer = stored.IdFromServer;
            RouteSumId = stored.RouteSumId;
            BookingNum = stored.BookingNum;
            UpdateTimeStamp = stored.UpdateTimeStamp;
            RowVersion = stored.RowVersion;
        }

        public override string ToString()
        {
            return $"Ticket \"{TicketNumber}\" (RowVersion={RowVersion}, SyncStatus={SyncStatus})";
        }
    }
}
