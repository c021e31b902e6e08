/*
 * Wraps backend error text in an exception: the short message becomes the exception message, while
 * the full text is stored, attached as exception data and appended after a newline in ToString.
 */
namespace JetBrains.DPA.Ide.Core.Utlis
{
    using System;
    using JetBrains.Util;
    using JetBrains.Common.Util.Exceptions;

    public class BackendException : Exception
    {
        private readonly string myFullText;

        public BackendException(ExceptionText exceptionText) : base(exceptionText.Message)
        {
            myFullText = exceptionText.FullText;
            this.AddSimpleData("BackendExceptionData", myFullText);
        }

        public override string ToString()
        {
            return base.ToString() + "\n" + myFullText;
        }

    }
}
