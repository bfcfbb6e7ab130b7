/*
 * Bundles a booking type id, a list of resource type ids and a decimal total cost as the inputs
 * for a chargeback check.
 */
using System;
using System.Collections.Generic;

namespace ELBEREN.Models
{
    public class CheckChargebackCriteria
    {
        public Guid BookingTypeId { get; set; }

        public List<Guid> LstResourceTypeIds { get; set; }

        public decimal TotalCost { get; set; }
    }
}
