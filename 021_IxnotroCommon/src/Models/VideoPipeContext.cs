/*
 * Data-contract message describing a video context: its context type, two long values named Hwnd
 * and Owner, and an array of menu items.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract,Serializable]
    public class VideoPipeContext
    {
        [DataMember]
        public VideoContextType ContextType { get; set; }
    
        [DataMember]
        public long Hwnd { get; set; }

        [DataMember]
        public long Owner { get; set; }

        [DataMember]
        public MenuItemModel[] Items { get; set; }

        public VideoPipeContext()
        {
            
        }

        /// <summary>
        /// owner is the last argument, after items, though Owner is declared before Items.
        /// </summary>
        public VideoPipeContext(VideoContextType contextType, long hwnd, MenuItemModel[] items,long owner)
        {
            ContextType = contextType;
            Hwnd = hwnd;
            Owner = owner;
            Items = items;
        }
    }
}
