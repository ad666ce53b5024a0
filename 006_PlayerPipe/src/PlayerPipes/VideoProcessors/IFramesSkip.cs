/*
 * Contract with one parameterless Skip call that returns a bool.
 */
namespace Player.Pipe.PlayerPipes.VideoProcessors
{
  public interface IFramesSkip
  {
    bool Skip();
  }
}
