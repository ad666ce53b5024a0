/*
 * Merges the assembly's Generic.xaml into the running application's resources once, on first use
 * of the class; calling the empty InitResource is enough to trigger that.
 */
using System;
using System.Windows;

namespace Ixnotro.Storage.Ui
{
    public static class ResourceManager
    {
        static ResourceManager()
        {
            var uri = new Uri($"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/Generic.xaml");
            var resourceDictionary = new ResourceDictionary {Source = uri};

            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }

        public static void InitResource()
        { }
    }
}
