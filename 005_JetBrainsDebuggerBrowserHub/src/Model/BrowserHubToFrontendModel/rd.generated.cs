/*
 * Declares the wire contract between the frontend and the browser hub. A top-level extension
 * exposes a Chrome attach call, a worker-server start call and a trace-category list, and the file
 * also defines the browser instance and attach-request types those calls carry. Each Rd member is
 * built with matching read and write delegates and registered as a named bindable child. Those
 * children bind together with their owner once the top-level model is identified and bound to a
 * protocol. RdBrowserInstance crosses the wire as a bindable object whose list, signal and calls
 * are serialized in a fixed order, while RdChromeAttachRequest is a plain value with equality.
 */
namespace JetBrains.Debugger.BrowserHub.Model.BrowserHubToFrontendModel {
  using JetBrains.Annotations;
  using JetBrains.Collections;
  using JetBrains.Collections.Viewable;
  using JetBrains.Core;
  using JetBrains.Diagnostics;
  using JetBrains.Lifetimes;
  using JetBrains.Rd;
  using JetBrains.Rd.Base;
  using JetBrains.Rd.Impl;
  using JetBrains.Rd.Tasks;
  using JetBrains.Rd.Util;
  using JetBrains.Serialization;
  using System;
  using System.Collections.Generic;
  
  
  public class FrontendToBrowserHubModel : RdExtBase {
    /// <summary>
    /// Registers serializers for the types declared under FrontendToBrowserHubRoot, once per
    /// serializer set, so the call arguments and results below can be read and written; the
    /// Register property below points the base class here.
    /// </summary>
    public static new void RegisterDeclaredTypesSerializers(ISerializers serializers) {
      serializers.RegisterToplevelOnce(typeof(FrontendToBrowserHubRoot), FrontendToBrowserHubRoot.RegisterDeclaredTypesSerializers);
    }
    
    /// <summary>
    /// These three Rd members are the model's whole state; each comes in through the private
    /// constructor and is listed in BindableChildren so it is identified and bound with the model.
    /// </summary>
    [NotNull] private readonly RdCall<RdChromeAttachRequest, RdBrowserInstance> _AttachToChrome;
    [NotNull] private readonly RdCall<Unit, int> _StartWorkerServer;
    [NotNull] private readonly RdProperty<List<string>> _TraceCategories;
    
    /// <summary>
    /// Builds list serializers from the single-string ones; the parameterless constructor hands
    /// them to the trace-categories property, and static initializers run before any constructor,
    /// so they are ready when it uses them.
    /// </summary>
    [PublicAPI] public static CtxReadDelegate<List<string>> ReadStringList = Serializers.ReadString.List();
    [PublicAPI] public static CtxWriteDelegate<List<string>> WriteStringList = Serializers.WriteString.List();
    
    #region Constructors
    
    private FrontendToBrowserHubModel(
      [NotNull] RdCall<RdChromeAttachRequest, RdBrowserInstance> attachToChrome, 
      [NotNull] RdCall<Unit, int> startWorkerServer, 
      [NotNull] RdProperty<List<string>> traceCategories
    ) {
      // Each check throws ArgumentNullException naming the parameter; the parameterless
      // constructor passes freshly created members here.
      if (attachToChrome == null) throw new System.ArgumentNullException("attachToChrome");
      if (startWorkerServer == null) throw new System.ArgumentNullException("startWorkerServer");
      if (traceCategories == null) throw new System.ArgumentNullException("traceCategories");
      
      _AttachToChrome = attachToChrome;
      _StartWorkerServer = startWorkerServer;
      _TraceCategories = traceCategories;
      _TraceCategories.OptimizeNested = true;
      
      // The string keys name each child inside the model; dropping an entry leaves that member out
      // of identification and binding along with the model.
      BindableChildren.Add(new KeyValuePair<string, object>("attachToChrome", _AttachToChrome));
      BindableChildren.Add(new KeyValuePair<string, object>("startWorkerServer", _StartWorkerServer));
      BindableChildren.Add(new KeyValuePair<string, object>("traceCategories", _TraceCategories));
    }
    
