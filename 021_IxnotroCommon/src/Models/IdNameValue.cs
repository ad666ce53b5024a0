/*
 * Serializable pair of a Guid id and a name, with a parameterless constructor for serializers.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class IdNameValue
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        public IdNameValue()
        {
        }
    }
}
