/*
 * Keeps WPF application resources in step with a chosen locale. A static map holds one dictionary
 * per locale; InitResource merges the en-EN dictionary and General.xaml into the application
 * resources, and SetLocale swaps the active locale dictionary, tracking it in _locale.
 */
using System.Collections.Generic;
using System.Windows;
using Ixnotro.Resources.Defines;

namespace Resources
{
    internal static class ResourceManager
    {
        private static readonly IReadOnlyDictionary<Locales, ResourceDictionary> _localesMap;

        private static Locales _locale;

        static ResourceManager()
        {
            // The pack URI takes this assembly's name at run time, so the XAML is loaded from this
            // assembly.
            _localesMap = new Dictionary<Locales, ResourceDictionary> { { Locales.EnEN, new ResourceDictionary { Source = new System.Uri($"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/Resources/Culture.en-EN.xaml") } } };
        }

        public static void InitResource()
        {
            Application.Current.Resources.MergedDictionaries.Add(_localesMap[Locales.EnEN]);
            _locale = Locales.EnEN;

            var resource = new ResourceDictionary { Source = new System.Uri($"pack://application:,,,/{typeof(ResourceManager).Assembly.GetName().Name};component/General.xaml") };
            Application.Current.Resources.MergedDictionaries.Add(resource);
        }

        internal static void SetLocale(Locales loc)
        {
            // Only EnEN is in the map, so any other locale returns here.
            if (_locale == loc || !_localesMap.ContainsKey(loc))
                return;

            // en-EN is never removed, so keys a later locale lacks still resolve from it.
            if (_locale != Locales.EnEN && Application.Current.Resources.MergedDictionaries.Contains(_localesMap[_locale]))
                Application.Current.Resources.MergedDictionaries.Remove(_localesMap[_locale]);

            Application.Current.Resources.MergedDictionaries.Add(_localesMap[loc]);
            _locale = loc;
        }

        internal static void SetTheme(Themes theme)
        {
        }
    }
}
