using System;
using System.Collections.Generic;
using System.Linq;
using BrandContract;
using Ixnotro.Tests.Foundation;
using Xunit;

namespace Ixnotro.Tests.Common
{
    public class BrandResourcesTests
    {
        // The loader reads ServiceResources.dll beside the program (AppDomain base): run it in a domain based on bin/.
        public class BrandProbe : MarshalByRefObject
        {
            public Dictionary<string, string> Run() => ServiceResourceLoader.InitServiceResources()
                .ResourceDictionary.ToDictionary(k => k.Key, k => k.Value.ToString());
        }

        [Fact]
        public void ServiceResourcesDllGivesBrandAndAddresses()
        {
            var res = BinDomain.Run((BrandProbe p) => p.Run());

            Assert.Equal("Brightlane", res[ResourceNames.BrandName]);
            Assert.Equal("27", res[ResourceNames.BrandId]);
            Assert.Equal("Brightlane", res[ResourceNames.ConfigDirName]);
            Assert.StartsWith("https://", res[ResourceNames.CloudBaseUri]);
            Assert.StartsWith("https://", res[ResourceNames.ActivateUri]);
        }
    }
}
