/*
 * Carries one remote call, evaluateTexture, which takes UnityTextureAdditionalActionParams and
 * answers with UnityTextureAdditionalActionResult, as an AdditionalObjectPropertiesData. The
 * public constructor builds a fresh call from those two types' Read and Write delegates. Read
 * instead rebuilds the call from the stream with the same delegates. Both paths end in the private
 * constructor, which null-checks the call, stores it and registers it as a named bindable child.
 * Write emits the RdId and then the call, which is the order Read consumes them.
 */
using JetBrains.Annotations;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Util;
using JetBrains.Rider.Model.DebuggerWorker;
using JetBrains.Serialization;
using System;
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.Diagnostics;
using JetBrains.Platform.RdFramework;
using JetBrains.Platform.RdFramework.Base;
using JetBrains.Platform.RdFramework.Impl;
using JetBrains.Platform.RdFramework.Tasks;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Platform.RdFramework.Text;

// ReSharper disable RedundantNameQualifier
// ReSharper disable InconsistentNaming
// ReSharper disable CheckNamespace
// ReSharper disable UnusedParameter.Local

namespace JetBrains.Debugger.Model.Plugins.Unity
{
  #region Custom serializers and user code blocks

  #endregion

  public sealed class UnityTexturePropertiesData : AdditionalObjectPropertiesData
  {
    public UnityTexturePropertiesData() : this(new RdCall<UnityTextureAdditionalActionParams, UnityTextureAdditionalActionResult>(UnityTextureAdditionalActionParams.Read, UnityTextureAdditionalActionParams.Write, UnityTextureAdditionalActionResult.Read, UnityTextureAdditionalActionResult.Write))
    {
    }
    
    
    /// <summary>
    /// The null check runs first, so a null call is never stored or registered. The key string is
    /// the name the call is listed under in BindableChildren, and Print uses the same label.
    /// </summary>
    private UnityTexturePropertiesData([NotNull] RdCall<UnityTextureAdditionalActionParams, UnityTextureAdditionalActionResult> evaluateTexture) : base()
    {
      if (evaluateTexture == null) throw new ArgumentNullException("evaluateTexture");
      
      _EvaluateTexture = evaluateTexture;
      BindableChildren.Add(new KeyValuePair<string, object>("evaluateTexture", _EvaluateTexture));
    }
    
    #region Constants, Statics and Descriptors
    
    public static CtxReadDelegate<UnityTexturePropertiesData> Read = (SerializationCtx ctx, UnsafeReader reader) => 
    {
      var _id = RdId.Read(reader);
      var evaluateTexture = RdCall<UnityTextureAdditionalActionParams, UnityTextureAdditionalActionResult>.Read(ctx, reader, UnityTextureAdditionalActionParams.Read, UnityTextureAdditionalActionParams.Write, UnityTextureAdditionalActionResult.Read, UnityTextureAdditionalActionResult.Write);
      return new UnityTexturePropertiesData(evaluateTexture).WithId(_id);
    };
    
    public static CtxWriteDelegate<UnityTexturePropertiesData> Write = (SerializationCtx ctx, UnsafeWriter writer, UnityTexturePropertiesData value) => 
    {
      value.RdId.Write(writer);
      // Writes the concrete RdCall field rather than the EvaluateTexture property, because the
      // property is typed only as the endpoint interface.
      RdCall<UnityTextureAdditionalActionParams, UnityTextureAdditionalActionResult>.Write(ctx, writer, value._EvaluateTexture);
    };
    #endregion
    
    #region Fields
    
    [NotNull]
    private readonly RdCall<UnityTextureAdditionalActionParams, UnityTextureAdditionalActionResult> _EvaluateTexture;
    
    #endregion
    
    #region Properties
    
    /// <summary>
    /// Exposes the call only through IRdEndpoint, so code outside the class works with the endpoint
    /// interface and never gets the RdCall field itself.
    /// </summary>
    [NotNull]
    public IRdEndpoint<UnityTextureAdditionalActionParams, UnityTextureAdditionalActionResult> EvaluateTexture
    {
      get
      {
        return _EvaluateTexture;
      }
    }
    
    #endregion
    
    #region Primary methods
    
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("UnityTexturePropertiesData (");
      using (printer.IndentCookie())
      {
        printer.Print("evaluateTexture = "); _EvaluateTexture.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    #endregion
    
    //custom toString
    public override string ToString()
    {
      var sb = new SingleLinePrettyPrinter();
      Print(sb);
      return sb.ToString();
    }
  }
}
