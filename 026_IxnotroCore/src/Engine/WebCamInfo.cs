/*
 * Holds a single address string, fixed at construction and read-only afterwards.
 */
namespace Ixnotro.Core.Engine
{
    class WebCamInfo
    {
        public string Address { get; }

        public WebCamInfo(string address)
        {
            Address = address;
        }
    }
}
