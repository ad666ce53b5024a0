using Ixnotro.Common.Models;

namespace Ixnotro.Communication.Config
{
    public partial class IxnotroConfigManager
    {
        /// <summary>
        /// No event type is approved until the cloud sends its list (SetEventsTypes).
        /// </summary>
        private IxnotroConfig DefaultConfig()
        {
            return IxnotroConfig.Create(new EventTypeModels[0]);
        }
    }
}
