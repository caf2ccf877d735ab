/*
 * Describes one container type row for the local SQLite store, keyed by a string Id.
 */
using System;
using SQLite;

namespace WeighbridgeModule.Model
{
    [Serializable]
    class ContainerType
    {
        [PrimaryKey, Unique]
        public string Id { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string ServiceCodes { get; set; }
        public ServiceType ServiceTypes { get; set; }
        /// <summary>
        /// The unit for this number is held separately in TareWeightUom.
        /// </summary>
        public decimal TareWeight { get; set; }
        public string TareWeightUom { get; set; }
    }
}
