using System;
using System.Runtime.Serialization;

namespace Ixnotro.Light.ValvoNia.Models
{
    /// <summary>
    /// Account part of the activation server's answer ("user": {"id": ..., "name": ...}).
    /// </summary>
    [Serializable]
    [DataContract]
    class LiUserResponse
    {
        [DataMember]
        internal long id;

        [DataMember]
        internal string name;

        internal string GetStringId()
        {
            return id.ToString();
        }
    }
}
