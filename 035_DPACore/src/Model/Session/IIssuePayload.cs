/*
 * A visitor scheme over issue payloads. Each payload accepts a visitor that has one overload per
 * payload type, passes the arguments through, and returns the visitor's result.
 */
using DPA.Core.Model.Issues;

namespace DPA.Core.Model.Session
{
    public interface IIssuePayload
    {
        int GetHashCode();
        
        TOut Accept<TOut, TArgs>(IIssuePayloadVisitor<TOut, TArgs> visitor, TArgs args);
    }

    /// <summary>
    /// Covariant in its result and contravariant in its arguments, with one overload for each of
    /// the four payload types.
    /// </summary>
    public interface IIssuePayloadVisitor<out TOut, in TArgs>
    {
        TOut Accept(EmptyIssuePayload payload, TArgs args);
        
        TOut Accept(AllocationIssuePayload payload, TArgs args);

        TOut Accept(SqlCommandTextIssuePayload payload, TArgs args);

        TOut Accept(SqlConnectionStringIssuePayload payload, TArgs args);
    }
}
