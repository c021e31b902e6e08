namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    /// <summary>
    /// The names of the members that the values crossing the pipe are written with.
    /// </summary>
    public static class PropertyNames
    {
        public const string X = nameof(X);
        public const string Y = nameof(Y);
        public const string Width = nameof(Width);
        public const string Height = nameof(Height);
        public const string SessionId = nameof(SessionId);
        public const string ObjectId = nameof(ObjectId);
        public const string AssemblyName = nameof(AssemblyName);
        public const string FullName = nameof(FullName);
    }
}
