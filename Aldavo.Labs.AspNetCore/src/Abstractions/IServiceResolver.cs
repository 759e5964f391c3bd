/*
 * Contract for resolving required services and opening separate dependency-injection scopes.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Aldavo.Labs.AspNetCore.Abstractions
{
    public interface IServiceResolver
    {
        T Resolve<T>();
        
        IServiceScope CreateSandboxedScope();
    }
}
