/*
 * Declares the asynchronous control surface of one playback flow. Source, destination, render
 * window and encoding settings are set through tasks, while frames, end of file and commands reach
 * the caller through events and an observable.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Player.Interfaces
{
    /// <summary>
    /// The handler gets each incoming frame and may assign output, which the caller reads after the
    /// call because it is passed by ref.
    /// </summary>
    public delegate void NewFrameReceived(IFrame frame, ref IFrame output);

    public interface IPlayFlow1 : IDisposable
    {
        IObservable<CommandInfo> ObserveCommand { get; }
        Task SetHwnd(long hwnd);
        long GetHwnd();
        Task SetCpuTotal(double value);
        Task<DateTime> GetFileCreationTime();
        Task<string> GetSource();
        Task SetSource(String value);
        Task SetRealTime(Boolean value);
        Task<String> GetDestination();
        Task SetDestination(String value);
        Task SetRenderSize(int width, int height);
        event NewFrameReceived OnNewFrame;
        event EventHandler OnFileFinished;
        Task SetEncodingParameters(Enums encodingParameters);
        Task WriteEvent(string file);
        Task<Size> GetOriginalFrameSize();
        Task<Enums> GetEncodingParameters();
        Task<WriteableBitmap> GetSnapshot();
        Task<Boolean> IsFinished();
        Task Pause();
        Task Play();
        Task StopRecording();
    }
}
