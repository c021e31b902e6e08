// Stands in for the platform's text read from a file together with the encoding it was read with.
using System.Text;

namespace JetBrains.Util;

public sealed record TextWithEncoding(string Text, Encoding Encoding);
