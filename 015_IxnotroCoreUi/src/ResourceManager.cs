/*
 * Merges this assembly's Generic.xaml into the running WPF application's resources once, from a
 * static constructor that runs on first access to the class.
 */
using System;
using System.Windows;

namespace Ixnotro.Core.Ui
{
    public static class ResourceManager
    {
        static ResourceManager()
        {
            var path                = $"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/Generic.xaml";
            Uri genericResourcePath = new Uri(path);
            var resourceDictionary  = new ResourceDictionary {Source = genericResourcePath};
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }

        /// <summary>
        /// The body is empty; calling it only forces the static constructor above to run.
        /// </summary>
        public static void InitResource()
        {
        }
    }
}
