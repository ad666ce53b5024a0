/*
 * Adapts the native CyviviaLib to the Workflow base. Configuration and model strings pass straight
 * through, and each frame is run through the library, its result converted to VAMetadata and sent
 * out under the channel id. A heatmap buffer is allocated lazily on the first frame after a reset
 * and handed to the library. Setting a new config resets both the heatmap and the track map.
 * Disposal releases the library and is reached either explicitly or from the finalizer.
 */
using System;
using System.Windows.Media.Imaging;

using Loggers;

using Player.Interfaces;

using System.Collections.Generic;

using VAnalytics.VaCommon.Flow;
using VAnalytics.CYVIVIA.VaConfig;
using System.Runtime.InteropServices;
using VAnalytics.CYVIVIA.Flow;
using VAnalytics.Types;
using System.Linq;

using VAConfig = VAnalytics.CYVIVIA.VaConfig;
using VAnalytics.CYVIVIA.Model;
using Garlebex.VaCommon;

namespace VAnalytics.CYVIVIA
{
    /// <summary>
    /// Per-channel bridge to the native CyviviaLib. It owns the heatmap buffer shared with the native
    /// side and the trajectory map.
    /// </summary>
    internal class CyviviaWorkflow : Workflow
    {
        private CyviviaLib _cyviviaLib;
        private VAConfig.VaConfig _vaConfig;
		private readonly string _id;
		private HeatMap _heatmap;
		// Keeps the buffer last handed to the native library reachable until it is replaced.
		private HeatMap _nativeHeatmap;

		private IFrame _trajectoryMap;

		/// <summary>
		/// Heatmap grid size used at the next allocation; defaults to 32 by 24 cells.
		/// </summary>
		private int _xCell = 32;
		private int _yCell = 24;

        public CyviviaWorkflow(VAConfig.VaConfig config, string id)
        {
            _vaConfig = config;
			_id = id;
            try
            {
                _cyviviaLib = new CyviviaLib();
            }
            catch (Exception e)
            {
                e.Log();
                throw e;
            }
			
		}

        ~CyviviaWorkflow()
        {
            // Dispose suppresses finalization, so this runs only when Dispose was never called.
            Dispose();
        }

		public bool GetAiSupported()
		{
			return _cyviviaLib.GetAiSupported();
		}
		public bool GetAiEnabled()
		{
			return _cyviviaLib.GetAiEnabled();
		}
		public void SetVaConfig(VAConfig.VaConfig config)
        {
            _vaConfig = config;
        }

        public override VaCommon.Flow.Version GetVersion()
        {
            return _cyviviaLib.GetVersion();
        }

        public override string GetConfigAsString()
        {
            return _cyviviaLib.GetConfigAsString();
        }

        public override bool SetConfigAsString(string xml)
        {
            var result = _cyviviaLib.SetConfigAsString(xml);
            // Both are reset even when the library rejects the config, so the next frame allocates
            // a fresh heatmap.
            ResetTrackMap();
			ResetHeatmap();
			return result;
        }

        public override string GetModelAsString()
        {
            return _cyviviaLib.GetModelAsString();
        }

        public override bool SetModelAsString(string xml)
        {
            return _cyviviaLib.SetModelAsString(xml);
        }

		public HeatMap GetHeatmap()
		{
			return _heatmap;
		}

		public void ResetHeatmap()
		{
			_heatmap = null;
		}

		public void SetHeatmapConf(int xCell, int yCell)
		{
			// Takes effect only when the heatmap is next created, that is after ResetHeatmap or a
			// new config.
			_xCell = xCell;
			_yCell = yCell;
		}

		internal void ResetTrackMap()
		{
			try
			{
				// Exceptions from disposing are swallowed, so a reset never throws.
				if (_trajectoryMap != null) _trajectoryMap.Dispose();
				_trajectoryMap = null;
			}
			catch { }
		}

		public override void NewFrame(IFrame input, out IFrame output, ConvertData cdat)
        {
            output = null;

            // After Dispose the library is null and frames are ignored, leaving output null.
            if (_cyviviaLib == null) { return; }

            var metadata = _cyviviaLib.NextFrame(input);
            try
            {
                var converter = new Garlebex.VaCommon.MetadataConverter(ref metadata);
                // A conversion or send failure is logged at debug level and does not stop the
                // heatmap step below.
                var vaMetadata = converter.Convert(input.Width, input.Height, input.Timestamp, input.CurrentFileTime, cdat);                

                SendMetadata(_id, vaMetadata);
            }
			catch (Exception ex)
			{
                Loggers.LoggerEx.LogDebug1(ex);
			}

			if(_heatmap == null)
			{
				// Created on the first frame after a reset with the current _xCell by _yCell size,
				// then registered with the library.
				_heatmap = new HeatMap(_xCell, _yCell);
				_cyviviaLib.SetHeatMap(_heatmap);
				_nativeHeatmap = _heatmap;
			}
		}

		

		public IDictionary<Guid, Tuple<int[], double[]>> GetHistograms()
		{
			try
			{
				var metadata = _cyviviaLib.GetHistograms();
				var converter = new Garlebex.VaCommon.MetadataConverter(ref metadata);
				// Histograms go through the same converter as frame metadata, given a fixed frame
				// size, time and ConvertData.
				var vaMetadata = converter.Convert(100, 100, 0, DateTime.Now, new ConvertData(0.75, 0.45));
				// Count rules are excluded; duplicate rule ids would make ToDictionary throw, and
				// the catch turns that into an empty result.
				return vaMetadata.VaRules.
							Where(i => i.RuleType != VARule.RuleTypes.Count).
							ToDictionary(i => i.Id, i => new Tuple<int[], double[]>(i.LifetimeHistogram, i.CounterHistogram));
			}
			catch (Exception e)
			{
				e.Log();
			}

			return new Dictionary<Guid, Tuple<int[], double[]>>();
		}

		public WriteableBitmap GetTrackMap()
		{
			WriteableBitmap result =null;

			if (_trajectoryMap == null) return result;

			// The Rgb32 copy is disposed once copied into the bitmap; null is returned when no
			// trajectory map exists.
			using (var tmap = _trajectoryMap.Convert(PixelFormat.Rgb32, true))
			{
				result = tmap.FrameToWriteableBitmap();
			}

			return result;
		}

		static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(String mimeType)
		{
			int j;
			System.Drawing.Imaging.ImageCodecInfo[] encoders;
			encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
			for (j = 0; j < encoders.Length; ++j)
			{
				if (encoders[j].MimeType == mimeType)
					return encoders[j];
			}
			return null;
		}

		public void ResetHistograms()
		{
			_cyviviaLib.ResetStatistic();
		}


		/// <summary>
		/// Safe to call more than once, including from the finalizer, because _cyviviaLib is nulled
		/// after disposal.
		/// </summary>
		public override void Dispose()
        {
            if (_cyviviaLib != null)
            {
                _cyviviaLib.Dispose();
                _cyviviaLib = null;
            }
            // Called on both paths so a disposed instance is not finalized again.
            GC.SuppressFinalize(this);
        }
    }
}
