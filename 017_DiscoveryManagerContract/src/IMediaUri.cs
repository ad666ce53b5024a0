/*
 * Describes a stream address together with its timeout and invalidation flags.
 */
namespace DiscoveryManagerContract
{
    using System;

    public interface IMediaUri
    {
        string Uri { get; }

        bool InvalidAfterConnect { get; }

        bool InvalidAfterReboot { get; }

        TimeSpan Timeout { get; }
    }
}
