// Stands in for the out-of-process UI framework's start request from the frontend: the ports of its protocol and render servers that the UI process connects to.
using JetBrains.Rd;
using JetBrains.Rd.Impl;

namespace JetBrains.Rider.Model;

public sealed class ExternalProcessFrontendPorts
{
  public ExternalProcessFrontendPorts(int riderPort, int renderPort)
  {
    RiderPort = riderPort;
    RenderPort = renderPort;
  }

  public int RiderPort { get; }

  public int RenderPort { get; }

  public static readonly CtxReadDelegate<ExternalProcessFrontendPorts> Read = (ctx, reader) =>
    new ExternalProcessFrontendPorts(Serializers.ReadInt(ctx, reader), Serializers.ReadInt(ctx, reader));

  public static readonly CtxWriteDelegate<ExternalProcessFrontendPorts> Write = (ctx, writer, value) =>
  {
    Serializers.WriteInt(ctx, writer, value.RiderPort);
    Serializers.WriteInt(ctx, writer, value.RenderPort);
  };
}
