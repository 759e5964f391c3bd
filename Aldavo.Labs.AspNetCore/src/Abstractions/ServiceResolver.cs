/*
 * Implements IServiceResolver as a thin wrapper over one IServiceProvider given at construction.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Aldavo.Labs.AspNetCore.Abstractions
{
    public class ServiceResolver : IServiceResolver
    {
        private readonly IServiceProvider _provider;

        public ServiceResolver(IServiceProvider provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// GetRequiredService throws instead of returning null when T is not registered.
        /// </summary>
        public T Resolve<T>() => _provider.GetRequiredService<T>();

        /// <summary>
        /// The scope is disposable; the caller owns it and ends its services' lifetime by disposing
        /// it.
        /// </summary>
        public IServiceScope CreateSandboxedScope() => _provider.CreateScope();
    }
}
