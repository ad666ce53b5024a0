/*
 * Declares a class with one private Match method that takes a Unit preset and a message response
 * model.
 */
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Communication.Models;


namespace Ixnotro.Cmmunication.Rest.Channel
{
    public class ChannelWorkerResult 
    {
        void Match(Unit requestPreset, MessageResponseModel wrongPreset)
        { }
    }
}
