/*
 * Defines a bindable model object that holds a single string property, buildLocation, and can be
 * sent over the Rd protocol. The public constructor creates that property with string serializers,
 * and the private one registers it as a bindable child. Read and Write go in the same order: first
 * the object's RdId, then the property. Print and ToString render the property's current value.
 */
#nullable enable
#pragma warning disable 1591

namespace JetBrains.Rider.Model.Unity
{
    public sealed class UnityProjectSettings : JetBrains.Rd.Base.RdBindableBase
    {
        //fields
        [global::JetBrains.Annotations.NotNull]
        private readonly JetBrains.Rd.Impl.RdProperty<string> _BuildLocation;
        
        //properties
        [global::JetBrains.Annotations.NotNull]
        public JetBrains.Collections.Viewable.IViewableProperty<string> BuildLocation
        {
            get
            {
                return this._BuildLocation;
            }
        }
        //constructors
        private UnityProjectSettings([global::JetBrains.Annotations.NotNull] JetBrains.Rd.Impl.RdProperty<string> buildLocation)
        {
             // The argument is checked before it is stored, so the field is never null.
             if (buildLocation == null) throw new System.ArgumentNullException("buildLocation");
             _BuildLocation = buildLocation;
             _BuildLocation.OptimizeNested = true;
            // The property is registered under the key "buildLocation" so the base class can bind
            // it along with this object.
            BindableChildren.Add(new System.Collections.Generic.KeyValuePair<string, object>(@"buildLocation", _BuildLocation));
        }
        public UnityProjectSettings() : this(
            new JetBrains.Rd.Impl.RdProperty<string>(JetBrains.Rd.Impl.Serializers.ReadString, JetBrains.Rd.Impl.Serializers.WriteString)
        )
        {}
        
        //methods
        public override void Print(JetBrains.Rd.Util.PrettyPrinter printer)
        {
            printer.Println("UnityProjectSettings (");
            // Disposing the cookie restores the indentation before the closing parenthesis is
            // printed.
            using (printer.IndentCookie())
            {
                printer.Print("buildLocation = "); _BuildLocation.PrintEx(printer); printer.Println();
            }
            printer.Print(")");
        }
        public override string ToString()
        {
            // This gives a one-line rendering of the same output Print writes.
            var printer = new JetBrains.Rd.Util.SingleLinePrettyPrinter();
            Print(printer);
            return printer.ToString();
        }
        
        //statics
        public static new JetBrains.Rd.CtxReadDelegate<UnityProjectSettings> Read = (ctx, reader) => 
        {
            // The id comes first because Write puts it first, and WithId attaches it to the object
            // once it is built.
            var id = JetBrains.Rd.RdId.Read(reader);
            return new UnityProjectSettings(JetBrains.Rd.Impl.RdProperty<string>.Read(ctx, reader, JetBrains.Rd.Impl.Serializers.ReadString, JetBrains.Rd.Impl.Serializers.WriteString)).WithId(id);
        };
        public static new JetBrains.Rd.CtxWriteDelegate<UnityProjectSettings> Write = (ctx, writer, value) =>
        {
            value.RdId.Write(writer);
            // The property is written after the id, which matches the order Read expects.
            JetBrains.Rd.Impl.RdProperty<string>.Write(ctx, writer, value._BuildLocation);
        };
    }
}
#pragma warning restore 1591
