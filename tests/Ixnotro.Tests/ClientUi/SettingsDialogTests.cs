using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Ixnotro.Common.Types;
using Ixnotro.Core.Ui.Settings.ViewModels;
using Ixnotro.Light.ValvoNia;
using Ixnotro.Light.ValvoNia.Ui.LicenseDialog.ViewModels;
using Ixnotro.Tests.Foundation;
using ValvoNia.Interfaces;
using ValvoNia.Interfaces.Types;
using Xunit;
using VmResult = Ixnotro.Light.ValvoNia.Ui.Results.LicenseDialogViewModel.Result;

namespace Ixnotro.Tests.ClientUi
{
    public class SettingsDialogTests
    {
        private class InlineContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }

        [Fact]
        public void LicenceDialogActivationIsRefusedAndSignOutGivesTheAccount()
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
            using var server = new ActivationServer.Refusing(TestDirs.FreePort());
            var answer = new ActivationUtils(server.Uri + "/activate", 9172, false).ActivateFromServer(model).Timeout(TimeSpan.FromSeconds(20)).Wait();
            Assert.Equal(StatusCodes.userNotExists, answer.Key);
            Assert.Null(answer.Value);

            licence.OnNext(new LightLicense("id", "User", "user@example.com", LicenseLightStates.Active));
            Assert.True(vm.IsLogged);
            vm.LogoutCommand.Execute(null);
            Assert.Equal("user@example.com", got.Last().Match(_ => null, e => e, _ => null, _ => null));
        }

        [Fact]
        public void GlobalSettingsChangeOnlyTheUnits()
        {
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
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
        }
    }
}
