/*
 * Declares a class with one private Match method, taking a Unit and a MessageResponseModel, whose
 * body is empty.
 */
using System.Reactive;
using Ixnotro.Communication.Core.Models;

namespace Ixnotro.Communication.Rest.Channel
{
    public class ChannelWorkerResult
    {
        private void Match(Unit requestPreset, MessageResponseModel wrongPreset)
        {
            
        }
    }
}
