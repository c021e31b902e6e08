// Stand-in for the CLR debugging API binding's delegate form of an enumerator's Next call.
namespace JetBrains.Debugger.CorApi.SharpGenUtil
{
  public delegate int CorEnumNext<in TEnum, T>(TEnum enumerator, uint count, T[] values, out uint fetched);
}
