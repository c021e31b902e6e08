namespace DPA.Core.Model.Session
{
    public interface IOccurrencePayload
    {
        /// <summary>
        /// The measured value, in that issue type's model units.
        /// </summary>
        long Metric { get; }
    }
}
