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
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Util;

namespace JetBrains.Debugger.BrowserHub.Model.BrowserHubToFrontendModel {
  /// <summary>
  /// <p>A root entry point for _external_ RD client.</p>
  /// </summary>
  [PublicAPI]
  public class FrontendToBrowserHubRoot : RdExtBase {
    //constructor
    private FrontendToBrowserHubRoot(){}
    /// <summary>
    /// If this hash differs between the two ends, they were built from different model definitions.
    /// </summary>
    [PublicAPI]
    protected override long SerializationHash => 6155962974629366718L;
    [PublicAPI]
    protected override Action<ISerializers> Register => RegisterDeclaredTypesSerializers;
    [PublicAPI]
    public static void RegisterDeclaredTypesSerializers(ISerializers serializers)
    {
      // RegisterToplevelOnce keeps repeat registration from the recursive self reference and the
      // nested model from running twice.
      serializers.RegisterToplevelOnce(typeof(FrontendToBrowserHubRoot), RegisterDeclaredTypesSerializers);
      serializers.RegisterToplevelOnce(typeof(FrontendToBrowserHubModel), FrontendToBrowserHubModel.RegisterDeclaredTypesSerializers);
    }
    
    public FrontendToBrowserHubRoot(Lifetime lifetime, IProtocol protocol) : this()
    {
      // The root id is derived from a fixed name, so both ends must use the same string to find
      // each other. Identify has to run before binding.
      Identify(protocol.Identities, RdId.Root.Mix("FrontendToBrowserHubRoot"));
    	// Binding ties the root to the lifetime; when the lifetime ends, the model is unbound.
    	this.BindTopLevel(lifetime, protocol, "FrontendToBrowserHubRoot");    	
    }
    
    
    public override void Print(PrettyPrinter printer)
    {
      printer.Println("FrontendToBrowserHubRoot (");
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
