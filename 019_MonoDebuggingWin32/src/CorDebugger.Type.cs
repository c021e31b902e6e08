using Debugger.Common.DataStructures;
using JetBrains.Annotations;
using JetBrains.Collections;
using JetBrains.Collections.ViewableCollections;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.HabitatDetector;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Evaluation;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.AtomicValues;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Debugee.Runtime.Execution;
using Mono.Debugging.Evaluation;
using Mono.Debugging.Metadata;
using Mono.Debugging.TypeSystem.KnownTypes;
using Mono.Debugging.TypeSystem.KnownTypes.Predefined;
using Mono.Debugging.Utils;
using Mono.Debugging.Win32.CorMethodCalls;
using Mono.Debugging.Win32.Frames;

namespace Mono.Debugging.Win32
{
  /// <summary>
  /// Session component attributes in this backend name this type. The constructor is protected, so
  /// only derived types such as the CoreClr ones can be created.
  /// </summary>
  public class CorDebuggerType : DebuggerType
  {
    protected CorDebuggerType()
    {
    }
  }
}
