/*
 * Serializable menu entry with a Guid id and two strings, NameRes and IconRes. The full
 * constructor takes them in the order id, name, icon. The empty constructor serves serializers.
 */
using System;
using System.Runtime.Serialization;

// ReSharper disable once CheckNamespace
namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class MenuItemModel
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string NameRes { get; set; }

        [DataMember]
        public string IconRes { get; set; }

        public MenuItemModel() { }

        public MenuItemModel(Guid id, string nameRes, string iconRes)
        {
            Id = id;
            IconRes = iconRes;
            NameRes = nameRes;
        }
    }
}
