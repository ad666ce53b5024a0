/*
 * Owns a native main-manager handle created through the given library object, and on disposal
 * releases the handle and then the library, logging any failure.
 */
using System;
using Ffmpeg;
using Loggers;
using UtilsDisposables;

namespace Player.Pipe.PlayerPipes
{
    class PlayFlowData : DisposableBase
    {
        public PlayflowDll Dll { get; }
        public IntPtr Handle { get; }

        public PlayFlowData(PlayflowDll dll) : base(null)
        {
            Dll = dll;
            Handle = dll.MainManager_Create();
        }

        protected override void Dispose(bool disposing)
        {
            if(!disposing)
                return;

            // Destroy goes through the library, so it must run before the library is disposed.
            Dll?.MainManager_Destroy(Handle);
            if(Dll != null)
                DisposablesEx.Dispose(Dll, e => e.Log());
        }
    }
}
