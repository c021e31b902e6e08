/*
 * Generic wrappers over IServiceProvider.GetService that return null, cast directly, or report
 * success through a bool.
 */
using System.Diagnostics.CodeAnalysis;

namespace System
{
    public static class ServiceExtensions
    {
        public static T? GetService<T>(this IServiceProvider provider) where T : class
            => provider.GetService(typeof(T)) as T;

        /// <summary>
        /// A missing service gives null, while a wrong-typed one throws InvalidCastException.
        /// </summary>
        public static T GetRequiredService<T>(this IServiceProvider provider) where T : class
            => (T)provider.GetService(typeof(T));

        public static bool TryGetService<T>(this IServiceProvider provider, [NotNullWhen(true)] out T? service)
            where T : class
            => !((service = provider.GetService(typeof(T)) as T) is null);
    }
}
