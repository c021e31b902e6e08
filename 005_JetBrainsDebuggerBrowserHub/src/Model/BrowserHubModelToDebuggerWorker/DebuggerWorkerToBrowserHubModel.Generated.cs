// ReSharper disable RedundantNameQualifier
// ReSharper disable RedundantUsingDirective
// ReSharper disable RedundantEmptyNamespaceBody
// ReSharper disable RedundantNameQualifier
// ReSharper disable ConvertIfStatementToConditionalTernaryExpression
// ReSharper disable RedundantCaseLabel
// ReSharper disable RedundantNameQualifier
// ReSharper disable ConvertToAutoPropertyWithPrivateSetter
// ReSharper disable UseObjectOrCollectionInitializer
// ReSharper disable NotAccessedField.Local
// ReSharper disable InvertIf
// ReSharper disable ArrangeThisQualifier
// ReSharper disable RedundantUsingDirective
// ReSharper disable UnusedMethodReturnValue.Global
// ReSharper disable InconsistentNaming
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Util;

namespace JetBrains.Debugger.BrowserHub.Model.BrowserHubModelToDebuggerWorker {
  /// <summary>
  /// <p>Debugger worker methods to call in the "Debugger.BrowserHub" side.</p>
  /// </summary>
  [PublicAPI]
  public class DebuggerWorkerToBrowserHubModel : RdExtBase {
    /// <summary>
    /// Holds the call that carries runtime attach requests; the parameterless constructor below
    /// gives it the read and write delegates of RdRuntimeAttachRequest for requests and
    /// RdMonoRuntime for responses.
    /// </summary>
    [NotNull] private readonly RdCall<RdRuntimeAttachRequest, RdMonoRuntime> _AttachToRuntime;
  
    /// <summary>
    /// This side sees the call only through the endpoint interface, so here attach requests are
    /// handled rather than sent.
    /// </summary>
    [NotNull] public IRdEndpoint<RdRuntimeAttachRequest, RdMonoRuntime> AttachToRuntime => _AttachToRuntime;
    
    //constructor
    private DebuggerWorkerToBrowserHubModel([NotNull] RdCall<RdRuntimeAttachRequest, RdMonoRuntime> attachToRuntime)
    {
      // A null call fails here, before the field is set or anything is registered.
      if (attachToRuntime == null) throw new ArgumentNullException("attachToRuntime");
    
      _AttachToRuntime = attachToRuntime;
      
      // The call is registered as a child under "attachToRuntime" so that binding this model also
      // binds the call; a call left out here would stay unconnected to the protocol.
      BindableChildren.Add(new KeyValuePair<string, object>("attachToRuntime", _AttachToRuntime));
    }
    
    /// <summary>
    /// Builds the call from the static serializer delegates of the request and response types, so
    /// both ends must encode these types the same way.
    /// </summary>
    private DebuggerWorkerToBrowserHubModel() : this(
      new RdCall<RdRuntimeAttachRequest, RdMonoRuntime>(RdRuntimeAttachRequest.Read, RdRuntimeAttachRequest.Write, RdMonoRuntime.Read, RdMonoRuntime.Write)
      )
    {}
    [PublicAPI]
    protected override long SerializationHash => -6810306266036135508L;
    /// <summary>
    /// The base class invokes this action to register serializers for the types this model
    /// declares.
    /// </summary>
    protected override Action<ISerializers> Register => RegisterDeclaredTypesSerializers;
    [PublicAPI]
    public static void RegisterDeclaredTypesSerializers(ISerializers serializers)
    {
      // Registration is handed to the root type and wrapped in RegisterToplevelOnce, so repeated
      // registration of the same root runs its registrar only once.
      serializers.RegisterToplevelOnce(typeof(DebuggerWorkerToBrowserHubRoot), DebuggerWorkerToBrowserHubRoot.RegisterDeclaredTypesSerializers);
    }
    
    /// <summary>
    /// Public entry point: builds the call, then gives the model an identity and binds it to the
    /// protocol for the given lifetime.
    /// </summary>
    public DebuggerWorkerToBrowserHubModel(Lifetime lifetime, IProtocol protocol) : this()
    {
      // The identity is the root id mixed with the model name, so two ends using the same name
      // arrive at the same id; it is assigned before binding, which needs an id.
      Identify(protocol.Identities, RdId.Root.Mix("DebuggerWorkerToBrowserHubModel"));
    	this.BindTopLevel(lifetime, protocol, "DebuggerWorkerToBrowserHubModel");    	
    }
    
    
    /// <summary>
    /// Writes a multi-line, indented dump that opens with the type name and lists the one child
    /// call.
    /// </summary>
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("DebuggerWorkerToBrowserHubModel (");
      using (printer.IndentCookie()) {
        printer.Print("attachToRuntime = "); _AttachToRuntime.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    /// <summary>
    /// Reuses Print with a single-line printer, so the text matches Print except for line breaks.
    /// </summary>
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
  }
}
