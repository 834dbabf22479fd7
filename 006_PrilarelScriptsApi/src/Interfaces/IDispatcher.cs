/*
 * Runs actions or value-returning callbacks, either waiting for them or returning tasks.
 */
using Prilarel.Core;

namespace Prilarel.Scripts.Api.Interfaces;

[GeneratorIgnore]
public interface IDispatcher
{
    void Invoke(Action action);
    T Invoke<T>(Func<T> callback);
    Task InvokeAsync(Action action);
    Task<T> InvokeAsync<T>(Func<T> callback);
}
