/*
 * An Rd protocol extension carrying one asynchronous call: it takes a string and returns a list of
 * RdExpandedMacro. The internal constructor builds that call from string serializers and list
 * serializers wrapped around RdExpandedMacro.Read/Write. The private constructor marks the call
 * Async and registers it as a named bindable child. A Solution extension method creates the model
 * once per solution and returns the same instance afterwards.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Util;
using JetBrains.Rider.Model;
using JetBrains.Collections;
using JetBrains.Serialization;

namespace JetBrains.Rider.Plugins.Renderdoc.Model.FrontendBackend
{
    /// <summary>
    /// Model for frontend -> backend requests on RenderDoc part
    /// </summary>
    public class RenderdocFrontendBackendModel : RdExtBase
    {
        /// <summary>
        /// Exposed only as an endpoint, so code holding the model handles incoming requests and
        /// cannot start calls through this property.
        /// </summary>
        [NotNull]
        public IRdEndpoint<string, List<RdExpandedMacro>> OpenFileAndGetMacroCallExpansions => _OpenFileAndGetMacroCallExpansions;
        
        //constructor
        private RenderdocFrontendBackendModel([NotNull] RdCall<string, List<RdExpandedMacro>> openFileAndGetMacroCallExpansions)
        {
            if (openFileAndGetMacroCallExpansions == null) throw new System.ArgumentNullException("openFileAndGetMacroCallExpansions");
            _OpenFileAndGetMacroCallExpansions = openFileAndGetMacroCallExpansions;
            _OpenFileAndGetMacroCallExpansions.Async = true;
            // This name identifies the child within the extension and must match the name the
            // other protocol side uses for this call.
            BindableChildren.Add(new System.Collections.Generic.KeyValuePair<string, object>("openFileAndGetMacroCallExpansions", _OpenFileAndGetMacroCallExpansions));
        }
        
        /// <summary>
        /// This is the constructor the Solution extension getter invokes; it supplies the request
        /// serializers (string) and the response serializers (list of RdExpandedMacro).
        /// </summary>
        internal RenderdocFrontendBackendModel() : this(new RdCall<string, List<RdExpandedMacro>>(Serializers.ReadString, Serializers.WriteString, ReadRdExpandedMacroList, WriteRdExpandedMacroList))
        {
        }
        
        //fields
        [NotNull] private readonly RdCall<string, List<RdExpandedMacro>> _OpenFileAndGetMacroCallExpansions;
        /// <summary>
        /// Element delegates are wrapped into list delegates, so each list is encoded as a sequence
        /// of RdExpandedMacro records.
        /// </summary>
        public static CtxReadDelegate<List<RdExpandedMacro>> ReadRdExpandedMacroList = SerializersEx.List<RdExpandedMacro>(RdExpandedMacro.Read);
        public static CtxWriteDelegate<List<RdExpandedMacro>> WriteRdExpandedMacroList = SerializersEx.List<RdExpandedMacro>(RdExpandedMacro.Write);
        
        //pretty print
        public override void Print(PrettyPrinter printer)
        {
            printer.Println("RenderdocFrontendBackendModel (");
            using (printer.IndentCookie()) {
                printer.Print("openFileAndGetMacroCallExpansions = "); _OpenFileAndGetMacroCallExpansions.PrintEx(printer); printer.Println();
            }
            printer.Print(")"); 
        }
        
        //protocol.name
        protected override long SerializationHash => 6942299813554167049L;
        protected override System.Action<JetBrains.Rd.ISerializers> Register => RegisterDeclaredTypesSerializers;
        
        public static void RegisterDeclaredTypesSerializers(ISerializers serializers)
        {
            // Registers the IdeRoot serializers keyed by type, and only once even when several
            // models call this.
            serializers.RegisterToplevelOnce(typeof(IdeRoot), IdeRoot.RegisterDeclaredTypesSerializers);
        }
        
        //custom toString
        public override string ToString()
        {
            SingleLinePrettyPrinter printer = new SingleLinePrettyPrinter();
            Print(printer);
            return printer.ToString();
        }
    }

    static public class SolutionRenderdocFrontendBackendModelEx
    {
        //getters
        static public RenderdocFrontendBackendModel GetRenderdocFrontendBackendModel(this Solution solution)
        {
            // Returns the extension already stored under this key, or constructs and stores a new
            // model the first time, so repeated calls share one instance.
            return
                solution.GetOrCreateExtension("renderdocFrontendBackendModel", () => new RenderdocFrontendBackendModel());
        }
    }
}
