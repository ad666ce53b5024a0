/*
 * Small activator classes, each holding one kind of UI action. One opens a channel's settings
 * through the engine, two start a target through the operating system and one does nothing.
 * UIActivator creates one of each from the engine, but only channel settings can be reached
 * through it.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Loggers;
using System;
using System.Diagnostics;
using UtilsCommon;

namespace PanelNotify
{
    internal class CommonSettingsActivator
    {
        public void Activate(int type, string param)
        {
        }
    }

    internal class ChannelSettingsActivator
    {
        private readonly ILorvetiaEngine _engine;

        public ChannelSettingsActivator(ILorvetiaEngine engine)
        {
            _engine = engine;
        }

        public void Activate(Ixnotro.Common.Models.SettingsType type, Id<ICoreChannelConfigModel> chanId)
        {
            // The channel is looked up by id on every call, so it has the same result as calling
            // the engine directly; the first argument is passed as 0 unchanged.
            _engine.GetVideoChannel(chanId).RequestChannelSettings(0, type);
        }
    }

    internal class ExternalLinkActivator
    {
        public void Activate(string param)
        {
            try
            {
                // With UseShellExecute set, FileName may be a URL or a document, which the shell
                // opens with its registered handler rather than as an executable.
                var proc = new Process() { StartInfo = { UseShellExecute = true, FileName = param } };
                proc.Start();
            }
            catch (Exception e)
            {
                // Start failures such as a missing target are logged and swallowed, so the caller
                // never sees an exception.
                e.Log();
            }
        }
    }

    internal class CmdActivator
    {
        public void Activate(string param)
        {
            try
            {
                // Errors are handled as in ExternalLinkActivator: logged and not rethrown.
                System.Diagnostics.Process.Start(param);
            }
            catch (Exception e)
            {
                e.Log();
            }
        }
    }

    /// <summary>
    /// Facade that owns one instance of each activator, all built once in the constructor.
    /// </summary>
    public class UIActivator
    {
        private readonly ChannelSettingsActivator _channelSettings;
        private readonly CommonSettingsActivator _commonSettings;
        private readonly ExternalLinkActivator _linkActivator;
        private readonly CmdActivator _cmdActivator;

        public UIActivator(ILorvetiaEngine engine)
        {
            _channelSettings = new ChannelSettingsActivator(engine);
            _commonSettings = new CommonSettingsActivator();
            _linkActivator = new ExternalLinkActivator();
            _cmdActivator = new CmdActivator();
        }

        public void ActivateChannelSettings(Ixnotro.Common.Models.SettingsType ctype, Id<ICoreChannelConfigModel> chanId)
        {
            _channelSettings.Activate(ctype, chanId);
        }
    }
}
