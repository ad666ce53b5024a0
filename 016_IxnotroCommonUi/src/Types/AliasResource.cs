/*
 * A XAML markup extension that returns the resource stored under ResourceKey. It looks first from
 * the XAML root object and falls back to the application's resources whenever that lookup yields
 * null, so a resource whose value is null cannot be told apart from a missing one.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace Ixnotro.Common.Ui.Types
{
  public class AliasResource : MarkupExtension
  {
    public AliasResource()
    {
    }

    public AliasResource(string resourceKey)
    {
      ResourceKey = resourceKey;
    }

    #region Fields

    public string ResourceKey { get; set; } // resource key

    #endregion

    #region Methods

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return ProvideLocalValue(serviceProvider) ?? ProvideApplicationValue();
    }

    private object ProvideLocalValue(IServiceProvider serviceProvider)
    {
      var serviceContext = serviceProvider.GetService(typeof(System.Xaml.IRootObjectProvider)) as System.Xaml.IRootObjectProvider;
      if (serviceContext != null)
      {
        var element = serviceContext.RootObject as FrameworkElement;
        if (element != null)
          return element.TryFindResource(ResourceKey);

        var resourceDictionary = serviceContext.RootObject as ResourceDictionary;
        // A ResourceDictionary root is searched only by its own keys. Contains is checked first,
        // so a missing key gives null instead of going through the indexer.
        return resourceDictionary != null
          ? resourceDictionary.Contains(ResourceKey) ? resourceDictionary[ResourceKey] : null
          : null;
      }

      return null;
    }

    private object ProvideApplicationValue()
    {
      return Application.Current.TryFindResource(ResourceKey);
    }

    #endregion
  }
}
