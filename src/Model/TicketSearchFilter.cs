using System;
using System.Collections.Generic;

namespace WeighbridgeModule.Model
{
    class TicketSearchFilter
    {
        public DateTime LastUpdatedTime { get; set; }

        public List<TicketStatus> IncludingStatus { get; set; } = new List<TicketStatus>();

        /// <summary>
        /// True to match the whole truck or plate number, ignoring case.
        /// </summary>
        public bool ExactMatch { get; set; }

        public string TruckNumber { get; set; }
    }
}
