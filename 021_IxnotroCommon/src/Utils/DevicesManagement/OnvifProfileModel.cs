/*
 * An immutable description of one media profile: its token, name, frame size in pixels and source
 * token, which is also copied into SourceName.
 */
namespace Ixnotro.Common.Utils.DevicesManagement
{
    public class OnvifProfileModel
    {
        public string Token { get; }
        public string Name { get; }
        public int Width { get; }
        public int Height { get; }
        public string SourceToken { get; }
        public string SourceName { get; }

        /// <summary>
        /// All properties are get-only, so these values cannot change after construction.
        /// </summary>
        public OnvifProfileModel(string token, string name, int width, int height, string sourceToken)
        {
            Token = token;
            Name = name;
            Width = width;
            Height = height;
            SourceToken = sourceToken;
            SourceName = sourceToken;
        }
    }
}
