/*
 * Trackmap settings in two forms, a mutable TrackmapConfig for the stored config and an immutable
 * TrackmapConfigModel with value equality. Internal Convert extensions copy the three fields
 * between them: the save flag, the reset flag and the save interval in hours.
 */
using System;

namespace Ixnotro.Storage.Configs
{
    public class TrackmapConfig
    {
        public bool SaveTrackmap { get; set; }
        public bool ResetTrackmap { get; set; }
        public int SaveTrackmapFileIntervalHours { get; set; }
    }

    /// <summary>
    /// Immutable trackmap settings. All three values are set only in the constructor.
    /// </summary>
    public class TrackmapConfigModel
    {
        public bool SaveTrackmap { get; }
        public bool ResetTrackmap { get; }
        public int SaveTrackmapFileIntervalHours { get; }

        /// <summary>
        /// The arguments are the save flag, the reset flag and the save interval in hours, the
        /// order the Convert below passes them in.
        /// </summary>
        public TrackmapConfigModel(bool saveTrackmap,
                                   bool resetTrackmap,
                                   int saveTrackmapFileIntervalHours)
        {
            SaveTrackmap = saveTrackmap;
            ResetTrackmap = resetTrackmap;
            SaveTrackmapFileIntervalHours = saveTrackmapFileIntervalHours;
        }

        /// <summary>
        /// Goes to the private static Equals, which handles null on either side.
        /// </summary>
        public static bool operator == (TrackmapConfigModel m1, TrackmapConfigModel m2)
        {
            return Equals(m1, m2);
        }
        
        public static bool operator != (TrackmapConfigModel m1, TrackmapConfigModel m2)
        {
            return !Equals(m1, m2);
        }
        
        /// <summary>
        /// Any object that is not a TrackmapConfigModel, null included, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is TrackmapConfigModel && Equals(this, (TrackmapConfigModel)obj);
        }
        
        /// <summary>
        /// Hashes the same three fields that Equals compares, so equal models give the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Tuple.Create(SaveTrackmap, ResetTrackmap, SaveTrackmapFileIntervalHours).GetHashCode();
        }
        
        /// <summary>
        /// The same reference, or two nulls, is equal and a single null is unequal. Otherwise all
        /// three fields must match.
        /// </summary>
        private static bool Equals(TrackmapConfigModel m1, TrackmapConfigModel m2)
        {
            if (ReferenceEquals(m1, m2))
                return true;

            if (ReferenceEquals(m1, null))
                return false;

            if (ReferenceEquals(m2, null))
                return false;

            return m1.SaveTrackmap == m2.SaveTrackmap &&
                   m1.ResetTrackmap == m2.ResetTrackmap &&
                   m1.SaveTrackmapFileIntervalHours == m2.SaveTrackmapFileIntervalHours;
        }
    }

    public static class TrackmapConfigEx
    {
        /// <summary>
        /// Copies the stored form into a new model, field for field.
        /// </summary>
        internal static TrackmapConfigModel Convert(this TrackmapConfig dev)
        {
            return new TrackmapConfigModel(dev.SaveTrackmap,
                                           dev.ResetTrackmap,
                                           dev.SaveTrackmapFileIntervalHours);
        }

        /// <summary>
        /// Builds a new stored object from the model, so changes to it do not touch the model.
        /// </summary>
        internal static TrackmapConfig Convert(this TrackmapConfigModel dev)
        {
            return new TrackmapConfig
                   {
                       SaveTrackmap = dev.SaveTrackmap,
                       ResetTrackmap = dev.ResetTrackmap,
                       SaveTrackmapFileIntervalHours = dev.SaveTrackmapFileIntervalHours
                   };
        }
    }
}
