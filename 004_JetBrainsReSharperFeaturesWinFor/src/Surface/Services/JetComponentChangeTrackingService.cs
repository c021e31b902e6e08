/*
 * Records component renames, additions, removals and property changes reported by
 * IComponentChangeService, ignoring every event raised while the designer host is loading.
 * DumpChangedElements returns the renames and affected names collected since the previous call and
 * clears the tracked state, so each change is reported once. Affected names follow later renames,
 * so a dump uses current names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ComponentModel.Design;
using JetBrains.Annotations;
using JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model;
using JetBrains.Util;
using JetBrains.Util.Extension;

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Surface.Services
{
  public class JetComponentChangeTrackingService
  {
    private readonly Dictionary<string, string> myRenamedComponents = new Dictionary<string, string>();
    private readonly HashSet<string> myAffectedElements = new HashSet<string>();
    private readonly HashSet<string> myRemovedElements = new HashSet<string>();

    public JetComponentChangeTrackingService([NotNull] IServiceProvider container)
    {
      var designerHost = container.GetService<IDesignerHost>();

      IComponentChangeService? changeService = container.GetService<IComponentChangeService>();

      // A rename chain collapses into one entry: after A→B, renaming B→C finds key A through
      // FindKey("B") and stores A→C. The affected set is updated first so it always holds current
      // names.
      changeService.ComponentRename += (sender,
        args) => {
        if (designerHost.Loading) return;

        if (myAffectedElements.Contains(args.OldName))
        {
          myAffectedElements.Remove(args.OldName);
          myAffectedElements.Add(args.NewName);
        }

        // A new name that belongs to a removed component is not recorded as a rename.
        if (myRemovedElements.Contains(args.NewName)) return;

        var originalName = myRenamedComponents.FindKey(args.OldName);
        if (originalName != null)
          myRenamedComponents[originalName] = args.NewName;
        else
          myRenamedComponents[args.OldName] = args.NewName;
      };
      changeService.ComponentRemoved += (sender, args) => {
        if (designerHost.Loading) return;
        // The removed name is added both to the affected set and to the removed set, which blocks
        // later renames to that name.
        var removedName = args.Component.Site.Name;
        myAffectedElements.Add(removedName);
        myRemovedElements.Add(removedName);
      };
      changeService.ComponentAdded += (sender, args) => {
        if (designerHost.Loading) return;
        var addedName = args.Component.Site.Name;
        myAffectedElements.Add(addedName);
      };
      changeService.ComponentChanged += (sender, args) => {
        if (designerHost.Loading) return;
        // Changed objects that are not components or have no site are ignored.
        var changedName = (args.Component as IComponent)?.Site?.Name;
        if (changedName == null) return;
        myAffectedElements.Add(changedName);
      };
    }

    private DesignerRenamedElement[] DumpRenamedElements()
    {
      var source = new List<DesignerRenamedElement>();
      foreach (var keyValuePair in myRenamedComponents)
      {
        var old = keyValuePair.Key;
        var @new = keyValuePair.Value;
        source.Add(new DesignerRenamedElement(old, @new));
      }

      // Renames are cleared once dumped, so a second call with no new events returns an empty
      // array.
      myRenamedComponents.Clear();
      return source.ToArray();
    }

    private string[] DumpAffectedElements()
    {
      var array = myAffectedElements.ToArray();
      myAffectedElements.Clear();
      // Removed names are already in the returned affected array, so the removed set is cleared
      // along with it.
      myRemovedElements.Clear();
      return array;
    }

    public DesignerChangedElements DumpChangedElements()
    {
      return new DesignerChangedElements(DumpRenamedElements(), DumpAffectedElements());
    }
  }
}
