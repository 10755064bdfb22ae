/*
 * Product edit context that builds a default main assembly name from a new product's name by
 * appending an assembly suffix, and caches the result until the name changes. An explicit
 * MainAssemblyName overrides the default. MainAssemblyDescription applies the suffix rule again,
 * this time within the description property's length limit.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.EditContexts
{
  [SuppressMessage(AppFxCop.CATEGORY_DESIGN, AppFxCop.CHECK_ID_NO_USELESS_ACCESS_MODIFIERS)]
  public sealed class ProductEditContext : BOEditContext<ProductDataBuffer>
  {
    private String mainAssemblyName;

    internal ProductEditContext()
    {}

    /// <summary>
    /// Casts base.Owner, so reading this throws if the owner is not a Product.
    /// </summary>
    internal new Product Owner => (Product)base.Owner;

    internal String MainAssemblyName
    {
      get => mainAssemblyName ?? DefaultMainAssemblyName;
      set => mainAssemblyName = value;
    }

    internal String MainAssemblyDescription
    {
      get
      {
        return mainAssemblyName is null ? DefaultMainAssemblyName : AppendAssemblySuffix(mainAssemblyName, Material.Properties.DescriptionProperty.GetDescriptor());
      }
    }

    internal String DefaultMainAssemblyName
    {
      get
      {
        // Only new products get a default. Otherwise the result is null, just as it is for an
        // empty name.
        if (!base.Owner.IsNew())
          return null;

        var data = Owner.DataBuffer;
        var name = data.Name;

        if (String.IsNullOrEmpty(name))
          return null;

        // Recomputed only when the product name differs from the name last used, so repeated reads
        // reuse the cached string.
        if (defaultMainAssemblyNameBase != name)
        {
          defaultMainAssemblyName     = AppendAssemblySuffix(name, Material.Properties.NameProperty.GetDescriptor());
          defaultMainAssemblyNameBase = name;
        }

        return defaultMainAssemblyName;
      }
    }

    private String defaultMainAssemblyNameBase;
    private String defaultMainAssemblyName;

    private static String AppendAssemblySuffix(String name, BOTextPropertyDescriptor<IMaterial> target)
    {
      var suffix = " " + (String)BODescription.Assembly;

      // A name that already ends with the suffix, ignoring case, is returned unchanged and its
      // length is not checked.
      return name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)
        ? name
        : Combine(name, suffix, target.InternalGetMaxLength((IComponentContext)null));
    }

    private static String Combine(String name, String suffix, Int32 maxLength)
    {
      // Cuts the name down so the result fits. For example, with a suffix of length 9 and
      // maxLength 12, a 6-character name keeps only 3 characters.
      if (name.Length + suffix.Length > maxLength)
        name = name.Substring(0, maxLength - suffix.Length);

      return name + suffix;
    }
  }
}
