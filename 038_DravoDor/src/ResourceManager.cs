using System;
using System.Windows;

namespace DravoDor
{
    public static class ResourceManager
    {
        /// <summary>
        /// Runs once, on first access: merges this assembly's General.xaml (the templates of the
        /// main window's code-only views) into the application resources. Application.Current must
        /// exist by then.
        /// </summary>
        static ResourceManager()
        {
            var uri = new Uri("pack://application:,,,/" + typeof(ResourceManager).Assembly.GetName().Name + ";component/General.xaml");
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary {Source = uri});
        }

        /// <summary>
        /// Calling it touches the class, so the static constructor has merged the dictionary
        /// before any lookup.
        /// </summary>
        public static void InitResource()
        {
        }
    }
}
