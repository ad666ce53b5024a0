/*
 * Resolves caption text through the current WPF application's resources and caches each result per
 * culture, so a name is looked up once per culture.
 */
namespace MetadataRenderer
{
    using System.Collections.Generic;
    using System.Windows;

    class CaptionsMap
    {
        public string GetCaption(string name, string culture)
        {
            if (!_map.ContainsKey(culture))
            {
                _map[culture] = new Dictionary<string, string>();
            }

            if (!_map[culture].ContainsKey(name))
            {
                // A missing resource falls back to the name itself, and that fallback is cached
                // too.
                _map[culture][name] = Application.Current.TryFindResource(name)?.ToString() ?? name;
            }

            return _map[culture][name];
        }

        private Dictionary<string, Dictionary<string, string>> _map = new Dictionary<string, Dictionary<string, string>>();
    }
}
