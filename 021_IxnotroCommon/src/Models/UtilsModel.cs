/*
 * Four small data-contract pairs keyed by a Guid or a string and holding an int or string value;
 * GuidIntPairModel adds an int Type. Each has a parameterless constructor that leaves its members
 * at their defaults, and one that sets every member.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract, Serializable]
    public class GuidIntPairModel
    {
        public GuidIntPairModel()
        {
        }

        /// <summary>
        /// Type comes before value in the arguments, so two int arguments can be swapped silently.
        /// </summary>
        public GuidIntPairModel(Guid id, int type, int value)
        {
            Id = id;
            Value = value;
            Type = type;
        }

        [DataMember] public Guid Id { get; set; }
        [DataMember] public int Type { get; set; }
        [DataMember] public int Value { get; set; }
    }

    [DataContract, Serializable]
    public class GuidIntModel
    {
        public GuidIntModel()
        {
        }

        public GuidIntModel(Guid id, int value)
        {
            Id = id;
            Value = value;
        }
        [DataMember] public Guid Id { get; set; }
        [DataMember] public int Value { get; set; }
    }

    [DataContract, Serializable]
    public class StringStringModel
    {
        public StringStringModel()
        {
        }

        public StringStringModel(string id, string value)
        {
            Id = id;
            Value = value;
        }

        /// <summary>
        /// Both members are strings here, unlike the two Guid-keyed models.
        /// </summary>
        [DataMember] public string Id { get; set; }
        [DataMember] public string Value { get; set; }
    }

    [DataContract, Serializable]
    public class StringIntModel
    {
        public StringIntModel()
        {
        }

        public StringIntModel(string id, int value)
        {
            Id = id;
            Value = value;
        }

        [DataMember] public string Id { get; set; }
        [DataMember] public int Value { get; set; }
    }
}
