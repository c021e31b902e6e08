/*
 * Minimal contract for identifiers: it reports only whether the id is empty.
 */
namespace DPA.Core.Model.Id
{
    public interface IId
    {
        bool IsEmpty { get; }
    }
}
