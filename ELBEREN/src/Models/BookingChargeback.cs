/*
 * Tracks one chargeback attached to a booking, with its client-matter or code values, audit fields
 * and save state. A new instance gets a fresh ChargebackId and starts with Id -1 and IsNew true.
 * SetUniqueIdFromDb records the stored id and switches the object to an existing record.
 * SetModified stamps the modifier only for existing records, and DeleteChargeback sets deletion
 * flags and audit values without clearing any other field.
 */
using System;

namespace ELBEREN.Models
{
    public class BookingChargeback
    {
        /// <summary>
        /// -1 is the default until SetUniqueIdFromDb or the Id setter supplies a stored id.
        /// </summary>
        private int _id = -1;

        /// <summary>
        /// Starts true and is cleared by SetUniqueIdFromDb or the IsNew setter; SetModified reads
        /// it to decide whether to record changes.
        /// </summary>
        private bool _isNew = true;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Guid ChargebackId { get; set; }

        public Guid BookingId { get; set; }

        public string ClientNo { get; set; }

        public string ClientName { get; set; }

        public string MatterNo { get; set; }

        public string MatterName { get; set; }

        public string SpareField { get; set; }

        public string MergedDebitCode { get; set; }

        public string DebitCodeExtraValue { get; set; }

        public bool IsClientMatterOrCodeLookup { get; set; }

        public int ClientMatterOrCodeLookupMasterId { get; set; }

        public Guid HostAppUserId { get; set; }

        public bool IsDeletedFromDb { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime? DeletedOn { get; set; }

        public string DeletedBy { get; set; }

        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; }
        }

        /// <summary>
        /// A fresh random GUID is created here, so each instance has its own ChargebackId until a
        /// caller overwrites it; the lookup master id starts at -1.
        /// </summary>
        public BookingChargeback()
        {
            ChargebackId = Guid.NewGuid();
            ClientMatterOrCodeLookupMasterId = -1;
        }

        /// <summary>
        /// Once this runs and IsNew is false, later SetModified calls record who made a change and
        /// when.
        /// </summary>
        public void SetUniqueIdFromDb(int id)
        {
            _id = id;
            _isNew = false;
        }

        /// <summary>
        /// Sets the deleted flag and stamps the UTC time and user; the record's other fields are
        /// left as they are.
        /// </summary>
        public void DeleteChargeback(string deletedBy)
        {
            IsDeletedFromDb = true;
            DeletedOn = DateTime.UtcNow;
            DeletedBy = deletedBy;
        }

        /// <summary>
        /// Does nothing while the record is still marked new, so ModifiedBy and ModifiedOn stay
        /// null until SetUniqueIdFromDb has run or IsNew is set false; the time is UTC.
        /// </summary>
        public void SetModified(string modifiedBy)
        {
            if (!IsNew)
            {
                ModifiedBy = modifiedBy;
                ModifiedOn = DateTime.UtcNow;
            }
        }
    }
}
