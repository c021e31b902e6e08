/*
 * Looks up a service of type T by issue type, and also exposes every registered service as a
 * collection.
 */
namespace DPA.Core.Assembler
{
    public interface IIssueTypeServiceLocator<T>
    {
        T this[DPA.Core.Model.IssueType issueType] { get; }

        System.Collections.Generic.ICollection<T> AllServices { get; }
    }
}
