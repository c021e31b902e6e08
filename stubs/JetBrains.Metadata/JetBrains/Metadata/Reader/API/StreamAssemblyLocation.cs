// Stand-in for the host metadata reader's location of an assembly image that has no file: its bytes come from a stream.
using System;
using System.IO;

namespace JetBrains.Metadata.Reader.API
{
  public sealed class StreamAssemblyLocation : IAssemblyLocation
  {
    private readonly Func<Stream> myOpen;
    private readonly string myName;

    public StreamAssemblyLocation(Func<Stream> open, string name)
    {
      myOpen = open;
      myName = name;
    }

    public Stream OpenForReading() => myOpen();

    public override string ToString() => myName;
  }
}
