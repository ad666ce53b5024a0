/*
 * Loads the branding assembly resources.dll and creates its Brand type, returning both in a
 * ResourceModel. The first exported type named exactly Brand is created through its parameterless
 * constructor and cast to IBrand.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BrandContract;

namespace Ixnotro.Common.Ui.Types
{
  public static class ResourceLoader
  {
    public static ResourceModel LoadResources()

    {
      // The branding assembly is resolved against the application's base directory, not the
      // current working directory.
      var brandAssemblyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources.dll");
      // Assembly.LoadFile throws FileNotFoundException when the file is absent.
      var asm = Assembly.LoadFile(brandAssemblyPath);
      // When no such type exists, FirstOrDefault gives null and Activator.CreateInstance throws
      // ArgumentNullException. A type that does not implement IBrand fails the cast with
      // InvalidCastException.
      var brandType = asm.GetExportedTypes().FirstOrDefault(i => i.Name == "Brand");
      var brand = (IBrand) Activator.CreateInstance(brandType);

      return new ResourceModel(asm, brand);
    }

    public class ResourceModel
    {
      public ResourceModel(Assembly dll, IBrand brand)
      {
        Dll = dll;
        Brand = brand;
      }

      public Assembly Dll { get; }
      public IBrand Brand { get; }
    }
  }
}
