/*
 * Checks model rules and truck storage. Trucks are keyed case-sensitively and searched by part of
 * the truck number or the plate. Booking numbers and customer addresses follow fixed formats.
 * SyncInfo.Status gives an error precedence over the download time, and the download time
 * precedence over local creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeighbridgeModule.Model;
using WeighbridgeModule.Repository;
using Xunit;

namespace WeighbridgeModule.Tests
{
    public class TruckRepositoryTests : TempDatabase
    {
        [Fact]
        public void TrucksAreFoundByPartOfTruckOrPlateNumber()
        {
            TruckRepository.SaveTruck( new Truck { TruckNumber = "tr10", PlateNumber = "ABC123" } );
            // "TR10" differs from the earlier "tr10" only in case, so it becomes its own row.
            TruckRepository.SaveTrucks( new List<Truck> { new Truck { TruckNumber = "TR20", PlateNumber = "XYZ" }, new Truck { TruckNumber = "TR10", PlateNumber = "NEW" } } );
            // The test continues past this call, so SaveTruck takes null without throwing.
            TruckRepository.SaveTruck( null );

            // "R1" is found in both "tr10" and "TR10", so the search ignores case. "TR20" holds no
            // "R1". In ordinal order the uppercase 'T' sorts before 't'.
            Assert.Equal( new[] { "TR10", "tr10" }, TruckRepository.GetTrucks( "R1" ).Select( t => t.TruckNumber ).OrderBy( n => n, StringComparer.Ordinal ) );
            // "C12" occurs only in the plate "ABC123", so plate numbers are searched too.
            Assert.Equal( "tr10", TruckRepository.GetTrucks( "C12" ).Single().TruckNumber );
            Assert.Equal( "NEW", SQLiteDb.Conn.Find<Truck>( "TR10" ).PlateNumber );
        }
    }

    public class ModelTests
    {
        [Fact]
        public void BookingAndCustomerRules()
        {
            // TransNum and TransSeqNum are joined with a dot: 120 and 3 give "120.3".
            Assert.Equal( "120.3", new Booking { TransNum = 120, TransSeqNum = 3 }.BookingNum );
            Assert.True( new Customer { PurchaseOrderNum = "required" }.PurchaseOrderRequired );
            Assert.False( new Customer { PurchaseOrderNum = "PO-1" }.PurchaseOrderRequired );

            var customer = new Customer { AddressLine1 = "1 Main St", AddressLine2 = "", Suburb = "Eastside", City = "Springfield", State = "NSW", PostalCode = "2000" };
            // The empty AddressLine2 is left out. Line one ends with a comma and newline, then
            // come suburb, city, state and postcode.
            Assert.Equal( "1 Main St,\nEastside, Springfield, NSW 2000", customer.GetFormatedAddress() );
        }

        [Fact]
        public void SyncStatusFollowsErrorDownloadAndCreation()
        {
            var sync = new SyncInfo { IsNewlyCreated = true };
            Assert.Equal( SyncStatus.LocalModified, sync.Status );

            sync.LastError = "offline";
            Assert.Equal( SyncStatus.ErrorOccured, sync.Status );
            sync.LastError = null;
            Assert.Equal( SyncStatus.LocalModified, sync.Status );

            sync.DownloadTimeUTC = DateTime.UtcNow;
            Assert.Equal( SyncStatus.Synced, sync.Status );
            sync.MarkAsOutOfDate();
            // Clearing the download time turns a newly created record back into LocalModified.
            Assert.Equal( SyncStatus.LocalModified, sync.Status );

            // A default record is neither newly created nor in error, so it reads Synced.
            Assert.Equal( SyncStatus.Synced, new SyncInfo().Status );
        }
    }
}
