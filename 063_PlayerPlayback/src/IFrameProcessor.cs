/*
 * Consumes one frame given as a native pointer; errors go to the callback.
 */
using Player.Interfaces;
using System;

using CtxOut = System.IntPtr;

namespace Player.Playback
{
    public interface IFrameProcessor
    {
        bool NewFrame(CtxOut frame, Action<Exception> onErr);
    }
}
