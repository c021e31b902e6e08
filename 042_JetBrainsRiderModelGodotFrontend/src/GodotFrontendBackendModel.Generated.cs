/*
 * Defines the root model that connects the Godot frontend and backend, attached to a Solution as a
 * named extension. It groups two fire-and-forget signals, a request/response call that starts a
 * debugger server and returns an int, four value properties, and the nested settings entity. The
 * construction pattern matches the settings entity: the internal constructor builds each channel
 * with its serializers, and the private constructor validates, stores and registers them.
 * Serializer registration is delegated to IdeRoot's registration method.
 * SolutionGodotFrontendBackendModelEx is the access point that creates or returns the single
 * instance per solution.
 */
#pragma warning disable 162
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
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
  /// Not sealed, unlike the settings entity, and derives from RdExtBase so it can be hosted as an
  /// extension of another Rd object.
  /// </summary>
  public class GodotFrontendBackendModel : RdExtBase
  {
    [NotNull] private readonly RdSignal<Unit> _ActivateRider;
    
    /// <summary>
    /// The signal carries Unit, so firing it sends no payload, only the event itself.
    /// </summary>
    public void ActivateRider() => _ActivateRider.Fire();
    
    /// <summary>
    /// The request carries Unit through the void serializers, and the response is an int read and
    /// written with the int serializers.
    /// </summary>
    [NotNull] private readonly RdCall<Unit, int> _StartDebuggerServer;
    
    [NotNull] public IRdCall<Unit, int> StartDebuggerServer => _StartDebuggerServer;
    
    [NotNull] private readonly RdSignal<TestRunnerOutputEvent> _OnTestRunnerOutputEvent;
    
    /// <summary>
    /// Each call fires one event. Its fields are serialized through TestRunnerOutputEvent.Write.
    /// </summary>
    public void OnTestRunnerOutputEvent(TestRunnerOutputEvent value) => _OnTestRunnerOutputEvent.Fire(value);
    
    [NotNull] private readonly RdProperty<string> _GodotPath;
    
    [NotNull] public IViewableProperty<string> GodotPath => _GodotPath;
    /// <summary>
    /// The settings are a nested bindable entity rather than a property, so they are replaced only
    /// through the constructor, while their own four properties change independently.
    /// </summary>
    [NotNull] public GodotBackendSettings BackendSettings { get; private set; }
    
    [NotNull] private readonly RdProperty<GodotDescriptor> _GodotDescriptor;
    
    [NotNull] public IViewableProperty<GodotDescriptor> GodotDescriptor => _GodotDescriptor;
    
    [NotNull] private readonly RdProperty<bool> _IsGodotProject;
    
    [NotNull] public IViewableProperty<bool> IsGodotProject => _IsGodotProject;
    
    [NotNull] private readonly RdProperty<GodotEditorState> _EditorState;
    
    [NotNull] public IViewableProperty<GodotEditorState> EditorState => _EditorState;
    
    /// <summary>
    /// OptimizeNested is set only on the four RdProperty fields, not on the two signals, the call
    /// or the settings entity.
    /// </summary>
    private GodotFrontendBackendModel([NotNull] RdSignal<Unit> activateRider, [NotNull] RdCall<Unit, int> startDebuggerServer, [NotNull] RdSignal<TestRunnerOutputEvent> onTestRunnerOutputEvent, [NotNull] RdProperty<string> godotPath, [NotNull] GodotBackendSettings backendSettings, [NotNull] RdProperty<GodotDescriptor> godotDescriptor, [NotNull] RdProperty<bool> isGodotProject, [NotNull] RdProperty<GodotEditorState> editorState)  {
      if (activateRider == null) throw new System.ArgumentNullException("activateRider");
      if (startDebuggerServer == null) throw new System.ArgumentNullException("startDebuggerServer");
      if (onTestRunnerOutputEvent == null) throw new System.ArgumentNullException("onTestRunnerOutputEvent");
      if (godotPath == null) throw new System.ArgumentNullException("godotPath");
      if (backendSettings == null) throw new System.ArgumentNullException("backendSettings");
      if (godotDescriptor == null) throw new System.ArgumentNullException("godotDescriptor");
      if (isGodotProject == null) throw new System.ArgumentNullException("isGodotProject");
      if (editorState == null) throw new System.ArgumentNullException("editorState");
      _ActivateRider = activateRider;
      _StartDebuggerServer = startDebuggerServer;
      _OnTestRunnerOutputEvent = onTestRunnerOutputEvent;
      _GodotPath = godotPath;
      BackendSettings = backendSettings;
      _GodotDescriptor = godotDescriptor;
      _IsGodotProject = isGodotProject;
      _EditorState = editorState;
      _GodotPath.OptimizeNested = true;
      _GodotDescriptor.OptimizeNested = true;
      _IsGodotProject.OptimizeNested = true;
      _EditorState.OptimizeNested = true;
      // All eight members, including the nested settings entity, are registered as named children
      // so that they are bound along with the model.
      BindableChildren.Add(new KeyValuePair<string, object>("activateRider", _ActivateRider));
      BindableChildren.Add(new KeyValuePair<string, object>("startDebuggerServer", _StartDebuggerServer));
      BindableChildren.Add(new KeyValuePair<string, object>("onTestRunnerOutputEvent", _OnTestRunnerOutputEvent));
      BindableChildren.Add(new KeyValuePair<string, object>("godotPath", _GodotPath));
      BindableChildren.Add(new KeyValuePair<string, object>("backendSettings", BackendSettings));
      BindableChildren.Add(new KeyValuePair<string, object>("godotDescriptor", _GodotDescriptor));
      BindableChildren.Add(new KeyValuePair<string, object>("isGodotProject", _IsGodotProject));
      BindableChildren.Add(new KeyValuePair<string, object>("editorState", _EditorState));
    }
    /// <summary>
    /// Being internal, only code in this assembly, such as the extension method below, can create a
    /// default model.
    /// </summary>
    internal GodotFrontendBackendModel() : this(
      new RdSignal<Unit>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid),
      new RdCall<Unit, int>(JetBrains.Rd.Impl.Serializers.ReadVoid, JetBrains.Rd.Impl.Serializers.WriteVoid, JetBrains.Rd.Impl.Serializers.ReadInt, JetBrains.Rd.Impl.Serializers.WriteInt),
      new RdSignal<TestRunnerOutputEvent>(TestRunnerOutputEvent.Read, TestRunnerOutputEvent.Write),
      new RdProperty<string>(JetBrains.Rd.Impl.Serializers.ReadString, JetBrains.Rd.Impl.Serializers.WriteString),
      new GodotBackendSettings(),
      new RdProperty<GodotDescriptor>(Godot.FrontendBackend.GodotDescriptor.Read, Godot.FrontendBackend.GodotDescriptor.Write),
      new RdProperty<bool>(JetBrains.Rd.Impl.Serializers.ReadBool, JetBrains.Rd.Impl.Serializers.WriteBool),
      new RdProperty<GodotEditorState>(ReadGodotEditorState, WriteGodotEditorState)
    )
    {}
    #region Constants
	  protected override long SerializationHash => 1697740234132483707L;
	  
    #endregion
  #region Reader

    public static JetBrains.Rd.CtxReadDelegate<GodotEditorState> ReadGodotEditorState = JetBrains.Rd.Impl.Serializers.ReadEnum<GodotEditorState>;
    #endregion

  #region Writer
    public static JetBrains.Rd.CtxWriteDelegate<GodotEditorState> WriteGodotEditorState = JetBrains.Rd.Impl.Serializers.WriteEnum<GodotEditorState>;
    #endregion

    #region Serializer Registration
  	/// <summary>
  	/// Hands the base class the static registration method to run against its serializers.
  	/// </summary>
  	protected override Action<JetBrains.Rd.ISerializers> Register => RegisterDeclaredTypesSerializers;
  	
    /// <summary>
    /// Registration is keyed by typeof(IdeRoot) through RegisterToplevelOnce, so IdeRoot's declared
    /// types are registered only once per serializers instance.
    /// </summary>
    public static void RegisterDeclaredTypesSerializers(JetBrains.Rd.ISerializers serializers)
    {
      serializers.RegisterToplevelOnce(typeof(IdeRoot), IdeRoot.RegisterDeclaredTypesSerializers);
    }
    #endregion
  
  
    #region Additional methods
    /// <summary>
    /// Prints the signals and the call through PrintEx as well as the property values, one indented
    /// line each.
    /// </summary>
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("GodotFrontendBackendModel (");
      using(printer.IndentCookie())
      {
        printer.Print("activateRider = "); _ActivateRider.PrintEx(printer); printer.Println();
        printer.Print("startDebuggerServer = "); _StartDebuggerServer.PrintEx(printer); printer.Println();
        printer.Print("onTestRunnerOutputEvent = "); _OnTestRunnerOutputEvent.PrintEx(printer); printer.Println();
        printer.Print("godotPath = "); _GodotPath.PrintEx(printer); printer.Println();
        printer.Print("backendSettings = "); BackendSettings.PrintEx(printer); printer.Println();
        printer.Print("godotDescriptor = "); _GodotDescriptor.PrintEx(printer); printer.Println();
        printer.Print("isGodotProject = "); _IsGodotProject.PrintEx(printer); printer.Println();
        printer.Print("editorState = "); _EditorState.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override String ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    #endregion
  }
  public static class SolutionGodotFrontendBackendModelEx
  {
    
    /// <summary>
    /// GetOrCreateExtension runs the factory only when no extension named
    /// "godotFrontendBackendModel" exists yet. Later calls return the same model for that solution.
    /// </summary>
    public static GodotFrontendBackendModel GetGodotFrontendBackendModel(this Solution solution)
    {
      return solution.GetOrCreateExtension(@"godotFrontendBackendModel", () => new GodotFrontendBackendModel());
    }
  }
}
