/*
 * Wraps a debuggee collection for element reads and writes, either by one flat index or by one
 * index per dimension, with lower bounds and dimensions to size valid indices.
 */
namespace Mono.Debugging.Evaluation
{
  public interface IDebuggerIdHolder
  {
    long Id { get; }
  }
  
	/// <summary>
	/// TType is covariant, so an adaptor with a derived element type fits where a base one is
	/// expected.
	/// </summary>
	public interface ICollectionAdaptor<out TType, TValue> : IDebuggerIdHolder
    {
        TValue CollectionObject { get; }

        int[] GetLowerBounds();
        int[] GetDimensions();

        TValue GetElement(int[] indices);
        TValue GetElement(int index);
        TValue[] GetElements(int[] indices, int count);

        TType ElementType { get; }

        void SetElement(int[] indices, TValue val);
        void SetElement(int index, TValue val);
    }
}
