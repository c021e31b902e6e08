using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Backend;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Evaluation
{
  public interface IUserObjects<TValue> where TValue : class
  {
    /// <summary>
    /// Lists every user object that is visible with these options.
    /// </summary>
    IEnumerable<IValueReference<TValue>> GetAllObjects(Client.Values.Render.IValueFetchOptions evaluationOptions);

    /// <summary>
    /// Gets the <see cref="IValueReference{TValue}"/> variable value by exact name in scope.
    /// </summary>
    /// <returns>Targeted object to be set or null, if not exists.</returns>
    [CanBeNull]
    IValueReference<TValue> GetObject(string name, Client.Values.Render.IValueFetchOptions options);
  }
}
