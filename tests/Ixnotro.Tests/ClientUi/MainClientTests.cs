using System;
using System.Collections.Generic;
using System.Linq;
using DravoDor.Configs;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.Utils;
using DravoDor.Windows.ViewModels;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using UtilsCommon;
using Xunit;

namespace Ixnotro.Tests.ClientUi
{
    public class MainClientTests
    {
        [Fact]
        public void UiPasswordRightWrongAndNone()
        {
            var vm = new EnterPasswordViewModel();
            var hits = 0;
            using var sub = vm.Start("1234".GetPhpCRC()).Subscribe(_ => hits++);

            vm.Password = "12345";
            vm.EnterCommand.Execute(null);
            Assert.Equal(0, hits);
            Assert.True(vm.WrongPassword);
            Assert.Equal("", vm.Password);

            vm.Password = "1234";
            vm.EnterCommand.Execute(null);
            Assert.Equal(1, hits);
            Assert.False(vm.WrongPassword);

            var none = new EnterPasswordViewModel();
            var passed = false;
            using var sub2 = none.Start(0u).Subscribe(_ => passed = true);
            none.EnterCommand.Execute(null);
            Assert.True(passed);
        }

        private class PanelConfigRecorder : IVideoPanelConfigManager
        {
            public VideoLayouts Layout;
            public (int cols, int rows) Custom;
            public UiChannelConfigModel[] Panels;
            public IObservable<ConfigsPair<VideoPanelConfigModel>> ObserveConfig => null;
            public void SetCustomSettings(int customColums, int customRows, UiChannelConfigModel[] panels) { Custom = (customColums, customRows); Panels = panels; }
            public void SetDefaultSettings(VideoLayouts layout, UiChannelConfigModel[] panels) { Layout = layout; Panels = panels; }
            public void SetVideoPanelType(VideoLayoutsTypes vptype) { }
            public void SwapCustomChannels(Id<ICoreChannelConfigModel> chan1, Id<ICoreChannelConfigModel> chan2) { }
            public void SwapDefaultChannels(Id<ICoreChannelConfigModel> chan1, Id<ICoreChannelConfigModel> chan2) { }
            public void RemoveChannel(Id<ICoreChannelConfigModel> id) { }
            public void RemoveChannels(Id<ICoreChannelConfigModel>[] id) { }
            public string Cells => string.Join(" ", Panels.Select(p => $"{p.CoreChannelId}({p.PositionX},{p.PositionY})"));
        }

        private static UiChannelConfigModel Chan(string id, double x = 0, double y = 0) => new UiChannelConfigModel(new Id<ICoreChannelConfigModel>(id), DateTime.UtcNow, x, y);

        [Fact]
        public void PresetLayoutGrowsToFitChannelsAndDropsTakeFreeCells()
        {
            var rec = new PanelConfigRecorder();
            var preset = new DefaultLayoutMapper(rec);

            preset.UpdatePanels(preset.GetForLayout(VideoLayouts.l2_2), new[] { "a", "b", "c", "d", "e" }.Select(i => Chan(i)).ToArray());
            Assert.Equal(VideoLayouts.l3_2, rec.Layout);
            Assert.Equal("a(0,0) b(1,0) c(2,0) d(0,1) e(1,1)", rec.Cells);

            var custom = new CustomLayoutMapper(rec);
            var cfg = new VideoPanelConfigModel(VideoLayoutsTypes.Custom, VideoLayouts.l2_1, 3, 2, null, new[] { Chan("a"), Chan("b", 2, 1), Chan("z", 4, 0) });
            custom.UpdateLayout(cfg);
            Assert.Equal((3, 2), rec.Custom);
            Assert.Equal("a(0,0) b(2,1)", rec.Cells);

            custom.AddPanel(new DropOnGridData("c"), new[] { Chan("a"), Chan("b", 2, 1) }, custom.GetLayoutInfo(cfg));
            Assert.Contains("c(1,0)", rec.Cells);
        }
    }
}
