/*
 * Installs one of four DesignerOptionService variants into a design surface's service container:
 * snap lines, a grid with snapping, a grid without snapping, or no guides. Every method takes the
 * same three steps. It fetches the surface's IServiceContainer and asserts that it exists. It
 * removes any DesignerOptionService already registered. It then adds a freshly built option
 * object. Removing first lets the new registration go in, because a standard ServiceContainer
 * rejects a second entry for a type it already holds. Calls can repeat in any order, and the most
 * recent call decides the active options.
 */
using System.ComponentModel.Design;
using System.Drawing;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services.Options;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface
{
  public static class DesignSurfaceExtensions
  {
    public static void ActivateSnapLines([NotNull] this DesignSurface surface)
    {
      // The assertion fails with its message when the surface exposes no IServiceContainer, so a
      // surface without one cannot be configured.
      var serviceContainer  = (IServiceContainer)Assertion.NotNull(surface.GetService(typeof(IServiceContainer)), "serviceProvider != null");
      // The type test also rules out a null result, so removal is attempted only when an option
      // service is actually registered.
      if (serviceContainer.GetService(typeof(DesignerOptionService)) is DesignerOptionService)
      {
        serviceContainer.RemoveService(typeof(DesignerOptionService));
      }
      var options = new DesignerOptionServiceExt4SnapLines();
      serviceContainer.AddService(typeof(DesignerOptionService), options);
    }

    /// <summary>
    /// The grid size goes unchanged to the option object, which decides the grid spacing the
    /// designer uses.
    /// </summary>
    public static void ActivateGrid([NotNull] this DesignSurface surface, Size gridSize)
    {
      var serviceContainer = (IServiceContainer)Assertion.NotNull(surface.GetService(typeof(IServiceContainer)), "serviceProvider != null");
      if (serviceContainer.GetService(typeof(DesignerOptionService)) is DesignerOptionService)
      {
        serviceContainer.RemoveService(typeof(DesignerOptionService));
      }
      var options = new DesignerOptionServiceExt4Grid(gridSize);
      serviceContainer.AddService(typeof(DesignerOptionService), options);
    }

    /// <summary>
    /// Same replacement as ActivateGrid, but it installs the variant named for a grid without
    /// snapping.
    /// </summary>
    public static void ActivateGridWithoutSnapping([NotNull] this DesignSurface surface, Size gridSize)
    {
      var serviceContainer = (IServiceContainer)Assertion.NotNull(surface.GetService(typeof(IServiceContainer)), "serviceProvider != null");
      if (serviceContainer.GetService(typeof(DesignerOptionService)) is DesignerOptionService)
      {
        serviceContainer.RemoveService(typeof(DesignerOptionService));
      }
      var options = new DesignerOptionServiceExt4GridWithoutSnapping(gridSize);
      serviceContainer.AddService(typeof(DesignerOptionService), options);
    }

    /// <summary>
    /// Same replacement, ending with the variant that carries no grid or snap-line settings.
    /// </summary>
    public static void ActivateNoGuides([NotNull] this DesignSurface surface)
    {
      var serviceContainer = (IServiceContainer)Assertion.NotNull(surface.GetService(typeof(IServiceContainer)), "serviceProvider != null");
      if (serviceContainer.GetService(typeof(DesignerOptionService)) is DesignerOptionService)
      {
        serviceContainer.RemoveService(typeof(DesignerOptionService));
      }
      var options = new DesignerOptionServiceExt4NoGuides();
      serviceContainer.AddService(typeof(DesignerOptionService), options);
    }
  }
}
