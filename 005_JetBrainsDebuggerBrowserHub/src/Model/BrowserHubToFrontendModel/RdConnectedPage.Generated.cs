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
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Util;
using JetBrains.Serialization;

namespace JetBrains.Debugger.BrowserHub.Model.BrowserHubToFrontendModel {
  /// <summary>
  /// <p>Represents an already connected (by extension) page for an _external_ RD client.</p>
  /// </summary>
  [PublicAPI]
  public sealed class RdConnectedPage : RdBindableBase {
    /// <summary>
    /// Reactive list of runtime descriptions; each element is encoded with the RdMonoRuntimeInfo
    /// delegates.
    /// </summary>
    [NotNull] private readonly RdList<RdMonoRuntimeInfo> _AvailableMonoRuntimes;
    /// <summary>
    /// Reactive list of plain ints, encoded with the library's int delegates.
    /// </summary>
    [NotNull] private readonly RdList<Int32> _ConnectedMonoRuntimes;
    /// <summary>
    /// Signal with no payload; the Unit type means only the event itself is sent.
    /// </summary>
    [NotNull] private readonly RdSignal<Unit> _OnRefresh;
    /// <summary>
    /// Signal carrying a string payload.
    /// </summary>
    [NotNull] private readonly RdSignal<string> _OnNavigate;
    /// <summary>
    /// Signal carrying an int payload.
    /// </summary>
    [NotNull] private readonly RdSignal<int> _OnDestroy;
    /// <summary>
    /// Call with no argument and no result, so the caller learns only that it completed or failed.
    /// </summary>
    [NotNull] private readonly RdCall<Unit, Unit> _Close;
  
    /// <summary>
    /// PageId is a plain string rather than a reactive property, so it is fixed at construction and
    /// travels only through Write and Read.
    /// </summary>
    [NotNull] public string PageId { get; private set; }
    [NotNull] public IViewableList<RdMonoRuntimeInfo> AvailableMonoRuntimes => _AvailableMonoRuntimes;
    [NotNull] public IViewableList<Int32> ConnectedMonoRuntimes => _ConnectedMonoRuntimes;
    /// <summary>
    /// This method and the two after it only fire the matching signal with the given value.
    /// </summary>
    [NotNull] public void OnRefresh() { _OnRefresh.Fire();  }
    [NotNull] public void OnNavigate(string value) { _OnNavigate.Fire(value);  }
    [NotNull] public void OnDestroy(int value) { _OnDestroy.Fire(value);  }
    /// <summary>
    /// Exposed as an endpoint, so this side handles close requests rather than sending them.
    /// </summary>
    [NotNull] public IRdEndpoint<Unit, Unit> Close => _Close;
  
    /// <summary>
    /// Shared by the public constructor, which passes new children, and by Read, which passes
    /// children decoded from the stream, so both paths get the same checks and registration.
    /// </summary>
    private RdConnectedPage([NotNull] string pageId, [NotNull] RdList<RdMonoRuntimeInfo> availableMonoRuntimes, [NotNull] RdList<Int32> connectedMonoRuntimes, [NotNull] RdSignal<Unit> onRefresh, [NotNull] RdSignal<string> onNavigate, [NotNull] RdSignal<int> onDestroy, [NotNull] RdCall<Unit, Unit> close)
    {
      // Any null argument throws ArgumentNullException before any field is assigned.
      if (pageId == null) throw new ArgumentNullException("pageId");
      if (availableMonoRuntimes == null) throw new ArgumentNullException("availableMonoRuntimes");
      if (connectedMonoRuntimes == null) throw new ArgumentNullException("connectedMonoRuntimes");
      if (onRefresh == null) throw new ArgumentNullException("onRefresh");
      if (onNavigate == null) throw new ArgumentNullException("onNavigate");
      if (onDestroy == null) throw new ArgumentNullException("onDestroy");
      if (close == null) throw new ArgumentNullException("close");
      
      PageId = pageId;
      _AvailableMonoRuntimes = availableMonoRuntimes;
      _ConnectedMonoRuntimes = connectedMonoRuntimes;
      _OnRefresh = onRefresh;
      _OnNavigate = onNavigate;
      _OnDestroy = onDestroy;
      _Close = close;
      
      // Set in the shared constructor so that lists built fresh and lists read from the stream get
      // the same setting.
      _AvailableMonoRuntimes.OptimizeNested = true;
      _ConnectedMonoRuntimes.OptimizeNested = true;
      
      // Each child is registered by name so binding the page binds it too; a child missing here
      // would not be connected.
      BindableChildren.Add(new KeyValuePair<string, object>("availableMonoRuntimes", _AvailableMonoRuntimes));
      BindableChildren.Add(new KeyValuePair<string, object>("connectedMonoRuntimes", _ConnectedMonoRuntimes));
      BindableChildren.Add(new KeyValuePair<string, object>("onRefresh", _OnRefresh));
      BindableChildren.Add(new KeyValuePair<string, object>("onNavigate", _OnNavigate));
      BindableChildren.Add(new KeyValuePair<string, object>("onDestroy", _OnDestroy));
      BindableChildren.Add(new KeyValuePair<string, object>("close", _Close));
    }
    
