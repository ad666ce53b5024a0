/*
 * Defines a channel's configuration in two shapes and converts between them. CoreChannelConfig is
 * the XML form, with every field nested in a single Config0 element. CoreChannelConfigModel is the
 * immutable form that the manager edits by building new instances. CoreChannelConfigEx maps one
 * form to the other: it calls the playback and analytics converters, renames Data to Permissions
 * and inverts NotConfigured into Configured.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Core.Configs.PlayBack;
using UtilsCommon;

namespace Ixnotro.Core.Configs
{
   
    [XmlRoot(Namespace = "http://vendor.example/ixnotro/s60development-3.3.8-sp/Core.Config.Xml", ElementName="CoreChannelConfig")]
    public class CoreChannelConfig
    {
        public CoreChannelConfig()
        {
           
        }

        /// <summary>
        /// Serialized as an element named Config0 rather than under the property name.
        /// </summary>
        [XmlElement("Config0")] 
        public Config Conf0 { set; get; } = null!;


        /// <summary>
        /// Expects notConfigured already inverted and data to carry the permissions; the model-side
        /// Convert passes !Configured and Permissions here.
        /// </summary>
        public static CoreChannelConfig Create(DateTime createTime, string id, string name, CameraTypes cameraTypes,
            bool online, PlaybackConfig playback, AnalyticsConfig analytics, int data, bool noRestart, bool notConfigured, bool histogramDisabled)
        {
            return new CoreChannelConfig
            {
                Conf0 = new Config
                {
                    Id = id,
                    Name = name,
                    Playback = playback,
                    Online = online,
                    Analytics = analytics,
                    CameraTypes = cameraTypes,
                    CreateTime = createTime,
                    Data = data,
                    NoRestart = noRestart,
                    NotConfigured = notConfigured,
                    HistogramDisabled = histogramDisabled
                    
                }

            };
        }

        /// <summary>
        /// Unwraps the Config0 element, and Convert reads every field through it.
        /// </summary>
        internal static Config GetValid(CoreChannelConfig conf)
        {
            return conf.Conf0;
        }

        public class Config
        {
            public bool HistogramDisabled { get; set; }

            public bool NotConfigured { get; set; }
           
            public DateTime CreateTime { get; set; }

            public string Id { get; set; }

            /// <summary>
            /// XmlSerializer leaves a property at its initial value when the element is missing, so
            /// a file without Name yields this name.
            /// </summary>
            public string Name { get; set; } = "VideoDevice";

            public CameraTypes CameraTypes { get; set; }

            public bool Online { get; set; }
            
            /// <summary>
            /// Carries the model's Permissions value.
            /// </summary>
            public int Data { get; set; }

            public bool NoRestart { get; set; }

            public PlaybackConfig Playback { get; set; } = null!;

            public AnalyticsConfig Analytics { get; set; } = null!;
        }

        
    }

    /// <summary>
    /// Each property is set once in the constructor, so any change means constructing a new
    /// instance, as SetPlayback and the manager's setters do.
    /// </summary>
    public class CoreChannelConfigModel : ICoreChannelConfigModel
    {

        public bool HistogramDisabled { get; }

        public bool Configured { get; }

        public DateTime CreateTime { get; }
        public Id<ICoreChannelConfigModel> Id { get; }

        public string Name { get; }

        public CameraTypes CameraTypes { get; }

        public bool Online { get; }

        public int Permissions { get; }

        public bool NoRestart { get; }

        public PlaybackConfigModel Playback { get; }

        public AnalyticsConfigModel Analytics { get; }

        public CoreChannelConfigModel(string id, string name, DateTime createTime, CameraTypes cameraTypes,
            PlaybackConfigModel playback, AnalyticsConfigModel analytics, bool online, int permissions, bool noRestart, bool configured, bool histogramDisabled)
        {
            HistogramDisabled = histogramDisabled;
            Configured = configured;
            CreateTime = createTime;
            // The string id is wrapped here and read back through Id.Value whenever the model is
            // converted or copied.
            Id = Id<ICoreChannelConfigModel>.NewId(id);
            CameraTypes = cameraTypes;
            Name = name;
            Playback = playback;
            Analytics = analytics;
            Online = online;
            Permissions = permissions;
            NoRestart = noRestart;
        }

        #region == and !=
        public static bool operator ==(CoreChannelConfigModel m1, CoreChannelConfigModel m2)
        {
            return Equals(m1, m2);
        }
        public static bool operator !=(CoreChannelConfigModel m1, CoreChannelConfigModel m2)
        {
            return !Equals(m1, m2);
        }
        #endregion== and !=

        public override bool Equals(object obj)
        {
            return obj is CoreChannelConfigModel model && Equals(this, model);
        }

        /// <summary>
        /// Hashes the same eight fields that Equals compares, so equal models hash alike;
        /// CreateTime, Playback and Analytics play no part in either.
        /// </summary>
        public override int GetHashCode()
        {
            return Tuple.Create(Id, Name,  CameraTypes, Online, Permissions, NoRestart, Configured, HistogramDisabled).GetHashCode();
             
        }

        /// <summary>
        /// Two nulls give true through ReferenceEquals and a single null gives false. Two models
        /// that differ only in CreateTime, Playback or Analytics compare equal.
        /// </summary>
        static bool Equals(CoreChannelConfigModel m1, CoreChannelConfigModel m2)
        {
            if (ReferenceEquals(m1, m2))
            {
                return true;
            }

            if (m1 is null)
            {
                return false;
            }

            if (m2 is null)
            {
                return false;
            }

            return m1.HistogramDisabled == m2.HistogramDisabled && m1.Configured == m2.Configured && m1.Id == m2.Id && m1.Online == m2.Online && m1.Name == m2.Name && m1.CameraTypes == m2.CameraTypes && m1.Permissions == m2.Permissions && m1.NoRestart == m2.NoRestart;
        }

    }

    public static class CoreChannelConfigEx
    {
        /// <summary>
        /// Copies every field except Playback into a new model.
        /// </summary>
        public static CoreChannelConfigModel SetPlayback(this CoreChannelConfigModel dev, PlaybackConfigModel playback)
        {
            return new CoreChannelConfigModel(dev.Id.Value, dev.Name, dev.CreateTime, dev.CameraTypes, 
                playback, dev.Analytics, dev.Online, dev.Permissions, dev.NoRestart, dev.Configured, dev.HistogramDisabled);

            


        }

       

        /// <summary>
        /// For example, XML with NotConfigured true and Data 5 becomes a model with Configured
        /// false and Permissions 5.
        /// </summary>
        public static CoreChannelConfigModel Convert(this CoreChannelConfig dev)
        {
            var conf = CoreChannelConfig.GetValid(dev);
            return new CoreChannelConfigModel(conf.Id, conf.Name, conf.CreateTime, conf.CameraTypes,
                conf.Playback.Convert(), conf.Analytics.Convert(), conf.Online, conf.Data, conf.NoRestart,!conf.NotConfigured, conf.HistogramDisabled);



        }

        /// <summary>
        /// Reverses that mapping: Configured true is written as NotConfigured false, and
        /// Permissions is written as Data.
        /// </summary>
        public static CoreChannelConfig Convert(this CoreChannelConfigModel dev)
        {

            var res = CoreChannelConfig.Create(dev.CreateTime, dev.Id.Value, dev.Name, dev.CameraTypes, dev.Online, 
                dev.Playback.Convert(), dev.Analytics.Convert(), dev.Permissions, dev.NoRestart, !dev.Configured, dev.HistogramDisabled);

            return res;
        }

       

    }
}
