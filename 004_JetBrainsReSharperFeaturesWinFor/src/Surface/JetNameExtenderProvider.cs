/*
 * Extender provider that adds a design-time "Name" property to components, reading and writing the
 * component's site name. It extends the root component of the designer host and every component
 * marked NotInherited. The root is looked up once from the first sited object it is asked about
 * and then cached.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using JetBrains.Annotations;
using JetBrains.Util.Extension;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface
{
  [ProvideProperty("Name", typeof(IComponent))]
  internal class JetNameExtenderProvider : IExtenderProvider
  {
    private IComponent? myBaseComponent;

    /// <summary>
    /// The first object with a site and host fixes the cached root. If no root is found, the field
    /// stays null and the lookup is retried on the next call. The cast throws for objects that are
    /// not components.
    /// </summary>
    private IComponent? GetBaseComponent(object o)
    {
      if (myBaseComponent is null)
      {
        myBaseComponent = ((IComponent) o).Site?
          .TryGetService<IDesignerHost>()?.RootComponent;
      }

      return myBaseComponent;
    }

    public virtual bool CanExtend(object? o)
    {
      return GetBaseComponent(o) == o ||
             TypeDescriptor.GetAttributes(o)[typeof(InheritanceAttribute)].Equals(InheritanceAttribute.NotInherited);
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [MergableProperty(false)]
    [Category("Design")]
    [UsedImplicitly]
    public virtual string? GetName(IComponent comp) => comp.Site?.Name;

    [UsedImplicitly]
    public void SetName(IComponent comp, string? newName)
    {
      var site = comp.Site;
      if (site is null)
        return;

      site.Name = newName;
    }
  }
}
