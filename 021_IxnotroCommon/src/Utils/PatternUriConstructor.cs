using System;
using System.Text;
using Ixnotro.Common.Types;

namespace Ixnotro.Common.Utils
{
    /// <summary>
    /// Builds the stream address of a camera URL pattern: prefix, address, optional port and the
    /// pattern's right part with its tags replaced. [AUTH] is Base64 of "username:password".
    /// </summary>
    public static class PatternUriConstructor
    {
        public static class Tags
        {
            public const string Username = "[USERNAME]";
            public const string Password = "[PASSWORD]";
            public const string Auth = "[AUTH]";
            public const string Channel = "[CHANNEL]";
            public const string Width = "[WIDTH]";
            public const string Height = "[HEIGHT]";
        }

        public static bool IsParamRequired(string tag, string rightPart) => (rightPart ?? "").Contains(tag);

        /// <summary>
        /// Credentials go where the pattern's tags put them; a pattern without credential tags
        /// gets them in the address, as a manually entered address does. Port 0 means none.
        /// </summary>
        public static string GetUri(PatternData data, Credentials credentials)
        {
            var user = credentials?.UserName ?? "";
            var password = credentials?.Password ?? "";
            var right = (data.Uri ?? "").TrimStart('/')
                .Replace(Tags.Username, Uri.EscapeDataString(user))
                .Replace(Tags.Password, Uri.EscapeDataString(password))
                .Replace(Tags.Auth, Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)))
                .Replace(Tags.Channel, data.Channel ?? "")
                .Replace(Tags.Width, data.Width ?? "")
                .Replace(Tags.Height, data.Height ?? "");
            var uri = data.Prefix + data.IpAddr + (data.Port > 0 ? ":" + data.Port : "") + "/" + right;
            var tagged = IsParamRequired(Tags.Username, data.Uri) || IsParamRequired(Tags.Password, data.Uri) || IsParamRequired(Tags.Auth, data.Uri);
            return tagged ? uri : uri.SetCredentialsToUri(credentials);
        }
    }
}
