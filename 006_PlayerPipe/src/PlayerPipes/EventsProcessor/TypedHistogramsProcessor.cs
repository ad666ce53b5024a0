/*
 * Public class with only an empty parameterless constructor and no state.
 */
using Ixnotro.Common.Models;

namespace Player.Pipe.PlayerPipes.EventsProcessor
{
    public class TypedHistogramsProcessor
    {
        public TypedHistogramsProcessor()
        {
        }
    }
}
