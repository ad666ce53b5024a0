using System;
using System.Windows;

namespace Player.Settings.Common.Ui
{
    public static class ResourceManager
    {
        static ResourceManager()
        {
            var uri = new Uri("pack://application:,,,/" + typeof(ResourceManager).Assembly.GetName().Name + ";component/Generic.xaml");
            var dict = new ResourceDictionary { Source = uri };
            Application.Current.Resources.MergedDictionaries.Add(dict);
        }

        /// <summary>
        /// Calling this triggers the static constructor once, before the first use of the styles.
        /// </summary>
        public static void InitResource()
        {
            // This dummy method used only to initialize static resources of resource dictionaries
        }
    }
}
