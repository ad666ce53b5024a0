/*
 * Stores messages as encrypted files in one directory and rebuilds them later. Serialize converts
 * a Message to a MessageModel chosen by its runtime type, serializes and AES-encrypts it, and
 * writes it as <Id>.mst. Restore reads every .mst file, then decrypts, deserializes and converts
 * it back. It deletes any file that fails these steps or whose stored Id does not match its file
 * name. Remove deletes one file by Id. Only heat map, histogram and analytics events messages have
 * converters in both directions; the other listed message types convert to null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixnotro.Communication.Models;
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils;
using UtilsDisposables;
using Logger = Loggers.LoggerEx;
using UtilsCommon;

namespace Ixnotro.Communication.Messages.Cache
{
    public class MessageCache
    {
        /// <summary>
        /// Serialize and Remove both build cache file names from this suffix, and Restore matches
        /// files on it.
        /// </summary>
        private const string Ext = ".mst";

        /// <summary>
        /// Every exception is logged together with the message's ApiAddress and then swallowed, so
        /// the caller cannot tell whether the write succeeded.
        /// </summary>
        public static void Serialize(string path, Message msg)
        {
            try
            {
                var file = path + "\\" + msg.Id + Ext;
                var model = ConvertMessageDynamic(msg);
                // A null model, from a type whose converter returns null, still writes a file:
                // WriteAllText with null content creates an empty one.
                File.WriteAllText(file, model == null ? null : SerializationEx.Serialize(model).EncryptAes());
            }
            catch(Exception e)
            {
                Logger.Log("ERROR message address: " + msg.ApiAddress);
                Logger.Log(e);
            }
        }

        /// <summary>
        /// Returns null and deletes the file when reading, decrypting, deserializing or converting
        /// fails, or when the stored Id does not match the file name. Restore drops those nulls.
        /// </summary>
        private static Message Deserialize(FileInfo file)
        {
            try
            {
                var text = File.ReadAllText(file.FullName);
                Logger.Log(Environment.NewLine + text + Environment.NewLine);
                var model = text.DecryptAesSafe()?.DeserializeSafe<MessageModel>();
                // TrimEnd strips any trailing run of the characters '.', 'm', 's' and 't', not the
                // exact suffix: "42.mst" becomes "42". A null model has a null Id, which never
                // equals the trimmed name, so unreadable content also ends up here.
                if (model?.Id != file.Name.TrimEnd(Ext.ToArray()))
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception e)
                    {
                        Logger.Log(e);
                    }
                    return null;
                }
                return ConvertModelDynamic(model);
            }
            catch (Exception e)
            {
                Logger.Log(e);
                // Unlike the branch above, a failure to delete is ignored here without logging.
                try
                {
                    file.Delete();
                }
                catch { }
            }
            return null;
        }

        internal static Message[] Restore(string path)
        {
            // Only files whose extension is exactly ".mst" are read, using an ordinal,
            // case-sensitive comparison. Each Deserialize call may delete its file, so Restore
            // also prunes bad entries from the directory.
            return Directory.EnumerateFiles(path)
                .Select(i => new FileInfo(i))
                .Where(fi => fi.Extension == Ext)
                .Select(Deserialize, e => Logger.Log(e))
                .Where(i => i != null)
                .ToArray();
        }

        /// <summary>
        /// Builds the same &lt;Id&gt;.mst name as Serialize. File.Delete does not throw for a
        /// missing file; any other error is logged and swallowed.
        /// </summary>
        internal static void Remove(string path, Message item)
        {
            try
            {
                File.Delete(Path.Combine(path, item.Id + Ext));
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }
        }

        /// <summary>
        /// Dynamic dispatch picks the ConvertMessage overload that matches msg's runtime type. A
        /// type with no overload throws at runtime, and Serialize catches and logs that.
        /// </summary>
        private static MessageModel ConvertMessageDynamic(dynamic msg)
        {
            return ConvertMessage(msg);
        }
        /// <summary>
        /// Flattens the events payload into serializable models. Coordinates become an array and
        /// counter entries become Id/Value pairs. Each header becomes a two-element [key, value]
        /// array, which ConvertModel turns back into a dictionary.
        /// </summary>
        private static MessageModel ConvertMessage(MessageAnalyticsEvents msg)
        {
            return new MessageEventsModel()
            {
                Id = msg.Id,
                BaseAddress = msg.BaseAddress,
                Content = msg.Content.events.Select(i => new AnalyticsEventModel
                {
                    channel_id = i.channel_id,
                    metadata = new metacache() { coords = i.meta_data.coords.ToArray()},
                    object_id = i.object_id,
                    event_time = i.event_time,
                    event_type = i.event_type,
                    event_origin = i.event_origin,
                    event_suborigin = i.event_suborigin,
                    record_id = i.record_id,
                    snapshot_id = i.snapshot_id,
                    source_id = i.source_id
                }).ToArray(),
                Counter = msg.Content.counters.Select(i => new StringIntModel
                {
                    Id = i.Key,
                    Value = i.Value
                }).ToArray(),
                Headers = msg.Headers.Select(i => new [] { i.Key, i.Value}).ToList()
            };
        }
        private static MessageModel ConvertMessage(MessageHeatMap msg)
        {
            return new MessageHeatModel
            {
                Id = msg.Id,
                BaseAddress = msg.BaseAddress,
                Content = msg.Content,
                Headers = msg.Headers.Select(i => new[] { i.Key, i.Value }).ToList(),
            };
        }
        private static MessageModel ConvertMessage(MessageHistograms msg)
        {
            return new MessageHistogramModel
            {
                Id = msg.Id,
                BaseAddress = msg.BaseAddress,
                Content = msg.Content,
                Headers = msg.Headers.Select(i => new[] { i.Key, i.Value }).ToList()
            };
        }
        /// <summary>
        /// This overload and the ones after it return null, so these message types are written as
        /// empty files. ConvertModel has no overload for any of them.
        /// </summary>
        private static MessageModel ConvertMessage(MessageSnapshot c)
        {
            return null;
        }
        private static MessageModel ConvertMessage(MessageStoredSnapshot c)
        {
            return null;
        }
        private static MessageModel ConvertMessage(MessageLogs c)
        {
            return null;
        }
        private static MessageModel ConvertMessage(MessageChannelsPayment c)
        {
            return null;
        }
        private static MessageModel ConvertMessage(MessageEventInfos c)
        {
            return null;
        }
        private static MessageModel ConvertMessage(MessageChannelState c)
        {
            return null;
        }
        private static MessageModel ConvertMessage(MessageGetLocationInfos c)
        {
            return null;
        }

        /// <summary>
        /// Dispatches on the runtime type of the deserialized model. Only heat, histogram and
        /// events models have an overload; any other type throws, and Deserialize then deletes the
        /// file.
        /// </summary>
        private static Message ConvertModelDynamic(dynamic msgModel)
        {
            return ConvertModel(msgModel);
        }
        private static Message ConvertModel(MessageHeatModel msgModel)
        {
            // Headers are stored as [key, value] pairs. A null list gives an empty dictionary, and
            // a repeated key makes ToDictionary throw, which sends the file to deletion.
            var dheaders = msgModel.Headers?.ToDictionary(i => i[0], i => i[1]) ??
                           new Dictionary<string, string>();
            return new MessageHeatMap(
                msgModel.Content,
                msgModel.BaseAddress,
                dheaders,
                msgModel.Id);
        }

        private static Message ConvertModel(MessageHistogramModel msgModel)
        {
            var dheaders = msgModel.Headers?.ToDictionary(i => i[0], i => i[1]) ??
                         new Dictionary<string, string>();
            return new MessageHistograms(
                msgModel.Content,
                msgModel.BaseAddress,
                dheaders,
                msgModel.Id);
        }

        private static Message ConvertModel(MessageEventsModel msgModel)
        {
            Dictionary<string, string> dheaders = msgModel.Headers?.ToDictionary(i => i[0], i => i[1]) ??
                         new Dictionary<string, string>();
            // chanId is taken from the first event inside the Select. ToArray runs that projection
            // while req is built, before the MessageAnalyticsEvents constructor reads chanId. With
            // no events, chanId stays null.
            string chanId = null;
            var req = new RequestAnalytics(
                msgModel.Content.Select(i => { if (chanId == null) chanId = i.channel_id; return new RequestAnalyticsEvents(
                    i.channel_id,
                    i.source_id,
                    i.event_type,
                    i.event_origin,
                    i.event_suborigin,
                    i.object_id,
                    i.event_time,
                    i.snapshot_id,
                    i.record_id,
                    i.metadata == null ? null : new MetaData(i.metadata.coords));
                }).ToArray(),
                    msgModel.Counter.Select(i => new StringIntModel(i.Id, i.Value)).ToArray());
            return new MessageAnalyticsEvents(
                chanId,
                req,
                msgModel.BaseAddress,
                dheaders,
                msgModel.Id);
        }
    }
}
