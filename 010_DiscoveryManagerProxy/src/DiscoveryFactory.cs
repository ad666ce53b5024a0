using DiscoveryManagerContract;
using DiscoveryManagerProxy;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using UtilsDisposables;

namespace DiscoveryManagerProxy
{
    /// <summary>
    /// Discovers DiscoveryManagerFacades via MEF, validates
    /// that they match the contract, then instantiates them.
    /// </summary>
    public class DiscoveryFactory : IDisposable
    {
        /// <summary>
        /// Stays null if composition fails; the Create methods then catch the resulting exception
        /// and return stubs.
        /// </summary>
        private CompositionContainer _container;
        private CompositeTrack _disposables = new CompositeTrack();

        /// <summary>
        /// Create a factory. If MEF fails it returns stubs.
        /// </summary>
        public DiscoveryFactory()
        {
            try
            {
                // Registered with _disposables so that Dispose releases the catalog and the
                // container together.
                AggregateCatalog catalog = _disposables.AddNew(new AggregateCatalog());
                // Plug-in assemblies are read only from the Discovery folder next to the
                // application, not from the working directory.
                catalog.Catalogs.Add(new DirectoryCatalog(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Discovery")));
                _container = _disposables.AddNew(new CompositionContainer(catalog));
            }
            catch (CompositionException err)
            {
                err.LogConsole();
            }
            catch (DirectoryNotFoundException err)
            {
                err.LogConsole();
            }
        }

        /// <summary>
        /// Get a discovery manager from the assembly.
        /// </summary>
        /// <returns>DiscoveryManagerFacade if able</returns>
        public IDiscoveryManager CreateDiscoveryManager()
        {
            try
            {
                // Throws if zero or more than one export matches; either case falls back to the
                // stub.
                return _container.GetExport<IDiscoveryManager>().Value;
            }
            catch (Exception err)
            {
                err.LogConsole();
            }

            return new StubDiscovery();
        }

        /// <summary>
        /// Get an onvif manager from the assembly
        /// </summary>
        /// <param name="creds">known credentials</param>
        /// <returns>OnvifManagerFacade if able</returns>
        public IOnvifManager CreateOnvifManager(OnvifCredentials creds)
        {
            try
            {
                IOnvifManager manager = _container.GetExport<IOnvifManager>().Value;
                // Credentials are applied before the manager is returned, so callers never get it
                // without them; a failure here also yields the stub.
                manager.SetCredentials(creds);
                return manager;
            }
            catch (Exception err)
            {
                err.LogConsole();
            }

            return new StubOnvif();
        }

        /// <inheritdoc/>
        public void Dispose() => _disposables.Dispose();
    }
}
