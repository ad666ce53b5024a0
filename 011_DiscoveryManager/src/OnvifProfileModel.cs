/*
 * Holds the fields of one video profile that callers need: its token, name, encoder resolution and
 * video source token, all fixed at construction.
 */
using DiscoveryManagerContract;

namespace DiscoveryManager
{
    public class OnvifProfileModel : IOnvifProfileModel
    {
        public string Token { get; }
        public string Name { get; }
        public int Width { get; }
        public int Height { get; }
        public string SourceToken { get; }
        public string SourceName { get; }

        public OnvifProfileModel(string token, string name, int width, int height
                                 , string sourceToken)
        {
            Token = token;
            Name = name;
            Width = width;
            Height = height;
            SourceToken = sourceToken;
            // SourceName receives the source token as well, since the constructor takes no
            // separate name.
            SourceName = sourceToken;
        }
    }
}
