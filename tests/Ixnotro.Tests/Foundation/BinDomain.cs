using System;
using System.IO;

namespace Ixnotro.Tests.Foundation
{
    /// <summary>
    /// Runs a probe in an AppDomain based on bin/, as the programs run: code that loads files beside
    /// the program (ServiceResources.dll, Discovery/) reads AppDomain.BaseDirectory.
    /// </summary>
    internal static class BinDomain
    {
        public static TResult Run<TProbe, TResult>(Func<TProbe, TResult> call) where TProbe : MarshalByRefObject
        {
            var asm = typeof(TProbe).Assembly.Location;
            if (Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd('/', '\\') == Path.GetDirectoryName(asm))
                return call(Activator.CreateInstance<TProbe>());
            var domain = AppDomain.CreateDomain("bin", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(asm) });
            try
            {
                return call((TProbe)domain.CreateInstanceFromAndUnwrap(asm, typeof(TProbe).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
