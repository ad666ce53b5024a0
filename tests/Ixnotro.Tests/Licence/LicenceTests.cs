using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Configs;
using Ixnotro.Light.ValvoNia;
using Ixnotro.Service.Proxy;
using Ixnotro.Tests.Foundation;
using ValvoNia.Interfaces;
using ValvoNia.Interfaces.Types;
using Xunit;

namespace Ixnotro.Tests.Licence
{
    public class LicenceTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        [Fact]
        public void WithoutLicenceServiceAndClientSeeNotLoggedAndRefusedActivationChangesNothing()
        {
            EnvironmentConfig.InitConfig(TestDirs.New());
            const int brandId = 9171;
            using var service = new LicenseServiceManager(brandId);
            Assert.Equal(LicenseLightStates.NotLogged, service.ObserveLicenseState.FirstAsync().Timeout(Wait).Wait().LicenseLightState);

            using var proxy = new LicenseManagerProxy(new EventLoopScheduler(), brandId);
            var states = proxy.ObserveLicenseState.Replay();
            using var connect = states.Connect();
            proxy.RequestInit();
            var client = states.FirstAsync().Timeout(Wait).Wait();
            Assert.Equal(LicenseLightStates.NotLogged, client.LicenseLightState);
            Assert.False(client.Logged);

            using var server = new ActivationServer.Refusing(TestDirs.FreePort());
            var answer = new ActivationUtils(server.Uri + "/activate", brandId, false)
                .ActivateFromServer(new ActivateModel("a@example.org", "pw")).Timeout(Wait).Wait();
            Assert.Equal(StatusCodes.userNotExists, answer.Key);
            Assert.Null(answer.Value);
            Assert.Equal(LicenseLightStates.NotLogged, service.ObserveLicenseState.FirstAsync().Wait().LicenseLightState);

            proxy.RemoveLicense();
            Assert.Equal(LicenseLightStates.NotLogged, states.Skip(1).FirstAsync().Timeout(Wait).Wait().LicenseLightState);
        }
    }
}
