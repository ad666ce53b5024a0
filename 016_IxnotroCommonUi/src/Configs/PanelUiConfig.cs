/*
 * Holds panel layout settings in two forms: a mutable PanelUiConfig with setters and an immutable
 * PanelUiConfigModel. The extension Convert methods copy Size, EventsSize and Collapsed between
 * the two.
 */
namespace Ixnotro.Common.Ui.Configs
{
    public class PanelUiConfig
    {
        /// <summary>
        /// A new instance starts with this EventsSize, Size 0 and Collapsed false.
        /// </summary>
        public double EventsSize { get; set; } = 0.4227;
        public double Size { get; set; }
        public bool Collapsed { get; set; }
    }
    public class PanelUiConfigModel
    {
        public double Size { get;  }
        public double EventsSize { get;  }
        public bool Collapsed { get;  }

        public PanelUiConfigModel(double size, double eventsSize, bool collapsed)
        {
            EventsSize = eventsSize;
            Size = size;
            Collapsed = collapsed;
        }
    }

    public static class PanelUiConfigEx
    {
        /// <summary>
        /// Both conversions copy all three values and share no state with their source.
        /// </summary>
        public static PanelUiConfig Convert(this PanelUiConfigModel dev) =>
           new PanelUiConfig
           {
               EventsSize = dev.EventsSize,
               Size = dev.Size,
               Collapsed = dev.Collapsed
           };

        public static PanelUiConfigModel Convert(this PanelUiConfig dev) =>
            new PanelUiConfigModel(dev.Size, dev.EventsSize, dev.Collapsed);
    }
}
