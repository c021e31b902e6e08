/*
 * Nested static classes group string constants by namespace; readers and writers match the string
 * values, not the class paths that hold them.
 */
namespace Microsoft.DotNet.DesignTools.Protocol.DataPipe
{
    /// <summary>
    /// The type names that nested data on the pipe is written under, so a reader can check it reads what was written.
    /// </summary>
    public static class TypeNames
    {
        /// <summary>
        /// Inside TypeNames this class hides the System namespace, so code added here must write
        /// global::System to reach framework types.
        /// </summary>
        public static class System
        {
            /// <summary>
            /// The System.Drawing types are grouped under System but keep their full names.
            /// </summary>
            public const string Point = "System.Drawing.Point";
            public const string PointF = "System.Drawing.PointF";
            public const string Rectangle = "System.Drawing.Rectangle";
            public const string RectangleF = "System.Drawing.RectangleF";
            public const string Size = "System.Drawing.Size";
            public const string SizeF = "System.Drawing.SizeF";
        }

        public static class Microsoft
        {
            public static class DesignTools
            {
                public static class DesignerHost
                {
                    /// <summary>
                    /// This value names the Protocol namespace, though the constant is grouped
                    /// under DesignerHost.
                    /// </summary>
                    public const string SessionId = "Microsoft.DotNet.DesignTools.Protocol.SessionId";
                    public const string ObjectId = "Microsoft.DotNet.DesignTools.Protocol.ObjectId";
                }

                public static class Protocol
                {
                    public const string TypeIdentity = "Microsoft.DotNet.DesignTools.Protocol.Types.TypeIdentity";
                }
            }
        }
    }
}
