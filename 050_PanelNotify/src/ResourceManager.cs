/*
 * Merges this assembly's General.xaml into the application resources once. The merge happens in
 * the static constructor, so calling the empty InitResource only forces that one-time run.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace PanelNotify
{
    public static class ResourceManager
    {
        static ResourceManager()
        {
            // The pack URI is built from the assembly's own name, so it keeps pointing at this
            // assembly's resource if the assembly is renamed.
            var uri = new Uri("pack://application:,,,/" + typeof(PanelNotifyPresenter).Assembly.GetName().Name + ";component/General.xaml");
            var res = new ResourceDictionary { Source = uri };
            // Needs Application.Current to exist when the class is first touched.
            Application.Current.Resources.MergedDictionaries.Add(res);
        }

        public static void InitResource()
        {
        }
    }
}
