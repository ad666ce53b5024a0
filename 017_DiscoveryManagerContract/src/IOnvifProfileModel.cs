/*
 * Read-only profile description: tokens and names for the profile and its source, plus width and
 * height.
 */
namespace DiscoveryManagerContract
{
    public interface IOnvifProfileModel
    {
        string Token { get; }

        string Name { get; }

        int Width { get; }

        int Height { get; }

        string SourceToken { get; }

        string SourceName { get; }
    }
}
