/*
 * Holds one booking record for the local SQLite store, keyed by a string Id, with the customer,
 * truck, container and waste details it carries.
 */
using System;
using SQLite;
using WeighbridgeModule.Repository;
using Newtonsoft.Json;

namespace WeighbridgeModule.Model
{
    [Serializable]
    class Booking
    {
        [PrimaryKey, Unique]
        public string Id { get; set; }

        /// <summary>
        /// Computed on every read and never assigned, e.g. TransNum 1042 with TransSeqNum 3 gives
        /// "1042.3".
        /// </summary>
        public string BookingNum { get { return $"{TransNum}.{TransSeqNum}"; } }

        public int TransNum { get; set; }

        public int TransSeqNum { get; set; }

        public string TransStatus { get; set; }

        public DateTime? TransDate { get; set; }

        public string TruckNumber { get; set; }

        public decimal CustomerNumber { get; set; }

        public string CustomerName { get; set; }

        public string CustomerAddress { get; set; }

        public string ContainerType { get; set; }

        public string WasteType { get; set; }

        public string PurchaseOrderNum { get; set; }
    }
}
