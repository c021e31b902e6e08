/*
 * Defines an attribute that carries one byte flag. It can be applied once to a class, struct,
 * method, interface or delegate, and derived types do not inherit it.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class
        | AttributeTargets.Struct
        | AttributeTargets.Method
        | AttributeTargets.Interface
        | AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = false)]

    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class NullableContextAttribute : Attribute
    {
        public NullableContextAttribute(byte d)
        {
            this.Flag = d;
        }

        public byte Flag;
    }
}
