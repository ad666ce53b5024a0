/*
 * Immutable holder that keeps a uri together with a name and password, each set once by the
 * constructor and read-only afterwards.
 */
namespace PanelDevices.AddCameraWizard.Models
{
    public class SecuredUri
    {
        public SecuredUri(string uri, string name, string password)
        {
            Uri = uri;
            Name = name;
            Password = password;
        }

        public string Uri { get; }
        public string Name { get; }
        public string Password { get; }
    }
}
