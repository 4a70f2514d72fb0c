/*
 * Stores the one-time code rules for an activity type: validity time, resend time, resend limit
 * and an overall limit, all as plain integers.
 */
using Dorviro.Mobile.Data.Entities.Models.Base;

namespace Dorviro.Mobile.Data.Entities.Models
{
    public class OTPConfiguration : BaseModel
    {
        public int ActivityTypeId { get; set; }
        public int OtpValidityTime { get; set; }
        public int OtpResendTime { get; set; }
        public int OtpResendLimit { get; set; }
        public int OtpLimit { get; set; }
    }
}
