/*
 * Drives one native play-flow encoder for recording and keeps analytics metadata alongside the
 * video. StartRecording sets the destination file and writes a .meta summary and a .bin archive of
 * collected metadata every five seconds. WriteEvent backdates the start by the encoder's pre-event
 * buffer and writes these files once, after the post-event buffer. Metadata and analytics models
 * are stored in dictionaries keyed by milliseconds since _startTime, so StartRecording clears them
 * and WriteEvent trims metadata when it moves the start. The flush schedule lives in one
 * SerialDisposable, so starting, stopping or writing an event replaces the previous schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;
using System.IO;
using System.Reactive.Linq;
using static Ffmpeg.PlayflowDll;
using Loggers;
using Player.Interfaces;
using UtilsCommon;
using Player.Playback;
using UtilsDisposables;
using VAnalytics.Types;
using Ixnotro.Common.Models;
using Ixnotro.Core.Configs;
using static Ixnotro.Common.Models.ArchiveMetadata;

namespace Player.Pipe.PlayerPipes.RecorderProcessors
{
    internal class RecordingJob
    {
        /// <summary>
        /// WriteEvent returns this when the post-event buffer duration is NaN, before anything is
        /// started.
        /// </summary>
        private const Result InvalidBufferResult = (Result)(-1001);

        private readonly IScheduler _ctx;
        private readonly PlayFlowData _flow;

        /// <summary>
        /// The origin for metadata keys and written durations; StartRecording and WriteEvent move
        /// it.
        /// </summary>
        protected DateTime _startTime = DateTime.UtcNow;

        /// <summary>
        /// Holds the last model received; it is reinserted after AnalyticsModels is cleared, so a
        /// fresh recording starts with the model in effect.
        /// </summary>
        public AnalyticsModel _lastModel;

        /// <summary>
        /// Keyed by milliseconds elapsed since _startTime; two samples in the same millisecond
        /// overwrite each other.
        /// </summary>
        private readonly Dictionary<double, VAMetadata> Metadata = new Dictionary<double, VAMetadata>();
        private readonly Dictionary<double, AnalyticsModel> AnalyticsModels = new Dictionary<double, AnalyticsModel>();
        /// <summary>
        /// Holds the current flush schedule; assigning a new value disposes the old one.
        /// </summary>
        private SerialDisposable _metaDisposer = new SerialDisposable();

        private class MetaHost
        {

            public MetaHost() { }

        }

        public ERecFileFormats FileFormat { get; private set; }

        public string DestinationFile { get; private set; }

        /// <summary>
        /// Whole mebibytes, truncated, so a 5.9 MiB file reports 5; returns 0 when no file exists
        /// at the path.
        /// </summary>
        public int DestinationFileSize => GetDestinationSize(DestinationFile);

        public DateTime CurrentRecordingStart => _startTime;

        /// <summary>
        /// Starts at 1, so until SetVideoFps is called the buffer helpers return frame counts as
        /// seconds.
        /// </summary>
        private double _videoFps = 1;

        public RecordingJob(IScheduler ctx, PlayFlowData data)
        {
            _ctx = ctx;
            _flow = data;
        }

        public int GetDestinationSize(string dest)
        {
            if (!File.Exists(dest))
                return 0;

            return (int) (new FileInfo(dest).Length / (1024 * 1024));
        }

        public void SetVideoFps(double videoFps)
        {
            _videoFps = videoFps;
        }

        public void InitEncoder(int bitrate, int fps, ERecFileFormats format, ERecStatuses status)
        {
            // Without a play flow there is no encoder to configure, so the format is left
            // unchanged too.
            if (_flow == null)
                return;

            FileFormat = format;

            var parameters = GetEncodingParameters();
            parameters.bitrate = bitrate;

            // ratio is fps relative to the source rate, so frames comes out near _videoFps. For
            // example, fps 8 with video fps 16 gives ratio 0.5 and 8 / 0.5 = 16 frames, which the
            // buffer helpers turn back into 1 second before and after an event.
            var ratio = fps / _videoFps;
            parameters.fps = fps;
            var frames = (int)(fps / ratio);
            // Clamped so each buffer holds at least one frame.
            frames = frames < 1 ? 1 : frames;

            parameters.framesBufferBefore = frames;
            parameters.framesBufferAfter = frames;

            // Mode 1 applies only to permanent status; StopRecording sets it back to 0.
            parameters.recordingMode = status == ERecStatuses.Permanent ? 1 : 0;

            SetEncodingParameters(parameters);
        }        

        public void StopRecording()
        {
            try
            {
                // Cancels the periodic or one-shot flush; AnalyticsModels is kept here and reset
                // by the next StartRecording.
                _metaDisposer.Disposable = null;
                Metadata.Clear();

                var parameters = GetEncodingParameters();
                parameters.recordingMode = 0;
                SetEncodingParameters(parameters);
                RemoveVideoDestinationLocation();
            }
            catch (Exception ex)
            {
                LoggerEx.Log(ex);
            }
        }

        internal void FlashRecording()
        {
            // The duration runs from the current start, which WriteEvent may have backdated.
            var recDur = DateTime.UtcNow - CurrentRecordingStart;
            FlashRecording(recDur);
        }

        private void FlashRecording(TimeSpan recDur)
        {
            try
            {
                // Both files sit next to the video, named by appending an extension to
                // DestinationFile.
                var fileMetadata = DestinationFile + ".meta";
                var fileMdata = DestinationFile + ".bin";

                var meta = ArchiveMetadataFactory.Create(_startTime, Metadata, AnalyticsModels);
                // Truncated to whole seconds.
                var duration = (int) recDur.TotalSeconds;
                SerializationEx.Serialize(new RecordingMetadata
                    {
                        StartTime = _startTime,
                        Duration = duration
                    },
                    fileMetadata);
                SerializationEx.BinarySerialize(meta, fileMdata);
            }
            catch (Exception)
            {
                //best effort
            }

        }

        public void CollectMetadata(VAMetadata meta)
        {
            var recDur = DateTime.UtcNow - _startTime;

            try
            {
                Metadata[recDur.TotalMilliseconds] = meta;
            }
            catch (Exception ex)
            {
                LoggerEx.Log(ex); //costs nothing
            }
        }
        
        public Result WriteEvent(string file)
        {
            // Declared outside the try so the catch can log the buffer value.
            var buffer = 0d;

            try
            {
                DestinationFile = file;
                // Both buffers are encoder frame counts divided by _videoFps, giving seconds.
                buffer = GetSingleEventBufferAfter();
                var bufferBefore = GetSingleEventBufferBefore();

                if (double.IsNaN(buffer))
                {
                    return InvalidBufferResult;
                }

                // Backdates the start so metadata offsets and the written duration cover the
                // frames already buffered before the event.
                _startTime = DateTime.UtcNow - TimeSpan.FromSeconds(bufferBefore);

                var result = _flow.StartEventRecording(file);

                // On any other result nothing is trimmed or scheduled, and the code is returned as
                // is.
                if (result == Result.RESULT_OK)
                {
                    var actualDuration = DateTime.UtcNow - _startTime;

                    // Removes the entries from the first key at or above the time elapsed since
                    // the backdated start onward. Entries are ordered by key first, since the
                    // dictionary does not keep insertion order once entries have been removed.
                    Metadata.OrderBy(i => i.Key)
                        .SkipWhile(i => i.Key < actualDuration.TotalMilliseconds)
                        .Select(i => i.Key)
                        .ToArray()
                        .ForEach(k =>
                        {
                            Metadata.Remove(k);
                        },
                            e => LoggerEx.Log(e));

                    _metaDisposer.Disposable = null;
                    // Schedules one flush after the post-event buffer that covers pre plus post
                    // buffer; with 1 s each, it fires after 1 s and records 2 s.
                    _metaDisposer.Disposable = SchedulerEx.Schedule(_ctx, TimeSpan.FromSeconds(buffer), () =>
                    {
                        FlashRecording(TimeSpan.FromSeconds(bufferBefore + buffer));
                    }
                    , e => LoggerEx.Log(e));
                }

                return result;
            }
            catch (Exception ex)
            {
                var message = $"buffer = {buffer}";
                LoggerEx.Log(ex, message);
            }

            // Reached only when an exception was caught.
            return Result.RESULT_UNKNOWN_ERROR;
        }

        /// <summary>
        /// Scans for the terminating zero byte, then decodes the bytes before it as UTF-8; a null
        /// pointer or an empty string gives an empty string.
        /// </summary>
        private static string PtrToStringUtf8(IntPtr ptr) // ptr is nul-terminated
        {
            if (ptr == IntPtr.Zero)
                return "";
            int len = 0;
            while (Marshal.ReadByte(ptr, len) != 0) len++;
            if (len == 0)
                return "";
            byte[] array = new byte[len];
            Marshal.Copy(ptr, array, 0, len);
            return System.Text.Encoding.UTF8.GetString(array);
        }

        public void StartRecording(string file)
        {
            Metadata.Clear();
            // The start time is reset before RefreshAnalyticsModel runs, so the carried-over model
            // is keyed near offset zero.
            _startTime = DateTime.UtcNow;
            SetVideoDestinationLocation(file);
            RefreshAnalyticsModel();
            _metaDisposer.Disposable = null;
            // StartWith flushes at once, then every five seconds; the timer ticks off the
            // scheduler and each tick is moved onto _ctx.
            _metaDisposer.Disposable = Observable.Interval(TimeSpan.FromSeconds(5))
                .StartWith(0L)
                .ObserveOnSafe(_ctx)
                .Subscribe(_ => FlashRecording(), e => LoggerEx.Log(e));
        }

        private double GetSingleEventBufferAfter()
        {
            var frames = GetEncodingParameters().framesBufferAfter;

            // With 16 frames at 16 fps this is 1 second; 0 frames at 0 fps gives NaN, which
            // WriteEvent rejects.
            return frames / _videoFps;
        }

        private double GetSingleEventBufferBefore()
        {
            var frames = GetEncodingParameters().framesBufferBefore;

            return frames / _videoFps;
        }

        private encoding_parameters GetEncodingParameters()
        {
            var parameters = new encoding_parameters();

            try
            {
                // If the native call throws, the error is logged and a default-constructed struct
                // is returned, so callers carry on with its default field values.
                parameters = _flow.GetEncodingParameters();
            }
            catch (Exception e)
            {
                LoggerEx.Log(e, $"{Environment.NewLine}Thread: {System.Threading.Thread.CurrentThread.ManagedThreadId}");
            }

            return parameters;
        }


        private void SetEncodingParameters(encoding_parameters encodingParameters)
        {
            try
            {
                // Passed by ref to the native side; failures are logged only at debug level and
                // never reach callers.
                _flow.SetEncodingParameters(ref encodingParameters);
            }
            catch (Exception e)
            {
                LoggerEx.LogDebug(e, $"{Environment.NewLine}Thread: {System.Threading.Thread.CurrentThread.ManagedThreadId}");
            }

        }

        private void RemoveVideoDestinationLocation()
        {
            // Cleared before the native call, so DestinationFile is null even if removal throws.
            DestinationFile = null;

            try
            {
                _flow.RemoveVideoDestination();
            }
            catch (Exception e)
            {
                LoggerEx.LogDebug1(e, $"{Environment.NewLine}Thread: {System.Threading.Thread.CurrentThread.ManagedThreadId}");
            }
        }

        private void SetVideoDestinationLocation(string location)
        {
            try
            {
                // DestinationFile is set only after the native call succeeds; on failure it stays
                // null.
                DestinationFile = null;
                _flow.AddVideoDestinationLocation(location);
                DestinationFile = location;
            }
            catch (Exception e)
            {
                LoggerEx.LogDebug1(e, $"{Environment.NewLine}Thread: {System.Threading.Thread.CurrentThread.ManagedThreadId}");
            }
        }

        internal void UpdateAnalyticsModel(AnalyticsModel model)
        {
            var recDur = DateTime.UtcNow - _startTime;

            try
            {
                _lastModel = model;
                // Keyed like Metadata, by milliseconds since _startTime.
                AnalyticsModels[recDur.TotalMilliseconds] = model;
            }
            catch (Exception ex)
            {
                LoggerEx.Log(ex); //costs nothing
            }

        }

        private void RefreshAnalyticsModel()
        {
            try
            {
                // Clears the history, then UpdateAnalyticsModel reinserts the last known model at
                // the current offset; before any model arrives this stores null.
                AnalyticsModels.Clear();
            }
            catch (Exception ex)
            {
                LoggerEx.Log(ex); //costs nothing
            }

            UpdateAnalyticsModel(_lastModel);
        }
    }
}
