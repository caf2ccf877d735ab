/*
 * Stores trucks in the local SQLite table through SQLiteDb.Conn and finds them by a fragment of
 * the truck or plate number.
 */
using System.Collections.Generic;
using GenLib.Utils;
using SQLite;
using WeighbridgeModule.Model;
using System.Linq;
using System;

namespace WeighbridgeModule.Repository
{
    class TruckRepository
    {
        static readonly string LogSource = "TruckRepository";

        /// <summary>
        /// A null truck is ignored; otherwise InsertOrReplace overwrites any stored row with the
        /// same key.
        /// </summary>
        public static void SaveTruck( Truck item )
        {
            if( item == null )
                return;

            SQLiteDb.Conn.InsertOrReplace( item );
        }

        /// <summary>
        /// A null or empty list returns without writing or logging.
        /// </summary>
        public static void SaveTrucks( List<Truck> items )
        {
            if( items == null || items.Count == 0 )
                return;

            foreach( var item in items )
                SQLiteDb.Conn.InsertOrReplace( item );

            Logger.Info( LogSource, $"{items.Count} trucks are saved to local db." );            
        }

        /// <summary>
        /// Matches the fragment anywhere in either number, so one search can return several trucks.
        /// </summary>
        public static List<Truck> GetTrucks( string truckOrPlateNum )
        {
            return SQLiteDb.Conn.Table<Truck>()
                                .Where( item => item.TruckNumber.ToUpper().Contains( truckOrPlateNum ) ||
                                                item.PlateNumber.ToUpper().Contains( truckOrPlateNum ) )
                                .ToList();
        }
    }
}
