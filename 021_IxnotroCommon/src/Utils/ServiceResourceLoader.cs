/*
 * Loads ServiceResources.dll from the application directory and creates its exported
 * ServiceResources type. It then sets up EnvironmentConfig from that object's "ConfigDirName"
 * entry and returns the object.
 */
using BrandContract;
using Ixnotro.Common.Configs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ixnotro.Common.Utils
{
    public static class ServiceResourceLoader
    {
        public static IServiceResources InitServiceResources()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceResources.dll");
            
            try
            {
                var assembly = Assembly.LoadFile(path);

                // If no exported type has this name, a null type reaches CreateInstance, which
                // throws. That exception ends up in the catch below.
                var interfaceType = assembly.GetExportedTypes().FirstOrDefault((i)=> (i.Name == "ServiceResources"));
                var resources = (IServiceResources)Activator.CreateInstance(interfaceType);

                EnvironmentConfig.InitConfig((string)((IReadOnlyDictionary<string, object>)resources.ResourceDictionary)["ConfigDirName"]);

                return resources;

            }
            catch (Exception e)
            {
                // Every failure is rethrown with the DLL path as its message and the original
                // exception as the inner exception.
                throw new Exception(path, e);
            }
            
        }

    }
}
