using System.Collections.Generic;
using System.Linq;
using JetBrains.Core;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Serialization;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// One open designer: the form's CodeDom unit (JSON) and resources as the IDE sends them, and the signals and
  /// properties both ends use while it is open.
  /// </summary>
  public class DesignerModel : RdBindableBase
  {
    public DesignerModel(string designerTree, string[] thirdPartyAssemblies, string[] existingHandlers, string[] typeToAssemblyCache, DesignerResourceFile[] fileResources)
    {
      DesignerTree = designerTree;
      ThirdPartyAssemblies = thirdPartyAssemblies;
      ExistingHandlers = existingHandlers;
      TypeToAssemblyCache = typeToAssemblyCache;
      FileResources = fileResources;
      Focused = Child("focused", new RdProperty<bool>(Serializers.ReadBool, Serializers.WriteBool));
      RootWindowId = Child("rootWindowId", new RdProperty<long>(Serializers.ReadLong, Serializers.WriteLong));
      ProcessWindowId = Child("processWindowId", new RdProperty<string>(Serializers.ReadString, Serializers.WriteString));
      DesignerState = Child("designerState", new RdProperty<ExternalDesignerState>(Serializers.ReadEnum<ExternalDesignerState>, Serializers.WriteEnum));
      ErrorMessage = Child("errorMessage", new RdProperty<ExternalException>(ExternalException.Read, ExternalException.Write));
      SelectedToolboxItem = Child("selectedToolboxItem", new RdProperty<string>(Serializers.ReadString, Serializers.WriteString));
      ClearToolboxSelection = Child("clearToolboxSelection", new RdSignal<Unit>(Serializers.ReadVoid, Serializers.WriteVoid));
      GenerateEventHandler = Child("generateEventHandler", new RdSignal<string>(Serializers.ReadString, Serializers.WriteString));
      ShowEventHandler = Child("showEventHandler", new RdSignal<string>(Serializers.ReadString, Serializers.WriteString));
      UpdateDesignerInfo = Child("updateDesignerInfo", new RdSignal<DesignerStructureUpdate>(DesignerStructureUpdate.Read, DesignerStructureUpdate.Write));
      RequestUpdate = Child("requestUpdate", new RdSignal<bool>(Serializers.ReadBool, Serializers.WriteBool));
      ReloadSurface = Child("reloadSurface", new RdSignal<string>(Serializers.ReadString, Serializers.WriteString));
      TestModel = Child("testModel", new TestWinFormsDesignModel());
    }

    public string DesignerTree { get; }

    public string[] ThirdPartyAssemblies { get; }

    /// <summary>Event handler methods the form's code already has, as "Component.Event=Method".</summary>
    public string[] ExistingHandlers { get; }

    /// <summary>"TypeFullName|AssemblyFullName" pairs the designer resolved before.</summary>
    public string[] TypeToAssemblyCache { get; }

    public DesignerResourceFile[] FileResources { get; }

    public RdProperty<bool> Focused { get; }

    public RdProperty<long> RootWindowId { get; }

    public RdProperty<string> ProcessWindowId { get; }

    public RdProperty<ExternalDesignerState> DesignerState { get; }

    public RdProperty<ExternalException> ErrorMessage { get; }

    /// <summary>The type name of the toolbox item to place with the next click, or null.</summary>
    public RdProperty<string> SelectedToolboxItem { get; }

    public RdSignal<Unit> ClearToolboxSelection { get; }

    /// <summary>A handler method name the IDE should add to the form's code.</summary>
    public RdSignal<string> GenerateEventHandler { get; }

    /// <summary>A handler method name the IDE should navigate to.</summary>
    public RdSignal<string> ShowEventHandler { get; }

    public RdSignal<DesignerStructureUpdate> UpdateDesignerInfo { get; }

    /// <summary>Asks for an update; true forces one even when nothing changed.</summary>
    public RdSignal<bool> RequestUpdate { get; }

    /// <summary>A new CodeDom unit (JSON) to load in place of the current one.</summary>
    public RdSignal<string> ReloadSurface { get; }

    public TestWinFormsDesignModel TestModel { get; }

    /// <summary>Its RdId, then the data fields; the reactive members take ids from the model's.</summary>
    public static DesignerModel Read(SerializationCtx ctx, UnsafeReader reader)
    {
      var id = RdId.Read(reader);
      var model = new DesignerModel(reader.ReadString(), ReadStrings(reader), ReadStrings(reader), ReadStrings(reader),
        Enumerable.Range(0, reader.ReadInt()).Select(_ => DesignerResourceFile.Read(ctx, reader)).ToArray());
      model.Identify(null, id);
      return model;
    }

    public static void Write(SerializationCtx ctx, UnsafeWriter writer, DesignerModel value)
    {
      value.RdId.Write(writer);
      writer.Write(value.DesignerTree);
      WriteStrings(writer, value.ThirdPartyAssemblies);
      WriteStrings(writer, value.ExistingHandlers);
      WriteStrings(writer, value.TypeToAssemblyCache);
      writer.Write(value.FileResources.Length);
      foreach (var file in value.FileResources) DesignerResourceFile.Write(ctx, writer, file);
    }

    private static string[] ReadStrings(UnsafeReader reader) => Enumerable.Range(0, reader.ReadInt()).Select(_ => reader.ReadString()).ToArray();

    private static void WriteStrings(UnsafeWriter writer, string[] values)
    {
      writer.Write(values.Length);
      foreach (var value in values) writer.Write(value);
    }

    private T Child<T>(string name, T child)
    {
      BindableChildren.Add(new KeyValuePair<string, object>(name, child));
      return child;
    }
  }
}
