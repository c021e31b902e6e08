/*
 * Carries a texture evaluation's outcome across the protocol as two nullable fields, the error
 * text and the texture info. Write sends Error and then UnityTextureInfo, and Read takes them back
 * in that same order through the nullable serializers below, so either field may be null on the
 * wire.
 */
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Util;

namespace JetBrains.Debugger.Model.Plugins.Unity
{
  /// <summary>
  /// Outcome of a texture evaluation: the texture, or the error that kept it from being read.
  /// </summary>
  public sealed class UnityTextureAdditionalActionResult : IPrintable
  {
    public string Error { get; private set; }

    public UnityTextureInfo UnityTextureInfo { get; private set; }

    public UnityTextureAdditionalActionResult(string error, UnityTextureInfo unityTextureInfo)
    {
      Error = error;
      UnityTextureInfo = unityTextureInfo;
    }

    /// <summary>
    /// Static initializers run in textual order, so the nullable readers are still null when this
    /// lambda is created. It reads those fields only when invoked, and by then they are set.
    /// </summary>
    public static CtxReadDelegate<UnityTextureAdditionalActionResult> Read = (ctx, reader) =>
      new UnityTextureAdditionalActionResult(ReadStringNullable(ctx, reader), ReadUnityTextureInfoNullable(ctx, reader));

    public static CtxWriteDelegate<UnityTextureAdditionalActionResult> Write = (ctx, writer, value) =>
    {
      WriteStringNullable(ctx, writer, value.Error);
      WriteUnityTextureInfoNullable(ctx, writer, value.UnityTextureInfo);
    };

    /// <summary>
    /// Each serializer wraps a plain one so that a null value can be written and read back.
    /// </summary>
    public static CtxReadDelegate<string> ReadStringNullable = SerializersEx.NullableClass(Serializers.ReadString);
    public static CtxWriteDelegate<string> WriteStringNullable = SerializersEx.NullableClass(Serializers.WriteString);
    public static CtxReadDelegate<UnityTextureInfo> ReadUnityTextureInfoNullable = SerializersEx.NullableClass(UnityTextureInfo.Read);
    public static CtxWriteDelegate<UnityTextureInfo> WriteUnityTextureInfoNullable = SerializersEx.NullableClass(UnityTextureInfo.Write);

    public void Print(PrettyPrinter printer)
    {
      printer.Print("UnityTextureAdditionalActionResult (error = ");
      Error.PrintEx(printer);
      printer.Print(", unityTextureInfo = ");
      UnityTextureInfo.PrintEx(printer);
      printer.Print(")");
    }
  }
}
