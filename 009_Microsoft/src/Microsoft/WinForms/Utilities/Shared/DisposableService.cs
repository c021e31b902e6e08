/*
 * Adds nothing to DisposableObject, so derived services inherit its dispose and finalizer
 * handling.
 */
namespace Microsoft.WinForms.Utilities.Shared
{
    public abstract class DisposableService : DisposableObject
    {
    }
}
