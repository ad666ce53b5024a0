using System;
using System.Web;
using Ixnotro.Common.Types;
using Loggers;
using UtilsCommon;

namespace Ixnotro.Common.Utils
{
    public static class CredentialsUtils
    {
        /// <summary>
        /// Добавляет credentials пользователя к необходимому Uri. Могут участвовать любые символы. Поддерживается защита от 
        /// пользователей в сложных именах, пример: user@name@123:пароль.
        /// </summary>
        /// <param name="uri">Uri в виде строки</param>
        /// <param name="cred">Стандартные учетные данные пользователя</param>
        /// <returns>Uri с учетными данными</returns>
        public static string SetCredentialsToUri(this string uri, Credentials cred)
        {
            if (uri.IndexOf("@") > 0)
            {
                uri = uri.Remove(uri.IndexOf("://") + 3, uri.LastIndexOf("@") - uri.IndexOf("://") - 2);
            }
            // Credentials are written only when both name and password are non-null; otherwise the
            // address is returned without any login.
            if (cred?.UserName != null && cred?.Password != null)
            {
                var urib = new UriBuilder(uri);
                // Both parts are URL-encoded so ':' and '@' inside them cannot be read as
                // separators.
                string login = HttpUtility.UrlEncode(cred.UserName);
                string password = HttpUtility.UrlEncode(cred.Password);
                urib.Password = password;
                urib.UserName = login;
                return urib.Uri.ToString();
            }
            return uri;
        }

        /// <summary>
        /// Извлекает credentials из Uri. Поддерживается извлечение credentials для любых символов. Поддерживается защита от 
        /// пользователей в сложных именах, пример: user@name@123:пароль.
        /// В зависимости от старта первый символ ‘:’ после имени пользователя становиться разделительным, последний символ ‘@’ 
        /// становится разделительным между ‘@’ и адресом.
        /// </summary>
        /// <param name="uri">Uri в виде строки</param>
        /// <returns>Credentials</returns>
        public static Credentials GetCredentialsFromUri(this string uri)
        {
            try
            {
                if (uri.IndexOf("@") > 0)
                {
                    int start = uri.IndexOf("://") + 3;
                    // Count stops before the last '@', so the '@' itself is not part of the
                    // credentials text.
                    int count = uri.LastIndexOf("@") - uri.IndexOf("://") - 3;
                    // Splitting into at most two parts makes the first ':' the separator, so a
                    // password may itself contain ':'.
                    string[] cred = uri.Take((uint)start, (uint)count).Split(new[] { ':' }, 2);
                    // Without a ':' the split has one element and cred[1] throws, which is caught
                    // below and yields null.
                    return new Credentials { UserName = HttpUtility.UrlDecode(cred[0]), Password = HttpUtility.UrlDecode(cred[1]) };
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
            // Null both when the address has no '@' and when extraction fails.
            return null;
        }

        /// <summary>
        /// Извлекает адрес из Uri, удаляя из строки конечный символ ‘@’  и все символы, расположенные между началом строки, 
        /// скобками ‘://’ и конечным ‘@’. Поддерживается защита от пользователей в сложных именах, пример: user@name@123:пароль.
        /// </summary>
        /// <param name="uri">Uri в виде строки</param>
        /// <returns>Uri без credentials</returns>
        public static string ClearCredentialsFromUri(this string uri)
        {
            if (uri.IndexOf("@") > 0)
            {
                // Same span as in SetCredentialsToUri: everything after "://" up to and including
                // the last '@'.
                return uri.Remove(uri.IndexOf("://") + 3, uri.LastIndexOf("@") - uri.IndexOf("://") - 2);
            }
            return uri;
        }
    }
}
