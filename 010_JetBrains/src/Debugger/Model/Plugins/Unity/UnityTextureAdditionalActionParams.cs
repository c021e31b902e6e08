/*
 * Carries one int across the protocol: the time limit in milliseconds for a texture evaluation.
 * Read and Write must keep the same field order, here just that single int.
 */
using JetBrains.Rd;
using JetBrains.Rd.Util;

namespace JetBrains.Debugger.Model.Plugins.Unity
{
  /// <summary>
  /// Request to evaluate a texture for display: how long the evaluation may take.
  /// </summary>
  public sealed class UnityTextureAdditionalActionParams : IPrintable
  {
    public int TimeoutMs { get; private set; }

    public UnityTextureAdditionalActionParams(int timeoutMs)
    {
      TimeoutMs = timeoutMs;
    }

    /// <summary>
    /// The context argument is unused; only the raw int is read.
    /// </summary>
    public static CtxReadDelegate<UnityTextureAdditionalActionParams> Read = (ctx, reader) => new UnityTextureAdditionalActionParams(reader.ReadInt());

    public static CtxWriteDelegate<UnityTextureAdditionalActionParams> Write = (ctx, writer, value) => writer.Write(value.TimeoutMs);

    public void Print(PrettyPrinter printer) => printer.Print($"UnityTextureAdditionalActionParams (timeoutMs = {TimeoutMs})");
  }
}
