/*
 * Plain data object carrying a user id, phone number and message; it does not derive from
 * BaseModel.
 */
namespace Dorviro.Mobile.Data.Entities.Models
{
    public class SendOTP
    {
        public int UserId
        {
            get;
            set;
        }

        public string PhoneNo
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }
    }
}