    /// <summary>
    /// Creates each member with its serializers: attach sends an RdChromeAttachRequest and gets an
    /// RdBrowserInstance back, while start sends nothing (Unit) and gets an int.
    /// </summary>
    private FrontendToBrowserHubModel() : this(
      new RdCall<RdChromeAttachRequest, RdBrowserInstance>(RdChromeAttachRequest.Read, RdChromeAttachRequest.Write, RdBrowserInstance.Read, RdBrowserInstance.Write),
      new RdCall<Unit, int>(Serializers.ReadVoid, Serializers.WriteVoid, Serializers.ReadInt, Serializers.WriteInt),
      new RdProperty<List<string>>(ReadStringList, WriteStringList)
    ) {}
    #endregion
    
    #region Properties
    /// <summary>
    /// Exposed as endpoints, so this side installs the handlers that answer the peer's requests;
    /// TraceCategories is exposed read-only, so through this property this side only observes the
    /// value.
    /// </summary>
    [PublicAPI] public IRdEndpoint<RdChromeAttachRequest, RdBrowserInstance> AttachToChrome => _AttachToChrome; 
    [PublicAPI] public IRdEndpoint<Unit, int> StartWorkerServer => _StartWorkerServer; 
    [PublicAPI] public IReadonlyProperty<List<string>> TraceCategories => _TraceCategories; 
    #endregion
    
    #region Primary constructor
    
    /// <summary>
    /// Builds fresh members, then assigns ids derived from the root id mixed with the model name,
    /// so both sides derive the same ids from the same name. Finally it binds the model and its
    /// children to the protocol for the given lifetime; identification comes first so children
    /// already carry ids when they are bound.
    /// </summary>
    [PublicAPI]
    public FrontendToBrowserHubModel(Lifetime lifetime, IProtocol protocol) : this(
    ) {
      this.Identify(protocol.Identities, RdId.Root.Mix("FrontendToBrowserHubModel"));
      this.BindTopLevel(lifetime, protocol, "FrontendToBrowserHubModel");
    }
    #endregion
    
    #region Serializer

    /// <summary>
    /// Fixed fingerprint of this model declaration, kept as a constant; Register tells the base
    /// class which method fills the serializer table.
    /// </summary>
    protected override long SerializationHash => 5488101322338188000L;
    protected override Action<ISerializers> Register => RegisterDeclaredTypesSerializers;
    #endregion

    #region Equals
    #endregion

