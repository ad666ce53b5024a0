using System;
using System.Net.Mail;

namespace Garlebex.NetworkUtilities
{
    public static class EmailUtilsEx
    {
        public static bool IsValidEmail(this String email)
        {
            try
            {
                var address = new MailAddress(email);
                return address.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
