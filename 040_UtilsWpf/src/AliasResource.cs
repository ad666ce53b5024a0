/*
 * Markup extension that resolves a resource by key when the XAML is loaded. It first looks
 * relative to the root object being parsed, and if that gives null it falls back to the
 * application's resources.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Xaml;

namespace UtilsWpf
{
    public class AliasResource : MarkupExtension
    {
        public string ResourceKey { get; set; }
        public AliasResource() {
        }
        public AliasResource(string resourceKey) {
            ResourceKey = resourceKey;
        }
        public override object ProvideValue(IServiceProvider serviceProvider) {
            // A resource that exists but holds null also takes the application fallback.
            return ProvideLocalValue(serviceProvider) ?? ProvideApplicationValue();
        }
        private object ProvideLocalValue(IServiceProvider serviceProvider) {
            var rootObjectProvider = serviceProvider.GetService(typeof(IRootObjectProvider)) as IRootObjectProvider;
            // A FrameworkElement root searches upward through TryFindResource. A
            // ResourceDictionary root is checked only directly, and Contains keeps the indexer
            // from being reached for a missing key.
            if (rootObjectProvider != null && rootObjectProvider.RootObject is FrameworkElement element)
                return element.TryFindResource(ResourceKey);
            if (rootObjectProvider != null && rootObjectProvider.RootObject is ResourceDictionary resources) {
                if (!resources.Contains(ResourceKey))
                    return null;
                return resources[ResourceKey];
            }
            return null;
        }
        private object ProvideApplicationValue() {
            return Application.Current.TryFindResource(ResourceKey);
        }
    }
}
