/*
 * Extension methods that read, replace and remove the user-info part of URI strings. Each public
 * method first passes the string through NormalizeUriWithAtInPassword. When the authority holds
 * more than one '@', that step percent-escapes user and password so UriBuilder finds the host
 * after the last '@'. Values are escaped when written into the URI and unescaped when read back.
 */
using System;
using System.Linq;
using System.Web;
using Ixnotro.Common.Types;
using Loggers;

namespace Garlebex.NetworkUtilities
{
    public static class CredentialsUtils
    {
        public static string SetCredentialsToUri(this string uri, Credentials cred)
        {
            try
            {
                var uriProcessedBuilder = new UriBuilder(uri.NormalizeUriWithAtInPassword()); // normalize needed to handle uris with '@' in the path or credentials
                
                var path = uriProcessedBuilder.Path;
                // A null cred or a null field leaves the value null, which UriBuilder stores as
                // empty, so the result then carries no user or password.
                var user = cred?.UserName == null ? null : Uri.EscapeDataString(cred.UserName);
                var pass = cred?.Password == null ? null : Uri.EscapeDataString(cred.Password);
                uriProcessedBuilder.Password = pass;
                uriProcessedBuilder.UserName = user;
                return uriProcessedBuilder.Uri.ToString();
            }
            catch (Exception e)
            {
                // Logged without the uri, then rethrown so callers still see the parse failure.
                LoggerEx.Log(e, "Can't proceed with uri");
                throw;
            }
        }

        /// <summary>
        /// Cleans up given URI according to RFC 1738: http://www.ietf.org/rfc/rfc1738.txt
        /// </summary>
        /// <param name="uri">Uri with user and password</param>
        /// <returns>Normalized uri</returns>
        public static String NormalizeUriWithAtInPassword(this String uri)
        {
            if (String.IsNullOrEmpty(uri))
            {
                return uri;
            }

            int serverClientSeparator = uri.IndexOf("://", StringComparison.Ordinal);
            if (serverClientSeparator < 0)
            {
                return uri;
            }

            // This is the text after the scheme separator. The authority ends at the first '/',
            // '?' or '#', and everything from there on is kept unchanged as the path.
            string allAfterServer = uri.Substring(serverClientSeparator + 3);
            int atIndex = allAfterServer.IndexOfAny(new[]{'/', '?', '#'});

            string serverAndUserAndPath = atIndex >= 0 ? allAfterServer.Substring(0, atIndex) : allAfterServer;
            string path = atIndex >= 0 ? allAfterServer.Substring(atIndex) : string.Empty;

            string[] parts = serverAndUserAndPath.Split(new[] { '@' });
            // With zero or one '@', UriBuilder can parse the authority itself, so the input is
            // returned untouched.
            if (parts.Length <= 2)
            {
                return uri;
            }
            string server = parts[parts.Length - 1];

            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (i > 0)
                {
                    sb.Append("@");
                }
                sb.Append(parts[i]);
            }
            string userPass = sb.ToString();

            // Only the first ':' splits user from password, so later colons stay in the password.
            // With no ':' the whole text is the user, and no ':' is written back.
            int index = userPass.IndexOf(':');
            string user = index >= 0 ? userPass.Substring(0, index) : userPass;
            string password = index >= 0 ? userPass.Substring(index + 1) : string.Empty;

            string escapedUser = Uri.EscapeDataString(user);
            string escapedPassword = Uri.EscapeDataString(password);
            string escapedUserPass = index >= 0 ? escapedUser + ":" + escapedPassword : escapedUser;

            return uri.Substring(0, serverClientSeparator + 3) + escapedUserPass + "@" + server + path;
        }

        /// <summary>
        /// Get Credentials from uri
        /// </summary>
        /// <param name="uri">Uri with user and password</param>
        public static Credentials GetCredentialsFromUri(this string uri)
        {
            try
            {
                var uriBuilder = new UriBuilder(NormalizeUriWithAtInPassword(uri));
                // UriBuilder keeps these parts escaped, hence the unescape. The method returns
                // null when neither part is present or when parsing throws.
                if (!string.IsNullOrEmpty(uriBuilder.UserName) || !string.IsNullOrEmpty(uriBuilder.Password))
                {
                    var user = Uri.UnescapeDataString(uriBuilder.UserName);
                    var pass = Uri.UnescapeDataString(uriBuilder.Password);
                    
                    return new Credentials {UserName = user, Password = pass};
                }
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }

            return null;
        }

        /// <summary>
        /// Clear credentialc from uri
        /// </summary>
        /// <param name="uri">Uri with user and password</param>
        public static string ClearCredentialsFromUri(this string uri)
        {
            try
            {
                return new UriBuilder(NormalizeUriWithAtInPassword(uri)) {UserName = "", Password = ""}.Uri.ToString();
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }

            // On a parse failure the input string is returned as given, credentials included.
            return uri;
        }
    }
}
