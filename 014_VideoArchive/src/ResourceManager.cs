/*
 * Merges General.xaml from the assembly that holds VideoArchivePresenter into the application's
 * resources, once, in the static constructor; calling the empty InitResource triggers that
 * constructor.
 */
using System;
using System.Windows;
using Ixnotro.Common;

namespace VideoArchive
{
    public static class ResourceManager
    {
        static ResourceManager()
        {
            var uri = new Uri("pack://application:,,,/" + typeof(VideoArchivePresenter).Assembly.GetName().Name +
                              ";component/General.xaml");
            var resourceDictionary = new ResourceDictionary {Source = uri};
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }

        public static void InitResource()
        {
        }
    }
}
