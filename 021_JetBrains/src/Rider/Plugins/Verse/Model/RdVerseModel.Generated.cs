/*
 * Declares the Verse protocol extension model, which carries no members of its own. When
 * registered, it registers the IdeRoot serializers it depends on, and it prints itself as its name
 * with an empty pair of parentheses.
 */
#pragma warning disable 1591
namespace Rider.Plugins.Verse.Model
{
  public class RdVerseModel : JetBrains.Rd.Base.RdExtBase
  {
    /// <summary>
    /// Internal constructor, so instances come from GetRdVerseModel rather than from outside code.
    /// </summary>
    internal RdVerseModel()
    {
    }
    
    protected override long SerializationHash => 1812864284363747953L;
    
    protected override System.Action<JetBrains.Rd.ISerializers> Register => RegisterDeclaredTypesSerializers;
    
    public static void RegisterDeclaredTypesSerializers(JetBrains.Rd.ISerializers serializers)
    {
      // RegisterToplevelOnce keeps repeated registrations of IdeRoot from being applied more than
      // once.
      serializers.RegisterToplevelOnce(typeof(JetBrains.Rider.Model.IdeRoot), JetBrains.Rider.Model.IdeRoot.RegisterDeclaredTypesSerializers);
    }
    
    public override void Print(JetBrains.Rd.Util.PrettyPrinter printer)
    {
      printer.Println("RdVerseModel (");
      printer.Print(")");
    }
    
    public override string ToString()
    {
      // Reuses Print with a single-line printer, so ToString and pretty printing give the same
      // text.
      var printer = new JetBrains.Rd.Util.SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
  }
}
#pragma warning restore 1591
