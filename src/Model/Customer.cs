/*
 * Holds one customer row keyed by CustomerNumber, with a purchase-order flag derived from
 * PurchaseOrderNum and an address formatter that ticket loading uses to fill in customer details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace WeighbridgeModule.Model
{
    [Serializable]
    class Customer
    {
        [PrimaryKey, Unique]
        public decimal CustomerNumber { get; set; }

        public string Name { get; set; }

        public string BranchId { get; set; }

        public string BranchTitle { get; set; }

        public string PurchaseOrderNum { get; set; }

        /// <summary>
        /// True only when PurchaseOrderNum is the word REQUIRED in any letter case, e.g.
        /// "required"; null or a real order number gives false.
        /// </summary>
        public bool PurchaseOrderRequired
        {
            get
            {
                return string.Equals( PurchaseOrderNum, "REQUIRED", StringComparison.InvariantCultureIgnoreCase );
            }
        }

        public CustomerStatus Status { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string Suburb { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        /// <summary>
        /// Drops empty or blank parts, joins the rest with ", ", then moves each street line's
        /// newline after its comma. E.g. "1 Main St", no second line, "Northside", "Springfield",
        /// "VIC", "3000" gives "1 Main St,\nNorthside, Springfield, VIC 3000"; the missing second
        /// line becomes "\n", which trims to empty and is removed. All parts empty gives "".
        /// </summary>
        public string GetFormatedAddress()
        {
            string s;

            var address = new List<string>{ AddressLine1 + "\n",
                                            AddressLine2 + "\n",
                                            Suburb,
                                            City,
                                            State + " " + PostalCode };

            address = address.FindAll( e => !string.IsNullOrEmpty( e ) && !string.IsNullOrEmpty( e.Trim() ) );
            s = string.Join( ", ", address );
            s = s.Replace( "\n, ", ",\n" );

            return s;
        }

        public CustomerPaymentMethod PaymentMethod { get; set; }

        public DateTime? CreatedTime { get; set; }

        public DateTime? LastUpdatedTime { get; set; }
    }
}