    #region Methods
    /// <summary>
    /// Prints each child on its own indented line between the header and the closing parenthesis;
    /// the extra indent lasts until the cookie is disposed at the end of the using block.
    /// </summary>
    public override void Print(PrettyPrinter printer) {
      printer.Println("FrontendToBrowserHubModel (");
      using (printer.IndentCookie()) {
        printer.Print("attachToChrome = "); _AttachToChrome.PrintEx(printer); printer.Println();
        printer.Print("startWorkerServer = "); _StartWorkerServer.PrintEx(printer); printer.Println();
        printer.Print("traceCategories = "); _TraceCategories.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    
    /// <summary>
    /// Reuses Print with a single-line printer, so the same layout comes out flattened onto one
    /// line.
    /// </summary>
    public override string ToString() {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    #endregion
  }
  
  /// <summary>
  /// <p>State of a connected browser.</p>
  /// </summary>
  public sealed class RdBrowserInstance : RdBindableBase {
    /// <summary>
    /// Besides BrowserId, these five Rd members make up the instance; all are bindable children, so
    /// they are bound whenever the instance is.
    /// </summary>
    [NotNull] private readonly RdList<RdPageInfo> _AvailablePages;
    [NotNull] private readonly RdSignal<int> _OnTermination;
    [NotNull] private readonly RdCall<string, RdConnectedPage> _AttachToPage;
    [NotNull] private readonly RdCall<string, Unit> _ClosePage;
    [NotNull] private readonly RdCall<Unit, Unit> _CloseBrowser;
    
    /// <summary>
    /// A plain string carried by value in Read and Write rather than a reactive member; only the
    /// constructor assigns it.
    /// </summary>
    [NotNull] public string BrowserId { get; private set; }
    [NotNull] public IViewableList<RdPageInfo> AvailablePages => _AvailablePages; 
    /// <summary>
    /// Fires the termination signal with the given int, which reaches subscribers on the peer once
    /// the instance is bound.
    /// </summary>
    [NotNull] public void OnTermination(int value) => _OnTermination.Fire( value);
    [NotNull] public IRdEndpoint<string, RdConnectedPage> AttachToPage => _AttachToPage; 
    [NotNull] public IRdEndpoint<string, Unit> ClosePage => _ClosePage; 
    [NotNull] public IRdEndpoint<Unit, Unit> CloseBrowser => _CloseBrowser; 
    
    /// <summary>
    /// Reads fields in exactly the order Write emits them: id, BrowserId, then the list, the signal
    /// and the three calls. WithId restores the read id so the rebuilt instance pairs with its
    /// counterpart; changing the order in one delegate and not the other misreads every later
    /// field.
    /// </summary>
    public static CtxReadDelegate<RdBrowserInstance> Read = (ctx, reader) => {
      var id = RdId.Read(reader);
      string BrowserId_ = reader.ReadString();
      var availablePages = RdList<RdPageInfo>.Read(ctx, reader, RdPageInfo.Read, RdPageInfo.Write);
      var onTermination = RdSignal<int>.Read(ctx, reader, Serializers.ReadInt, Serializers.WriteInt);
      var attachToPage = RdCall<string, RdConnectedPage>.Read(ctx, reader, Serializers.ReadString, Serializers.WriteString, RdConnectedPage.Read, RdConnectedPage.Write);
      var closePage = RdCall<string, Unit>.Read(ctx, reader, Serializers.ReadString, Serializers.WriteString, Serializers.ReadVoid, Serializers.WriteVoid);
      var closeBrowser = RdCall<Unit, Unit>.Read(ctx, reader, Serializers.ReadVoid, Serializers.WriteVoid, Serializers.ReadVoid, Serializers.WriteVoid);
      return new RdBrowserInstance(BrowserId_, availablePages, onTermination, attachToPage, closePage, closeBrowser).WithId(id);
    };
    
    /// <summary>
    /// Writes the RdId first so the reader can restore identity, then each member in the order Read
    /// expects.
    /// </summary>
    public static CtxWriteDelegate<RdBrowserInstance> Write = (ctx, writer, value) => {
      value.RdId.Write(writer);
      writer.Write(value.BrowserId);
      RdList<RdPageInfo>.Write(ctx, writer,  value._AvailablePages);
      RdSignal<int>.Write(ctx, writer,  value._OnTermination);
      RdCall<string, RdConnectedPage>.Write(ctx, writer,  value._AttachToPage);
      RdCall<string, Unit>.Write(ctx, writer,  value._ClosePage);
      RdCall<Unit, Unit>.Write(ctx, writer,  value._CloseBrowser);
    };
    
    #region Constructors
    
    /// <summary>
    /// Path used by Read, which supplies members it has already deserialized.
    /// </summary>
    private RdBrowserInstance(
      [NotNull] string browserId, 
      [NotNull] RdList<RdPageInfo> availablePages, 
      [NotNull] RdSignal<int> onTermination, 
      [NotNull] RdCall<string, RdConnectedPage> attachToPage, 
      [NotNull] RdCall<string, Unit> closePage, 
      [NotNull] RdCall<Unit, Unit> closeBrowser
    ) {
      if (browserId == null) throw new System.ArgumentNullException("browserId");
      if (availablePages == null) throw new System.ArgumentNullException("availablePages");
      if (onTermination == null) throw new System.ArgumentNullException("onTermination");
      if (attachToPage == null) throw new System.ArgumentNullException("attachToPage");
      if (closePage == null) throw new System.ArgumentNullException("closePage");
      if (closeBrowser == null) throw new System.ArgumentNullException("closeBrowser");
      
      BrowserId = browserId;
      _AvailablePages = availablePages;
      _OnTermination = onTermination;
      _AttachToPage = attachToPage;
      _ClosePage = closePage;
      _CloseBrowser = closeBrowser;
      
      // Only the Rd members are registered as children, since BrowserId travels by value instead.
      BindableChildren.Add(new KeyValuePair<string, object>("availablePages", _AvailablePages));
      BindableChildren.Add(new KeyValuePair<string, object>("onTermination", _OnTermination));
      BindableChildren.Add(new KeyValuePair<string, object>("attachToPage", _AttachToPage));
      BindableChildren.Add(new KeyValuePair<string, object>("closePage", _ClosePage));
      BindableChildren.Add(new KeyValuePair<string, object>("closeBrowser", _CloseBrowser));
    }
    
    /// <summary>
    /// Public path: takes only the browser id and creates empty members with their serializers,
    /// e.g. attachToPage sends a string and returns an RdConnectedPage, and closePage sends a
    /// string and returns nothing (Unit).
    /// </summary>
    public RdBrowserInstance(
      [NotNull] string browserId
    ) : this(
      browserId, 
      new RdList<RdPageInfo>(RdPageInfo.Read, RdPageInfo.Write, 1L),
      new RdSignal<int>(Serializers.ReadInt, Serializers.WriteInt),
      new RdCall<string, RdConnectedPage>(Serializers.ReadString, Serializers.WriteString, RdConnectedPage.Read, RdConnectedPage.Write),
      new RdCall<string, Unit>(Serializers.ReadString, Serializers.WriteString, Serializers.ReadVoid, Serializers.WriteVoid),
      new RdCall<Unit, Unit>(Serializers.ReadVoid, Serializers.WriteVoid, Serializers.ReadVoid, Serializers.WriteVoid)
    ) {}
    #endregion
    
    #region Equals
    #endregion

    #region Methods
    /// <summary>
    /// Same layout as the model's Print, with browserId printed first.
    /// </summary>
    public override void Print(PrettyPrinter printer) {
      printer.Println("RdBrowserInstance (");
      using (printer.IndentCookie()) {
        printer.Print("browserId = "); BrowserId.PrintEx(printer); printer.Println();
        printer.Print("availablePages = "); _AvailablePages.PrintEx(printer); printer.Println();
        printer.Print("onTermination = "); _OnTermination.PrintEx(printer); printer.Println();
        printer.Print("attachToPage = "); _AttachToPage.PrintEx(printer); printer.Println();
        printer.Print("closePage = "); _ClosePage.PrintEx(printer); printer.Println();
        printer.Print("closeBrowser = "); _CloseBrowser.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    
    public override string ToString() {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    #endregion
  }
  
  /// <summary>
  /// <p>Represents a request to connect to a Chrome browser.</p>
  /// </summary>
  public sealed class RdChromeAttachRequest : IPrintable, IEquatable<RdChromeAttachRequest> {
    [NotNull] public string UserProfileFolder { get; private set; }
    
    /// <summary>
    /// The request is a value on the wire: just the profile folder string with no RdId, rebuilt as
    /// a new object on every read.
    /// </summary>
    public static CtxReadDelegate<RdChromeAttachRequest> Read = (ctx, reader) => {
      string UserProfileFolder_ = reader.ReadString();
      return new RdChromeAttachRequest(UserProfileFolder_);
    };
    
    public static CtxWriteDelegate<RdChromeAttachRequest> Write = (ctx, writer, value) => {
      writer.Write(value.UserProfileFolder);
    };
    
    #region Constructors
    
    public RdChromeAttachRequest(
      [NotNull] string userProfileFolder
    ) {
      if (userProfileFolder == null) throw new System.ArgumentNullException("userProfileFolder");
      
      UserProfileFolder = userProfileFolder;
    }

    /// <summary>
    /// <p>Deconstruct method for RdChromeAttachRequest</p>
    /// </summary>
    public void Deconstruct([NotNull] out string userProfileFolder) {
      userProfileFolder = UserProfileFolder;
    }
    #endregion
    
    #region Equals
    /// <summary>
    /// Requires an exact type match and then defers to the typed Equals, which compares the folder
    /// strings ordinally.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj is null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != GetType()) return false;
      return Equals((RdChromeAttachRequest) obj);
    }
    
    public bool Equals(RdChromeAttachRequest other) {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      return UserProfileFolder == other.UserProfileFolder;
    }
    
    /// <summary>
    /// With one field, the hash equals the folder's own string hash, since 0 * 31 + h gives h (for
    /// h = 7 the result is 7); unchecked keeps a wrapping multiply from throwing in a checked
    /// build.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        var hash = 0;
        hash = hash * 31 + UserProfileFolder.GetHashCode();
        return hash;
      }
    }
    #endregion

    #region Methods
    public void Print(PrettyPrinter printer) {
      printer.Println("RdChromeAttachRequest (");
      using (printer.IndentCookie()) {
        printer.Print("userProfileFolder = "); UserProfileFolder.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    
    public override string ToString() {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    #endregion
  }
}
