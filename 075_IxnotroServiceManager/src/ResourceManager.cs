/*
 * When the type is first used, merges this assembly's General.xaml into the application's
 * resources.
 */
using System;
using System.Windows;

namespace Ixnotro.Service.Manager
{
    public static class ResourceManager
    {
        static ResourceManager()
        {
            var assemblyName = typeof(ResourceManager).Assembly.GetName().Name;
            var uri = new Uri("pack://application:,,,/" + assemblyName + ";component/General.xaml");
            var rd = new ResourceDictionary {Source = uri};
            Application.Current.Resources.MergedDictionaries.Add(rd);
        }

        /// <summary>
        /// Empty body, but the first call runs the static constructor, which loads the dictionary.
        /// </summary>
        public static void InitResource()
        {
        }
    }
}
