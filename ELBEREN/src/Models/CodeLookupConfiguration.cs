/*
 * Configures the code-lookup feature: feature and lookup switches, label, magnifier search, use of
 * contact chargeback codes 1 and 2, an integer auto-populate setting, the code label shown on
 * bookings, labels and search visibility for Field1 to Field4, and last-modified details.
 */
using System;

namespace ELBEREN.Models
{
    public class CodeLookupConfiguration
    {
        public int Id { get; set; }

        public bool FeatureEnabled { get; set; }

        public string FeatureLabel { get; set; }

        public bool LookupEnabled { get; set; }

        public bool MagnifierGlassSearch { get; set; }

        public bool UseContactChargebackCode1 { get; set; }

        public bool UseContactChargebackCode2 { get; set; }

        public int AutoPopulateChargeBackFromContactCode { get; set; }

        public string CodeLabelOnBooking { get; set; }

        /// <summary>
        /// MergeFields and FieldSeparator are both free text; nothing in this class parses or
        /// checks them.
        /// </summary>
        public string MergeFields { get; set; }

        public string FieldSeparator { get; set; }

        public string Field1Label { get; set; }

        public string Field2Label { get; set; }

        public string Field3Label { get; set; }

        public string Field4Label { get; set; }

        public bool IsField1VisibleOnSearch { get; set; }

        public bool IsField2VisibleOnSearch { get; set; }

        public bool IsField3VisibleOnSearch { get; set; }

        public bool IsField4VisibleOnSearch { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public string ModifiedBy { get; set; }
    }
}
