// Stands in for the platform's hash set stored in chunks; a plain hash set here.
using System.Collections.Generic;

namespace JetBrains.Util.DataStructures;

public class ChunkHashSet<T> : HashSet<T>
{
}
