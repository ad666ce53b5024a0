/*
 * Holds two threshold values, FemailTrashold and MailTrashold, in a mutable stored form and an
 * immutable model with value equality, and converts between the two with internal Convert
 * extensions. Equality and hashing use both values, so equal models hash the same.
 */
using System;

namespace Ixnotro.Storage.Configs
{
    public class GenderConfig
    {
        public double FemailTrashold { get; set; }
        
        public double MailTrashold { get; set; }
    }

    public class GenderConfigModel
    {
        public double FemailTrashold { get; }
        
        public double MailTrashold { get; }

        /// <summary>
        /// The first argument is FemailTrashold and the second MailTrashold, the same order the
        /// Convert below passes them in.
        /// </summary>
        public GenderConfigModel(double femailTrashold, double mailThreshold)
        {
            MailTrashold = mailThreshold;
            FemailTrashold = femailTrashold;
        }

        public static bool operator == (GenderConfigModel m1, GenderConfigModel m2)
        {
            return Equals(m1, m2);
        }
        
        public static bool operator != (GenderConfigModel m1, GenderConfigModel m2)
        {
            return !Equals(m1, m2);
        }
        
        public override bool Equals(object obj)
        {
            return obj is GenderConfigModel && Equals(this, (GenderConfigModel)obj);
        }
        
        /// <summary>
        /// The hash uses the same two values that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return Tuple.Create(MailTrashold, FemailTrashold).GetHashCode();
        }
        
        /// <summary>
        /// The same reference, including two nulls, is equal and a single null is unequal.
        /// Otherwise both doubles must match exactly under ==.
        /// </summary>
        private static bool Equals(GenderConfigModel m1, GenderConfigModel m2)
        {
            if (ReferenceEquals(m1, m2))
                return true;

            if (ReferenceEquals(m1, null))
                return false;

            if (ReferenceEquals(m2, null))
                return false;

            return m1.MailTrashold == m2.MailTrashold && m1.FemailTrashold == m2.FemailTrashold;
        }
    }

    public static class GenderConfigEx
    {
        /// <summary>
        /// Copies both thresholds from the stored form into a new model, field for field.
        /// </summary>
        internal static GenderConfigModel Convert(this GenderConfig dev)
        {
            return new GenderConfigModel(dev.FemailTrashold,
                                         dev.MailTrashold);
        }

        /// <summary>
        /// Builds a new stored object from the model, so later changes to it do not touch the
        /// model.
        /// </summary>
        internal static GenderConfig Convert(this GenderConfigModel dev)
        {
            return new GenderConfig
                   {
                       FemailTrashold = dev.FemailTrashold,
                       MailTrashold = dev.MailTrashold
                   };
        }
    }
}
