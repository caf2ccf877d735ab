/*
 * Ten bare classes that sqlite-net maps to tables named after them. Each holds only a string Id,
 * which the PrimaryKey attribute makes the table key, so no two rows share an Id.
 */
using System;
using SQLite;

// The tables that SQLiteDb.Init creates and nothing reads yet: a key each and nothing more.
namespace WeighbridgeModule.Model
{
    class SessionInfo { [PrimaryKey] public string Id { get; set; } }

    class InvoiceSetting { [PrimaryKey] public string Id { get; set; } }

    class User { [PrimaryKey] public string Id { get; set; } }

    class ServiceCode { [PrimaryKey] public string Id { get; set; } }

    class WasteType { [PrimaryKey] public string Id { get; set; } }

    class Vendor { [PrimaryKey] public string Id { get; set; } }

    class VendorDisposalRate { [PrimaryKey] public string Id { get; set; } }

    class WasteInventory { [PrimaryKey] public string Id { get; set; } }

    class BillingInfo { [PrimaryKey] public string Id { get; set; } }

    class RouteSummary { [PrimaryKey] public string Id { get; set; } }
}
