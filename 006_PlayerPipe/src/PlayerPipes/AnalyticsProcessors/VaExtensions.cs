/*
 * Stores extra video analytics settings, currently speed wires, in an XML file named
 * vaextensions.xml inside a config directory. Load returns an empty list when the file is missing
 * or cannot be read, and Save logs failures instead of throwing. Both remember the directory in a
 * static field, which SetSpeedwires relies on, so one of them must run first. SpeedWireExtension
 * maps a speed wire model and its two tripwires to flat serializable fields and back.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Ixnotro.Common.Models;
using Loggers;
using UtilsCommon;

namespace Player.Pipe.PlayerPipes.AnalyticsProcessors
{
    /// <summary>
    /// Listing the derived type lets the XML serializer write and read SpeedWireExtension items
    /// held in a VaExtension array.
    /// </summary>
    [Serializable, DataContract]
    [XmlInclude(typeof(VaExtension)), XmlInclude(typeof(SpeedWireExtension))]
    public class VaExtensions
    {
        private const string _configName = "vaextensions.xml";
        /// <summary>
        /// Shared by all instances and overwritten by each Load or Save call; SetSpeedwires reads
        /// and writes in whichever directory was used last.
        /// </summary>
        private static string _configDir;

        public static VaExtensions Load(string configDir)
        {
            _configDir = configDir;
            var fileName = Path.Combine(configDir, _configName);
            try
            {
                if (File.Exists(fileName))
                {
                    return SerializationEx.Deserialize<VaExtensions>(new FileInfo(fileName));
                }

                // A missing file is not an error: the caller gets an empty, non-null extension
                // array.
                return new VaExtensions { Extensions = new VaExtension[0] };
            }
            catch (Exception e)
            {
                LoggerEx.Log($"Error loading extensions {e}");
                return new VaExtensions { Extensions = new VaExtension[0] };
            }
        }

        public static void Save(string configDir, VaExtensions ex)
        {
            _configDir = configDir;
            var fileName = Path.Combine(configDir, _configName);
            try
            {
                SerializationEx.Serialize(ex, fileName);
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
        }

        internal static VaExtensions SetSpeedwires(AnalyticsModel model)
        {
            var speeds = model.SpeedWires.Select(i => new SpeedWireExtension
            {
                Limit = i.Limit,
                FirstDirection = i.Descriptor.FirstTripWire.Direction,
                SecondDirection = i.Descriptor.SecondTripWire.Direction,
                Distance = i.Distance,

                FirstGuid = i.Descriptor.FirstTripWire.Guid,
                FirstId = i.Descriptor.FirstTripWire.Id,
                SecondGuid = i.Descriptor.SecondTripWire.Guid,
                SecondId = i.Descriptor.SecondTripWire.Id,

                Guid = i.Guid,
                Id = i.Id,
                Name = i.Name,

                FirstPoints = i.Descriptor.FirstTripWire.Points,
                SecondPoints = i.Descriptor.SecondTripWire.Points,
            });

            // Reloads from disk so that extensions of other types already saved are kept; every
            // existing speed wire entry is dropped and replaced by the model's current ones.
            var exts = Load(_configDir);
            exts.Extensions = exts.Extensions.Where(i => i.GetType() != typeof(SpeedWireExtension)).Concat(speeds).ToArray();
            // The saved file and the returned object hold the same merged list.
            Save(_configDir, exts);

            return exts;
        }

        internal SpeedWireExtension[] GetSpeedwires()
        {
            return Extensions.OfType<SpeedWireExtension>().ToArray();
        }

        [DataMember]
        public VaExtension[] Extensions { get; set; }
    }

    /// <summary>
    /// KnownType lets a data contract serializer accept SpeedWireExtension where a VaExtension is
    /// declared.
    /// </summary>
    [Serializable, DataContract]
    [KnownType(typeof(SpeedWireExtension))]
    public abstract class VaExtension
    {
    }

    [Serializable, DataContract]
    public class SpeedWireExtension : VaExtension
    {
        [DataMember]
        public double Limit { get; set; }
        [DataMember]
        public double Distance { get; set; }
        [DataMember]
        public ETripwireDirectionModel FirstDirection { get; set; }
        [DataMember]
        public ETripwireDirectionModel SecondDirection { get; set; }
        [DataMember]
        public Guid Guid { get; set; }
        [DataMember]
        public Int32 Id { get; set; }
        [DataMember]
        public PointModel[] FirstPoints { get; set; }
        [DataMember]
        public PointModel[] SecondPoints { get; set; }
        [DataMember]
        public String Name { get; set; }
        [DataMember]
        public Guid FirstGuid { get; set; }
        [DataMember]
        public Int32 FirstId { get; set; }
        [DataMember]
        public Guid SecondGuid { get; set; }
        [DataMember]
        public Int32 SecondId { get; set; }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to create instances when reading.
        /// </summary>
        public SpeedWireExtension()
        {
        }

        /// <summary>
        /// Copies the speed wire and both of its tripwires' ids, guids, points and directions into
        /// flat fields, the same mapping SetSpeedwires performs inline.
        /// </summary>
        public SpeedWireExtension(SpeedWireModel speed)
        {
            Limit = speed.Limit;
            Distance = speed.Distance;
            FirstDirection = speed.Descriptor.FirstTripWire.Direction;
            SecondDirection = speed.Descriptor.SecondTripWire.Direction;
            Guid = speed.Guid;
            Id = speed.Id;
            FirstPoints = speed.Descriptor.FirstTripWire.Points;
            SecondPoints = speed.Descriptor.SecondTripWire.Points;
            Name = speed.Name;
            FirstGuid = speed.Descriptor.FirstTripWire.Guid;
            FirstId = speed.Descriptor.FirstTripWire.Id;
            SecondGuid = speed.Descriptor.SecondTripWire.Guid;
            SecondId = speed.Descriptor.SecondTripWire.Id;
        }

        public SpeedWireModel ToModel()
        {
            // Each tripwire's descriptor name is derived from the speed wire's Guid, with index 0
            // for the first wire and 1 for the second.
            var tw1 = new TripWireModel(FirstId, FirstGuid, SpeedWireModel.GetDescriptorName(Guid, 0), false, FirstPoints, FirstDirection);
            var tw2 = new TripWireModel(SecondId, SecondGuid, SpeedWireModel.GetDescriptorName(Guid, 1), false, SecondPoints, SecondDirection);
            var descr = new SpeedWireModelDescriptor(tw1, tw2);
            var speedModel = new SpeedWireModel { Descriptor = descr, Distance = Distance, Guid = Guid, Id = Id, Name = Name };
            return speedModel;
        }
    }
}
