/*
 * Loads ServiceResources.dll from the application base folder and creates its exported type named
 * ServiceResources as IServiceResources. It then initialises the environment config from that
 * object's ConfigDirName entry before returning the object.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Ixnotro.Common.Configs;
namespace BrandContract
{
    /// <summary>
    /// Класс для подгрузки ServiceResources
    /// </summary>
    public static class ServiceResourceLoader
    {
        public static IServiceResources InitServiceResources()
        {
            string brandFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceResources.dll");
            try
            {
                // If no such type exists, FirstOrDefault yields null, and CreateInstance then
                // throws into the catch.
                var obj = (IServiceResources) Activator
                    .CreateInstance(Assembly.LoadFile(brandFileName).GetExportedTypes().FirstOrDefault(i => i.Name == "ServiceResources"));
                EnvironmentConfig.InitConfig((string) obj.ResourceDictionary[ResourceNames.ConfigDirName]);
                return obj;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with the DLL path as the message and the cause as the
                // inner exception.
                throw new Exception(brandFileName, ex);
            }
        }

    }
}
