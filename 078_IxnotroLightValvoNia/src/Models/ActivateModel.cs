/*
 * Data contracts for the activation server's JSON. LiRequest carries credentials and brand id out,
 * and LiResponse brings back a numeric status code, a reason text and the user. ActivateModelEx
 * maps an ActivateModel to a request.
 */
using ValvoNia.Interfaces.Types;
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Light.ValvoNia.Models
{
    [Serializable]
    [DataContract]
    class LiRequest
    {
        [DataMember]
        internal string username;
        [DataMember]
        internal string password;

        [DataMember]
        internal int brand_id;
    }

    static class ActivateModelEx
    {
        public static LiRequest Convert(this ActivateModel model)
        {
            return new LiRequest()
            {
                username = model.Name,
                password = model.Password
            };
        }
    }

    [Serializable]
    [DataContract]
    class LiResponse
    {
        [DataMember]
        internal int code;

        [DataMember]
        internal string reason;

        [DataMember]
        internal LiUserResponse user;
    }
}
