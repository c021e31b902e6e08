using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// The root model between the IDE and one designer process: the project environment, the open designers, and the
  /// process-wide signals.
  /// </summary>
  public class WinFormsProcessModel : RdExtBase
  {
    /// <summary>Creates the model and binds it to the protocol under its fixed root id.</summary>
    public WinFormsProcessModel(Lifetime lifetime, IProtocol protocol)
    {
      Environment = Child("environment", new RdProperty<WinFormsDesignerEnvironmentModel>(WinFormsDesignerEnvironmentModel.Read, WinFormsDesignerEnvironmentModel.Write));
      ActiveDesigners = Child("activeDesigners", new RdList<DesignerModel>(DesignerModel.Read, DesignerModel.Write));
      ProcessInitialized = Child("processInitialized", new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid));
      ExitProcess = Child("exitProcess", new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid));
      ReferenceAssembly = Child("referenceAssembly", new RdSignal<FilePath>(FilePath.Read, FilePath.Write));
      AddProjectResourceItem = Child("addProjectResourceItem", new RdSignal<AddedProjectResource>(AddedProjectResource.Read, AddedProjectResource.Write));
      Identify(protocol.Identities, RdId.Root.Mix(nameof(WinFormsProcessModel)));
      this.BindTopLevel(lifetime, protocol, nameof(WinFormsProcessModel));
    }

    public RdProperty<WinFormsDesignerEnvironmentModel> Environment { get; }

    public RdList<DesignerModel> ActiveDesigners { get; }

    public RdSignal<Unit> ProcessInitialized { get; }

    public RdSignal<Unit> ExitProcess { get; }

    /// <summary>An assembly the designer loaded that the project should reference.</summary>
    public RdSignal<FilePath> ReferenceAssembly { get; }

    public RdSignal<AddedProjectResource> AddProjectResourceItem { get; }

    private T Child<T>(string name, T child)
    {
      BindableChildren.Add(new KeyValuePair<string, object>(name, child));
      return child;
    }
  }
}
