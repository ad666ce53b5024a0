/*
 * UI settings: locale, theme, player type, render frame rate and idle timeout. The properties are
 * get-only, so only the full constructor can set them.
 */
using System;

namespace Ixnotro.Common.Types
{
    [Serializable]
    public class UiConfigIpc
    {
        public IpcLocales Locale { get; }
        public ThemesIpc Theme { get; }
        public PlayerTypeIpc PlayerType { get; }
        public int RenderFps { get; }
        public int IdleTimeout { get; }

        public UiConfigIpc(IpcLocales locs, ThemesIpc thems, PlayerTypeIpc ptype,int renderFps, int idleTimeout)
        {
            Locale = locs;
            Theme = thems;
            PlayerType = ptype;
            RenderFps = renderFps;
            IdleTimeout = idleTimeout;
        }

        /// <summary>
        /// Leaves every property at its type default, for example RenderFps and IdleTimeout at 0,
        /// because get-only properties cannot be set after construction.
        /// </summary>
        public UiConfigIpc()
        {
   
        }
    }
}
