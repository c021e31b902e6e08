namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    /// <summary>
    /// The designer session a data pipe message belongs to.
    /// </summary>
    public interface IDataPipeSession
    {
        /// <summary>The id the session knows the object by, or ObjectId.Null for an object sent by value.</summary>
        ObjectId GetObjectId(object value);
    }
}
