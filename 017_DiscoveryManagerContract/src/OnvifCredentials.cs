/*
 * Holds a user name and password with value equality and converts them to and from
 * NetworkCredential. The operators and Equals(object) route through one private static comparison,
 * so instances with equal fields are equal and two nulls are equal.
 */
namespace DiscoveryManagerContract
{
    using System;
    using System.Net;

    public class OnvifCredentials
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public OnvifCredentials()
        {
        }

        public bool Equals(OnvifCredentials credentials)
        {
            // A null argument gives false here; the object cast skips the overloaded == and so
            // avoids recursing.
            return (object)credentials != null && credentials.UserName == this.UserName && credentials.Password == this.Password;
        }

        public static bool operator ==(OnvifCredentials m1, OnvifCredentials m2)
        {
            return OnvifCredentials.Equals(m1, m2);
        }

        public static bool operator !=(OnvifCredentials m1, OnvifCredentials m2)
        {
            return !OnvifCredentials.Equals(m1, m2);
        }

        public override bool Equals(object obj)
        {
            return obj is OnvifCredentials credentials && OnvifCredentials.Equals(this, credentials);
        }

        public override int GetHashCode()
        {
            return Tuple.Create(this.UserName, this.Password).GetHashCode();
        }

        private static bool Equals(OnvifCredentials m1, OnvifCredentials m2)
        {
            // The same reference, including two nulls, is equal; otherwise a single null is
            // unequal, and the strings are compared ordinally.
            return !ReferenceEquals(m1, m2) ? ((object)m1 != null && (object)m2 != null && m1.UserName == m2.UserName && m1.Password == m2.Password) : true;
        }
    }

    public static class OnvifCredentialsEx
    {
        public static NetworkCredential Convert(this OnvifCredentials self)
        {
            // The null check goes through the overloaded ==, so a null input returns null.
            return self == (OnvifCredentials)null ? (NetworkCredential)null : new NetworkCredential()
            {
                UserName = self.UserName,
                Password = self.Password
            };
        }

        public static OnvifCredentials Convert(this NetworkCredential self)
        {
            return self == null ? (OnvifCredentials)null : new OnvifCredentials()
            {
                UserName = self.UserName,
                Password = self.Password
            };
        }
    }
}
