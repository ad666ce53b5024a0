/*
 * Merges General.xaml from the assembly that contains TabDialogControl into the application
 * resources. InitResource has no body; calling it only triggers the static constructor, which runs
 * once per AppDomain.
 */
using System;
using System.Windows;

namespace PerChannelDialog
{
    public static class ResourceManager
    {
        static ResourceManager()
        {
            var uri = new Uri("pack://application:,,,/" + typeof(TabDialogControl).Assembly.GetName().Name + ";component/General.xaml");
            var controlResources = new ResourceDictionary() { Source = uri };
            Application.Current.Resources.MergedDictionaries.Add(controlResources);
        }

        public static void InitResource()
        {
        }
    }
}
