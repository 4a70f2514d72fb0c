/*
 * Records one generated one-time code: when it was made, the activity type, user and contact
 * number, the message and code, and status, success and upload flags.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;
using SQLite;
using System;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class OTP : BaseModel
    {
        /// <summary>
        /// Declares its own nullable Id as SQLite-net's auto-increment primary key.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public DateTime OTPGenerateTime { get; set; }
        public int ActivityTypeId { get; set; }
        public int UserId { get; set; }
        public bool IsUploaded { get; set; }
        public string ContactNo { get; set; }
        public string Message { get; set; }
        public int OTPCode { get; set; }
        /// <summary>
        /// ErrorMessage is not a column, so it is never saved and a row read back has an empty
        /// value.
        /// </summary>
        [Ignore]
        public string ErrorMessage { set; get; } = "";
        public bool IsSuccessful { get; set; } = false;
        public int OTPStatus { get; set; }
    }
}
