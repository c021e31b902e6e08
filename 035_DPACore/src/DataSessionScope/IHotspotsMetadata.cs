/*
 * Gives metadata strings for a stack trace, looked up by tree id, and for a method, looked up by
 * index.
 */
namespace DPA.Core.DataSessionScope
{
    public interface IHotspotsMetadata
    {
        string GetStackTraceMetadata(int treeId);

        string GetMethodMetadata(int methodIndex);
    }
}
