namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    /// <summary>
    /// Names the pipe itself uses.
    /// </summary>
    public static class ProtocolConstants
    {
        /// <summary>The property each element of an array is written under.</summary>
        public const string ArrayElementProperty = "$element";
    }
}
