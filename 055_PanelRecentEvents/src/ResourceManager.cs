/*
 * Merges this assembly's General.xaml into the application's resources once, on the first use of
 * any static member.
 */
using System;
using System.Windows;

namespace PanelRecentEvents
{
    public static class ResourceManager
    {
        static ResourceManager()
        {
            var uri = new Uri("pack://application:,,,/" + typeof(RecentEventsPresenter).Assembly.GetName().Name + ";component/General.xaml");
            var dict = new ResourceDictionary() { Source = uri };
            Application.Current.Resources.MergedDictionaries.Add(dict);
        }

        /// <summary>
        /// Has no body; calling it makes sure the static constructor has run.
        /// </summary>
        public static void InitResource()
        {
        }
    }
}
