/*
 * A truck keyed by its number, with the plate it carries.
 */
using System;
using SQLite;

namespace WeighbridgeModule.Model
{
    [Serializable]
    class Truck
    {
        [PrimaryKey, Unique]
        public string TruckNumber { get; set; }

        public string PlateNumber { get; set; }
    }
}
