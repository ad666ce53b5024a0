/*
 * Merges the assembly's General.xaml into the application's resources the first time the class is
 * used.
 */
using System;
using System.Windows;

namespace Ixnotro.Light.ValvoNia.Ui
{
    public static class ResourceManager
    {
        static ResourceManager()
        {
            var uri = new Uri(@"pack://application:,,,/" + typeof(ResourceManager).Assembly.GetName().Name + ";component/General.xaml");
            var dictionary = new ResourceDictionary { Source = uri };
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(dictionary);
        }

        /// <summary>
        /// The empty body only triggers the static constructor, which runs once per application
        /// domain.
        /// </summary>
        public static void InitResource()
        {
        }
    }
}
