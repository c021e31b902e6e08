/*
 * Calls non-public members of the WinForms ParentControlDesigner and ComponentTray by name,
 * through the dynamic invocation helpers. Every call passes OnError.Throw to the helper.
 */
using System.Collections.Generic;
using System.Windows.Forms.Design;
using JetBrains.Reflection;
using JetBrains.Util;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Utils
{
  public static class DesignerInternalMethods
  {
    public static void SuspendChangingEvents(this ParentControlDesigner designer)
    {
      designer.InvokeDynamicMethodInfo("SuspendChangingEvents", OnError.Throw);
    }

    public static void ForceComponentChanging(this ParentControlDesigner designer)
    {
      designer.InvokeDynamicMethodInfo("ForceComponentChanging", OnError.Throw);
    }

    public static void ResumeChangingEvents(this ParentControlDesigner designer)
    {
      designer.InvokeDynamicMethodInfo("ResumeChangingEvents", OnError.Throw);
    }

    /// <summary>
    /// The component list is handed to the tray's own UpdatePastePositions as its only argument.
    /// </summary>
    public static void UpdatePastePositions(this ComponentTray componentTray, List<System.Windows.Forms.Control> components)
    {
      componentTray.InvokeDynamicMethodInfo("UpdatePastePositions", OnError.Throw, components);
    }

    /// <summary>
    /// Reads the named property through the same reflection helper and types it as bool.
    /// </summary>
    public static bool GetAllowSetChildIndexOnDrop(this ParentControlDesigner designer)
    {
      return designer.GetDynamicProperty<bool>("AllowSetChildIndexOnDrop", OnError.Throw);
    }
  }
}
