/*
 * Supplies ApiKey, which CameraUriResolver sends as its bearer token.
 */
namespace Ixnotro.Common.Utils.OpenAi
{
    public class OpenAiManager
    {
        protected const string ApiKey = "YOUR_OPENAI_API_KEY";
    }
}
