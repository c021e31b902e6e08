#pragma warning disable 162
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Util;
using JetBrains.Serialization;
using JetBrains.Collections.Viewable;
using JetBrains.Core;

namespace JetBrains.Rider.Model.Godot.FrontendBackend
{
  /// <summary>
  /// Keeps no value of its own beyond its id and the four child properties, so all of its state
  /// travels through those properties.
  /// </summary>
  public sealed class GodotBackendSettings : RdBindableBase
  {
    /// <summary>
    /// The concrete RdProperty stays private so outside code sees only the IViewableProperty view,
    /// while the static Write delegate in this class can still pass the concrete property to
    /// RdProperty.Write.
    /// </summary>
    [NotNull] private readonly RdProperty<bool> _EnableDebuggerExtensions;
    
    [NotNull] public IViewableProperty<bool> EnableDebuggerExtensions => _EnableDebuggerExtensions;
    
    [NotNull] private readonly RdProperty<LanguageServerConnectionMode> _LspConnectionMode;
    
    [NotNull] public IViewableProperty<LanguageServerConnectionMode> LspConnectionMode => _LspConnectionMode;
    
    /// <summary>
    /// No range check is applied anywhere in this class, so any int, including zero or a negative
    /// number, is stored and serialized as given.
    /// </summary>
    [NotNull] private readonly RdProperty<int> _RemoteHostPort;
    
    [NotNull] public IViewableProperty<int> RemoteHostPort => _RemoteHostPort;
    
    [NotNull] private readonly RdProperty<bool> _UseDynamicPort;
    
    [NotNull] public IViewableProperty<bool> UseDynamicPort => _UseDynamicPort;
    
    /// <summary>
    /// Every null check runs before any field is assigned, so a null argument throws
    /// ArgumentNullException and no partially built instance is returned.
    /// </summary>
    private GodotBackendSettings([NotNull] RdProperty<bool> enableDebuggerExtensions, [NotNull] RdProperty<LanguageServerConnectionMode> lspConnectionMode, [NotNull] RdProperty<int> remoteHostPort, [NotNull] RdProperty<bool> useDynamicPort)  {
      if (enableDebuggerExtensions == null) throw new System.ArgumentNullException("enableDebuggerExtensions");
      if (lspConnectionMode == null) throw new System.ArgumentNullException("lspConnectionMode");
      if (remoteHostPort == null) throw new System.ArgumentNullException("remoteHostPort");
      if (useDynamicPort == null) throw new System.ArgumentNullException("useDynamicPort");
      _EnableDebuggerExtensions = enableDebuggerExtensions;
      _LspConnectionMode = lspConnectionMode;
      _RemoteHostPort = remoteHostPort;
      _UseDynamicPort = useDynamicPort;
      _EnableDebuggerExtensions.OptimizeNested = true;
      _LspConnectionMode.OptimizeNested = true;
      _RemoteHostPort.OptimizeNested = true;
      _UseDynamicPort.OptimizeNested = true;
      // Registering each property as a named child lets it take part in binding together with this
      // entity; the names match the labels that Print writes.
      BindableChildren.Add(new KeyValuePair<string, object>("enableDebuggerExtensions", _EnableDebuggerExtensions));
      BindableChildren.Add(new KeyValuePair<string, object>("lspConnectionMode", _LspConnectionMode));
      BindableChildren.Add(new KeyValuePair<string, object>("remoteHostPort", _RemoteHostPort));
      BindableChildren.Add(new KeyValuePair<string, object>("useDynamicPort", _UseDynamicPort));
    }
    /// <summary>
    /// The bool and int properties use the library's stock serializers, while the enum property
    /// uses the static delegates declared below, which are initialized before any instance exists.
    /// </summary>
    public GodotBackendSettings() : this(
    new RdProperty<bool>(JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool),
      new RdProperty<LanguageServerConnectionMode>(ReadLanguageServerConnectionMode, WriteLanguageServerConnectionMode),
      new RdProperty<int>(JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt),
      new RdProperty<bool>(JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool)) {}
  #region Reader
    
    /// <summary>
    /// Reads the entity id first and then each property in the exact order Write emits them.
    /// Swapping two lines here or in Write would feed bytes to the wrong serializer, for example an
    /// int read where a bool was written.
    /// </summary>
    public static JetBrains.Rd.CtxReadDelegate<GodotBackendSettings> Read = (ctx, reader) =>
    {
      var id = RdId.Read(reader);
      var _EnableDebuggerExtensions = RdProperty<bool>.Read(ctx, reader, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool);
      var _LspConnectionMode = RdProperty<LanguageServerConnectionMode>.Read(ctx, reader, ReadLanguageServerConnectionMode, WriteLanguageServerConnectionMode);
      var _RemoteHostPort = RdProperty<int>.Read(ctx, reader, JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt);
      var _UseDynamicPort = RdProperty<bool>.Read(ctx, reader, JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool);
      // WithId attaches the id read from the stream, so the rebuilt object keeps the identity of
      // the one that was written.
      return new GodotBackendSettings(_EnableDebuggerExtensions, _LspConnectionMode, _RemoteHostPort, _UseDynamicPort).WithId(id);
    };
    /// <summary>
    /// The constructor and Read share this one enum reader, so both paths decode the connection
    /// mode the same way.
    /// </summary>
    public static JetBrains.Rd.CtxReadDelegate<LanguageServerConnectionMode> ReadLanguageServerConnectionMode = JetBrains.Rd.Impl.Serializers.ReadEnum<LanguageServerConnectionMode>;
    #endregion
    #region Writer
    
    /// <summary>
    /// The value must not be null, since its id and private fields are dereferenced directly.
    /// </summary>
    public static JetBrains.Rd.CtxWriteDelegate<GodotBackendSettings> Write = (ctx, writer, value) =>
    {
      value.RdId.Write(writer);
      RdProperty<bool>.Write(ctx, writer, value._EnableDebuggerExtensions);
      RdProperty<LanguageServerConnectionMode>.Write(ctx, writer, value._LspConnectionMode);
      RdProperty<int>.Write(ctx, writer, value._RemoteHostPort);
      RdProperty<bool>.Write(ctx, writer, value._UseDynamicPort);
    };
    public static JetBrains.Rd.CtxWriteDelegate<LanguageServerConnectionMode> WriteLanguageServerConnectionMode = JetBrains.Rd.Impl.Serializers.WriteEnum<LanguageServerConnectionMode>;
    #endregion

    #region Additional methods
    /// <summary>
    /// Prints a header, then one indented "name = value" line per property inside IndentCookie,
    /// then a closing parenthesis once the indent scope ends.
    /// </summary>
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("GodotBackendSettings (");
      using(printer.IndentCookie())
      {
        printer.Print("enableDebuggerExtensions = "); _EnableDebuggerExtensions.PrintEx(printer); printer.Println();
        printer.Print("lspConnectionMode = "); _LspConnectionMode.PrintEx(printer); printer.Println();
        printer.Print("remoteHostPort = "); _RemoteHostPort.PrintEx(printer); printer.Println();
        printer.Print("useDynamicPort = "); _UseDynamicPort.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    /// <summary>
    /// The single-line printer yields the same content as Print, flattened onto one line.
    /// </summary>
    public override String ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    #endregion
  }
}
