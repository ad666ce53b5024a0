using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Types;
using Ixnotro.Core.Ui.Settings.ViewModels;
using Ixnotro.Light.ValvoNia.Ui.LicenseDialog.ViewModels;
using ValvoNia.Interfaces;
using ValvoNia.Interfaces.Types;
using Xunit;
using VmResult = Ixnotro.Light.ValvoNia.Ui.Results.LicenseDialogViewModel.Result;

namespace Ixnotro.Tests.ClientUi
{
    public class SettingsDialogTests
    {
        [Fact]
        public void LicenceDialogActivationGivesTheAccountAndSignOutItsEmail()
        {
            var vm = new LicenseDialogViewModel();
            var licence = new BehaviorSubject<LightLicense>(new LightLicense(null, null, null, LicenseLightStates.NotLogged));
            var got = new List<VmResult>();
            using var sub = vm.Start(licence).Subscribe(got.Add);
            Assert.False(vm.IsLogged);

            vm.Email = "user@example.com";
            vm.Password = "pw";
            vm.ActivateCommand.Execute(null);
            var model = got.Single().Match(_ => null, _ => null, m => m, _ => null);
            Assert.Equal("user@example.com", model.Name);
            Assert.Equal("pw", model.Password);

            licence.OnNext(new LightLicense("id", "User", "user@example.com", LicenseLightStates.Active));
            Assert.True(vm.IsLogged);
            vm.LogoutCommand.Execute(null);
            Assert.Equal("user@example.com", got.Last().Match(_ => null, e => e, _ => null, _ => null));
        }

        [Fact]
        public void GlobalSettingsChangeOnlyTheUnits()
        {
            InlineContext.Run(() =>
            {
                var vm = new GlobalSettingsViewModel();
                var conf = new GlobalConfigIpc("Loc", DateTime.UtcNow, "1.0", 5, 7, false, false);
                using var sub = vm.Start(Observable.Return(conf)).Subscribe();
                Assert.False(vm.UseMetric);

                vm.SelectKmHCommand.Execute(null);
                var result = vm.GetResults();
                Assert.True(result.UseMetricUnits);
                Assert.Equal("Loc", result.LocationName);
                Assert.Equal(7u, result.Perm);

                vm.SelectMlHCommand.Execute(null);
                Assert.False(vm.GetResults().UseMetricUnits);
            });
        }
    }
}
