/*
 * Holds a free/busy result for one EmailId: IsError with ErrorMessage marks a failed lookup, and
 * otherwise FreeBusyInformationList holds timed slots, each with a status string.
 */
using System;
using System.Collections.Generic;

namespace ELBEREN.Models.ExchangeResource
{
    public class FreeBusyInformationResponse
    {
        public string EmailId { get; set; }
        public string ErrorMessage { get; set; }
        public List<FreeBusyInformationLists> FreeBusyInformationList { get; set; }
        public bool IsError { get; set; }
    }

    public class FreeBusyInformationLists
    {
        public DateTime EndTime { get; set; }
        public DateTime StartDate { get; set; }
        public string UserStatus { get; set; }
    }
}
