using System;
using System.Runtime.InteropServices;
using Player.Interfaces;
using VAnalytics.CYVIVIA.Flow.CyviviaDll;

namespace VAnalytics.CYVIVIA.Flow
{
    /// <summary>
    /// One instance of the native CYVIVIA engine. Strings the engine returns stay owned by it;
    /// the metadata of NextFrame and GetHistograms is valid until the next call on this instance.
    /// </summary>
    public class CyviviaLib : IDisposable
    {
        private IntPtr _handle;

        public CyviviaLib()
        {
            _handle = NativeMethods.cyvivia_create();
            if (_handle == IntPtr.Zero) throw new InvalidOperationException("CYVIVIA engine was not created");
        }

        ~CyviviaLib()
        {
            Dispose();
        }

        public bool GetAiSupported() => NativeMethods.cyvivia_get_ai_supported(_handle) != 0;

        public bool GetAiEnabled() => NativeMethods.cyvivia_get_ai_enabled(_handle) != 0;

        public VaCommon.Flow.Version GetVersion()
        {
            NativeMethods.cyvivia_get_version(_handle, out var library, out var common);
            return new VaCommon.Flow.Version(library, common);
        }

        public string GetConfigAsString() => Marshal.PtrToStringAnsi(NativeMethods.cyvivia_get_config(_handle));

        public bool SetConfigAsString(string xml) => NativeMethods.cyvivia_set_config(_handle, xml) != 0;

        public string GetModelAsString() => Marshal.PtrToStringAnsi(NativeMethods.cyvivia_get_model(_handle));

        public bool SetModelAsString(string xml) => NativeMethods.cyvivia_set_model(_handle, xml) != 0;

        /// <summary>
        /// Runs the engine on the decoded frame and returns what it found in it.
        /// </summary>
        public cyvivia_metadata NextFrame(IFrame frame)
        {
            NativeMethods.cyvivia_next_frame(_handle, frame.FramePtr, frame.Timestamp, out var metadata);
            return metadata;
        }

        /// <summary>
        /// The engine accumulates object presence into the heatmap's pinned cells from now on.
        /// </summary>
        public void SetHeatMap(HeatMap heatmap)
        {
            NativeMethods.cyvivia_set_heatmap(_handle, Marshal.UnsafeAddrOfPinnedArrayElement(heatmap.Cells, 0), heatmap.Width, heatmap.Height);
        }

        /// <summary>
        /// Rules only, with their counter and lifetime histograms.
        /// </summary>
        public cyvivia_metadata GetHistograms()
        {
            NativeMethods.cyvivia_get_histograms(_handle, out var metadata);
            return metadata;
        }

        public void ResetStatistic()
        {
            NativeMethods.cyvivia_reset_statistic(_handle);
        }

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                NativeMethods.cyvivia_destroy(_handle);
                _handle = IntPtr.Zero;
            }
            GC.SuppressFinalize(this);
        }
    }
}
