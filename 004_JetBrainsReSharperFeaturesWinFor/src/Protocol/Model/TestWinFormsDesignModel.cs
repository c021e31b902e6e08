using System.Collections.Generic;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  /// <summary>
  /// What tests (and the headless mode) ask a designer to do in place of a person at the surface.
  /// </summary>
  public class TestWinFormsDesignModel : RdBindableBase
  {
    public TestWinFormsDesignModel()
    {
      ForceGenerateEventHandler = Child("forceGenerateEventHandler", new RdSignal<string>(Serializers.ReadString, Serializers.WriteString));
      ForceAddElementToSurface = Child("forceAddElementToSurface", new RdSignal<string>(Serializers.ReadString, Serializers.WriteString));
      ForceGenerateGlobalResource = Child("forceGenerateGlobalResource", new RdSignal<TestResourceGenerationInfo>(TestResourceGenerationInfo.Read, TestResourceGenerationInfo.Write));
    }

    /// <summary>The name of a control whose default event gets a handler.</summary>
    public RdSignal<string> ForceGenerateEventHandler { get; }

    /// <summary>The name of a control (empty: the form's first) that receives the selected toolbox item.</summary>
    public RdSignal<string> ForceAddElementToSurface { get; }

    public RdSignal<TestResourceGenerationInfo> ForceGenerateGlobalResource { get; }

    private T Child<T>(string name, T child)
    {
      BindableChildren.Add(new KeyValuePair<string, object>(name, child));
      return child;
    }
  }
}
