/*
 * The states that tickets, sync records, log lines and customers take. ServiceType alone is a flag
 * set, so its powers of two combine, as in Collection | Exchange = 5.
 */
using System;

namespace WeighbridgeModule.Model
{
    enum SyncStatus
    {
        Synced,
        LocalModified,
        ErrorOccured
    }

    enum TicketStatus
    {
        Open,
        Completed,
        Deleted
    }

    enum LogType
    {
        Info,
        Warning,
        Error
    }

    enum CustomerStatus
    {
        Active,
        Inactive
    }

    enum CustomerPaymentMethod
    {
        Account,
        Cash
    }

    [Flags]
    enum ServiceType
    {
        None = 0,
        Collection = 1,
        Delivery = 2,
        Exchange = 4
    }
}
