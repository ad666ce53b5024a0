/*
 * Message contract exposing a channel id, a SendAfter time and Clutched().
 */
using System;
using System.Reactive.Subjects;

namespace Ixnotro.Communication.Messages
{
    public interface IChannelMessage
    {
        string ChannelId { get; }
        DateTime SendAfter { get; }

        bool Clutched();
    }
}
