/*
 * Describes one branch for the local SQLite table, linked to its parent through ParentId.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace WeighbridgeModule.Model
{
    [Serializable]
    public class Branch
    {
        [PrimaryKey]
        public string Id { get; set; } = "0";

        public string Title { get; set; }

        public string Description { get; set; }

        public string ParentId { get; set; } = "-1";

        public string Type { get; set; }

        /// <summary>
        /// [Ignore] keeps this list out of the table, so a Branch read from the database starts
        /// with it empty.
        /// </summary>
        [Ignore]
        public List<Branch> Children { get; set; } = new List<Branch>();
    }
}
