namespace Ixnotro.Common.Types
{
    /// <summary>
    /// Type tag of a core channel config: channel ids are Id&lt;ICoreChannelConfigModel&gt; and
    /// per-channel records KeyRecord&lt;ICoreChannelConfigModel, T&gt;.
    /// </summary>
    public interface ICoreChannelConfigModel
    {
    }
}
