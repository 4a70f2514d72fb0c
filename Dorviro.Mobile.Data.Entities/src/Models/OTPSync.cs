/*
 * Carries one-time code records for synchronisation. OTPDataCollection wraps a batch of OTP rows
 * to send. OTPDataSyncResult nests the classes that a returned response is read into, with Root as
 * the outer object holding a list of Result entries.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using System;
using System.Collections.Generic;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class OTPDataCollection : BaseModel
    {
        public ICollection<OTP> OtpDataDetail { get; set; }
    }
    public class OTPDataSyncResult
    {
        /// <summary>
        /// Result mirrors one OTP record as returned. Its lower-case names match camelCase JSON
        /// keys, and it adds refId, modifying-user, last-update and delete fields that OTP does not
        /// have.
        /// </summary>
        public class Result
        {
            public int id { get; set; }
            public int refId { get; set; }
            public int activityTypeId { get; set; }
            public object activityType { get; set; }
            public DateTime otpGenerateTime { get; set; }
            public int userId { get; set; }
            public bool isUploaded { get; set; }
            public string contactNo { get; set; }
            public string message { get; set; }
            public int otpCode { get; set; }
            public string errorMessage { get; set; }
            public bool isSuccessful { get; set; }
            public int otpStatus { get; set; }
            public int idUserModify { get; set; }
            public object modifyUser { get; set; }
            public DateTime lastUpdate { get; set; }
            public bool delete { get; set; }
        }
        public class Root
        {
            /// <summary>
            /// result carries the list of returned records. The other members hold an id, an
            /// exception object, a status code and completion flags at the top level of the
            /// response.
            /// </summary>
            public List<Result> result { get; set; }
            public int id { get; set; }
            public object exception { get; set; }
            public int status { get; set; }
            public bool isCanceled { get; set; }
            public bool isCompleted { get; set; }
            public int creationOptions { get; set; }
            public object asyncState { get; set; }
            public bool isFaulted { get; set; }
        }
    }
}
