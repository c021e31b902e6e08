namespace DPA.Core.DataCollector.Dal.Sql
{
    /// <summary>
    /// so far there are only two variants
    /// </summary>
    public enum SqlProviderType
    {
        /// <summary>
        /// These values are stored, so existing numbers must stay as they are.
        /// </summary>
        EfCore = 0,
        SqlClient = 1
    }
}
