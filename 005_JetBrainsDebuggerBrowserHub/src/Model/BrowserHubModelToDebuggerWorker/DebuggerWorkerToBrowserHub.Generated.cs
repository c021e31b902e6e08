/*
 * Declares the top-level extension object under which this model is bound to a protocol.
 * Constructing it with a lifetime and protocol gives it an id derived from the root id and a fixed
 * name, then binds it at the top level for that lifetime. Its registration routine registers
 * serializers for this root and for the model type it names, each at most once per serializer set.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Util;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Serialization;

// ReSharper disable RedundantOverriddenMember
// ReSharper disable UnusedParameter.Local
// ReSharper disable UnusedMember.Local
namespace JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker
{
  public class DebuggerWorkerToBrowserHubRoot : RdExtBase
  {
    //constructor
    private DebuggerWorkerToBrowserHubRoot() : base()
    {
    }
    
    /// <summary>
    /// Constant tied to the serialized layout of this model; it has to match on both ends of the
    /// connection.
    /// </summary>
    protected override long SerializationHash => 5591418264521642283L;
    protected override Action<ISerializers> Register => RegisterDeclaredTypesSerializers;
    
    public static void RegisterDeclaredTypesSerializers(ISerializers serializers)
    {
      // Registration is keyed by type, so this self-reference does not recurse endlessly and
      // repeat calls add nothing.
      serializers.RegisterToplevelOnce(typeof(DebuggerWorkerToBrowserHubRoot), RegisterDeclaredTypesSerializers);
      serializers.RegisterToplevelOnce(typeof(DebuggerWorkerToBrowserHubModel), DebuggerWorkerToBrowserHubModel.RegisterDeclaredTypesSerializers);
    }
    
    
    public DebuggerWorkerToBrowserHubRoot(Lifetime lifetime, IProtocol protocol) : this()
    {
      // Identify runs before BindTopLevel so the root already has its id, mixed from RdId.Root and
      // the name, when binding starts.
      Identify(protocol.Identities, RdId.Root.Mix("DebuggerWorkerToBrowserHubRoot"));
      this.BindTopLevel(lifetime, protocol, "DebuggerWorkerToBrowserHubRoot");
    }
    
    
    /// <summary>
    /// Prints no members because the root declares none of its own.
    /// </summary>
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("DebuggerWorkerToBrowserHubRoot (");
      printer.Print(")");
    }
    
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
  }
}
