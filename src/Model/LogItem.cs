using System;
using SQLite;

namespace WeighbridgeModule.Model
{
    [Serializable]
    class LogItem
    {
        /// <summary>
        /// Null until the item is first stored, so that InsertOrReplace adds each new item.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }

        public string TicketNumber { get; set; }

        public LogType Type { get; set; }

        public string Message { get; set; }

        public DateTime Time { get; set; }
    }
}
