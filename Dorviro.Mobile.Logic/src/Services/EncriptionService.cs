namespace Dorviro.Mobile.Logic.Services
{
    /// <summary>
    /// Decrypts the stored password for the offline login.
    /// </summary>
    public static class EncriptionService
    {
        /// <summary>
        /// The app holds no RSA private key, so no stored value decrypts: the result is empty, which
        /// never equals a typed password (the login form requires one), and the MD5 comparison
        /// decides.
        /// </summary>
        public static string DecryptRSA(string value)
        {
            return string.Empty;
        }
    }
}
