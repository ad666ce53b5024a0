/*
 * Releases nothing of its own; disposing it just marks it disposed.
 */
namespace UtilsDisposables;

public class DisposableTrack : DisposableBase
{
    protected override void Dispose(bool disposing)
    {
        
    }
}
