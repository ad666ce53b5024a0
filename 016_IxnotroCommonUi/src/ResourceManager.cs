/*
 * Merges this assembly's General.xaml into the application's resources inside a static
 * constructor. Calling the empty InitResource triggers that constructor exactly once.
 * Application.Current must already exist at that point.
 */
using System;
using System.Reflection;
using System.Windows;
using BrandContract;
using UtilsWpf;

namespace Ixnotro.Common.Ui
{
  public static class ResourceManager
  {
    static ResourceManager()
    {
      var generalDictionary =
        new ResourceDictionary
        {
          Source = new Uri("pack://application:,,,/"
                           + typeof(ResourceManager).Assembly.GetName().Name
                           + ";component/" + "General.xaml")
        };
      Application.Current.Resources.MergedDictionaries.Add(generalDictionary);
    }

    public static void InitResource()
    {
    }
  }
}
