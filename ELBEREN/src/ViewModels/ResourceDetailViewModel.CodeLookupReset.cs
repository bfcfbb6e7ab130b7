/*
 * Lets the user clear the chosen code lookup on a resource booking after confirming in an alert.
 * It resets the lookup's search fields so a new code can be typed. Chargeback entries are then
 * either marked as deleted in place, when the client-matter or GL-code option is on for the edited
 * booking, or the code-lookup entry is removed from BookingChargebacks. Any exception is reported
 * to App Center and not passed on.
 */
using Microsoft.AppCenter.Crashes;
using ELBEREN.Models;
using ELBEREN.Models.Booking;
using ELBEREN.Services;
using ELBEREN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace ELBEREN.ViewModels
{
    public partial class ResourceDetailViewModel : BaseViewModel
	{
        /// <summary>
        /// Being async void, callers cannot await it; a null argument or a Cancel answer leaves all
        /// state unchanged.
        /// </summary>
        private async void CodeLookupResetClicked(CodeLookup arg)
        {
            try
            {
                if (arg != null)
                {
                    // DisplayAlert returns true only when the Ok button is pressed.
                    var confirm = await Application.Current.MainPage.DisplayAlert(MessageConstants.Alert_Heading, MessageConstants.Reset_Check_Message, MessageConstants.Alert_Ok, MessageConstants.Alert_Cancel);

                    if (confirm)
                    {
                        // These steps undo the selection: no lookup is chosen, the reset button is
                        // hidden and the text field is editable again with an empty query.
                        this.SelectedCodeLookup = null;
                        this.IsCodeLookupResetVisible = false;
                        IsCodeLookupTextSearchable = true;
                        CodeLookupEnable = true;
                        this.IsCodeLookupListVisible = false;
                        this.CodeLookupText = string.Empty; //for reset text

                        if (Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking)
                        {
                            // ToList forces the Select to run; without it the lambda is never
                            // evaluated and no entry is marked. Entries are changed in place; a
                            // saved one is matched by the lookup's Id, which holds the entry's own
                            // Id, and one added here (Id -1) as the new code-lookup entry.
                            var deletedChargebacks = this.BookingChargebacks.Where(x => x.IsNew ? !x.IsClientMatterOrCodeLookup : x.Id == arg.Id).Select(s =>
                            {
                                s.Id = s.Id;
                                s.ChargebackId = s.ChargebackId;
                                // This branch runs only when the flag is true, so the condition
                                // always holds here and SelectedResourceBookingId is parsed; a
                                // missing or malformed id makes Guid.Parse throw, and the catch
                                // below reports it.
                                s.BookingId = Shared.Instance.IsClientMatterorGLcodeEnabledinEditBooking || Shared.Instance.IsEditBooking ? Guid.Parse(Shared.Instance.SelectedResourceBookingId) : Guid.Parse(Shared.Instance.BookingId);
                                // Client and matter data is cleared, but MergedDebitCode is kept.
                                s.ClientNo = null;
                                s.ClientName = null;
                                s.MatterNo = null;
                                s.MatterName = null;
                                s.SpareField = null;
                                s.MergedDebitCode = s.MergedDebitCode;
                                s.DebitCodeExtraValue = null;
                                s.IsClientMatterOrCodeLookup = s.IsClientMatterOrCodeLookup;
                                s.ClientMatterOrCodeLookupMasterId = s.ClientMatterOrCodeLookupMasterId;
                                // Marked entries stay in BookingChargebacks with this flag set
                                // rather than being removed.
                                s.IsDeletedFromDb = true;
                                s.CreatedOn = s.CreatedOn;
                                s.CreatedBy = s.CreatedBy;
                                s.ModifiedOn = null;
                                s.ModifiedBy = null;
                                s.DeletedOn = DateTime.UtcNow;
                                // Needs a signed-in User; with none, this throws and the catch
                                // reports it.
                                s.DeletedBy = Models.Shared.Instance.User.DisplayName;
                                s.IsNew = s.IsNew;

                                return s;

                            }).ToList();
                        }
                        else
                        {
                            // The first entry with a non-blank MergedDebitCode is taken to be the
                            // code-lookup entry; only that one is removed.
                            var codeLookupChargeback = this.BookingChargebacks.Where(x => !string.IsNullOrWhiteSpace(x.MergedDebitCode)).FirstOrDefault();
                            this.BookingChargebacks.Remove(codeLookupChargeback);

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are logged only, so a failed reset may leave the fields cleared while the
                // chargebacks are unchanged.
                Crashes.TrackError(ex);
            }
        }
    }
}
