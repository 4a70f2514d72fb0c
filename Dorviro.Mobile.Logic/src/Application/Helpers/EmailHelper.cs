/*
 * Checks whether a string is a bare email address by letting System.Net.Mail.MailAddress parse it.
 */
using System.Net.Mail;

namespace Dorviro.Mobile.Logic.Application.Helpers
{
    public static class EmailHelper
    {
        public static bool IsValidEmail(string email)
        {
            try
            {
                var addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