    /// <summary>
    /// Creates a new page whose children are built with the same serializer delegates that Read
    /// below passes for them.
    /// </summary>
    public RdConnectedPage([NotNull] string pageId) : this(
      pageId,
      new RdList<RdMonoRuntimeInfo>(RdMonoRuntimeInfo.Read, RdMonoRuntimeInfo.Write, 1L),
      new RdList<Int32>(JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt, 1L),
      new RdSignal<Unit>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid),
      new RdSignal<string>(JetBrains.Rd.Impl.Serializers.ReadString, JetBrains.Rd.Impl.Serializers.WriteString),
      new RdSignal<int>(JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt),
      new RdCall<Unit, Unit>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid)
    )
    {}
    
    /// <summary>
    /// Prints the page id and then each child, in the order they are declared.
    /// </summary>
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("RdConnectedPage (");
      using (printer.IndentCookie()) {
        printer.Print("pageId = "); PageId.PrintEx(printer); printer.Println();
        printer.Print("availableMonoRuntimes = "); _AvailableMonoRuntimes.PrintEx(printer); printer.Println();
        printer.Print("connectedMonoRuntimes = "); _ConnectedMonoRuntimes.PrintEx(printer); printer.Println();
        printer.Print("onRefresh = "); _OnRefresh.PrintEx(printer); printer.Println();
        printer.Print("onNavigate = "); _OnNavigate.PrintEx(printer); printer.Println();
        printer.Print("onDestroy = "); _OnDestroy.PrintEx(printer); printer.Println();
        printer.Print("close = "); _Close.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    
    /// <summary>
    /// Read decodes fields in exactly the order Write encodes them: id, pageId, both lists, the
    /// three signals, then the call; changing one order without the other would misread the stream.
    /// </summary>
    public static CtxReadDelegate<RdConnectedPage> Read = (SerializationCtx ctx, UnsafeReader reader) =>
    {
      // The id is read first and applied through WithId after construction, so the page keeps the
      // identity it was written with.
      var id = RdId.Read(reader);
      var pageId = reader.ReadString();
      var availableMonoRuntimes = RdList<RdMonoRuntimeInfo>.Read(ctx, reader, RdMonoRuntimeInfo.Read, RdMonoRuntimeInfo.Write);
      var connectedMonoRuntimes = RdList<Int32>.Read(ctx, reader, JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt);
      var onRefresh = RdSignal<Unit>.Read(ctx, reader, JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid);
      var onNavigate = RdSignal<string>.Read(ctx, reader, JetBrains.Rd.Impl.Serializers.ReadString, JetBrains.Rd.Impl.Serializers.WriteString);
      var onDestroy = RdSignal<int>.Read(ctx, reader, JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt);
      var close = RdCall<Unit, Unit>.Read(ctx, reader, JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid);
      // Goes through the private constructor, so decoded parts get the same null checks and child
      // registration as new ones.
      return new RdConnectedPage(pageId, availableMonoRuntimes, connectedMonoRuntimes, onRefresh, onNavigate, onDestroy, close).WithId(id);
    };
    
    /// <summary>
    /// Mirror of Read; any field added here must be read at the same position there.
    /// </summary>
    public static CtxWriteDelegate<RdConnectedPage> Write = (SerializationCtx ctx, UnsafeWriter writer, RdConnectedPage value) =>
    {
      // The page's own id goes first, ahead of its data, matching the first step of Read.
      value.RdId.Write(writer);
      writer.Write(value.PageId);
      RdList<RdMonoRuntimeInfo>.Write(ctx, writer, value._AvailableMonoRuntimes);
      RdList<Int32>.Write(ctx, writer, value._ConnectedMonoRuntimes);
      RdSignal<Unit>.Write(ctx, writer, value._OnRefresh);
      RdSignal<string>.Write(ctx, writer, value._OnNavigate);
      RdSignal<int>.Write(ctx, writer, value._OnDestroy);
      RdCall<Unit, Unit>.Write(ctx, writer, value._Close);
    };
  }
}
