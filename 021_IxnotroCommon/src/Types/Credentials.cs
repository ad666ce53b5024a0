using System;
using System.Net;

namespace Ixnotro.Common.Types
{
    [Serializable]
    public class Credentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }

        public Credentials(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        public Credentials()
        {
        }

        public bool Equals(Credentials credentials) => credentials.UserName == UserName && credentials.Password == Password;

        public static bool operator ==(Credentials m1, Credentials m2) => Equals(m1, m2);
        public static bool operator !=(Credentials m1, Credentials m2) => !Equals(m1, m2);

        public override bool Equals(object obj) => obj is Credentials && Equals(this, (Credentials)obj);

        public override int GetHashCode() => new Tuple<string, string>(UserName, Password).GetHashCode();

        private static bool Equals(Credentials m1, Credentials m2)
        {
            if (ReferenceEquals(m1, m2))
                return true;

            if (m1 is null)
                return false;

            if (m2 is null)
                return false;

            return m1.UserName == m2.UserName &&
                   m1.Password == m2.Password;
        }
    }

    public static class CredentialsEx
    {
        public static NetworkCredential Convert(this Credentials self)
        {
            if (self == null) return null;
            return new NetworkCredential { UserName = self.UserName, Password = self.Password };
        }

        public static Credentials Convert(this NetworkCredential self)
        {
            if (self == null) return null;
            return new Credentials { UserName = self.UserName, Password = self.Password };
        }
    }
}
