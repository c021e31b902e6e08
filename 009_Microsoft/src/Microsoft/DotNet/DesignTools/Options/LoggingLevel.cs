namespace Microsoft.DotNet.DesignTools.Options
{
    /// <summary>
    ///  The minimum logging level to use. <see cref="LoggingLevel.None"/> is no logging,
    ///  <see cref="LoggingLevel.Verbose"/> is logging everything.
    ///
    ///  All settings include all levels of more severity, but no less (e.g.
    ///  <see cref="LoggingLevel.Errors"/> will log <see cref="LoggingLevel.Errors"/> and
    ///  <see cref="LoggingLevel.Warnings"/>, but not <see cref="LoggingLevel.Informational"/> or
    ///  <see cref="LoggingLevel.Verbose"/>.
    /// </summary>
    public enum LoggingLevel
    {
        /// <summary>
        ///  No logging.
        /// </summary>
        None = 0,

        /// <summary>
        ///  Informational messages are significant components of progress.
        /// </summary>
        Informational,

        /// <summary>
        ///  Warnings imply the incomplete actions, but сould be caused by environment, code or behavior.
        /// </summary>
        Warnings,

        /// <summary>
        ///  Erros are any type of the failures.
        /// </summary>
        Errors,

        /// <summary>
        ///  Verbose logging id for the local debugging.
        /// </summary>
        Verbose
    }
}
