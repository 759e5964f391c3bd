/*
 * Abstract base classes for endpoints, each with one HandleAsync method. They are chosen by
 * whether the endpoint takes a request and what it returns. For example, an endpoint that reads
 * CreateUserRequest and returns UserDto derives from
 * AsyncEndpoint.WithRequest<CreateUserRequest>.WithActionResult<UserDto>.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;

namespace Aldavo.Labs.AspNetCore.EndpointRouting
{
    public static class AsyncEndpoint
    {
        /// <summary>
        /// Variants whose HandleAsync takes only a cancellation token.
        /// </summary>
        public static class WithoutRequest
        {
            /// <summary>
            /// Returns a bare Task, with no result object.
            /// </summary>
            public abstract class WithoutResult : EndpointBase
            {
                public abstract Task HandleAsync(CancellationToken cancellationToken = default);
            }

            public abstract class WithActionResult : EndpointBase
            {
                public abstract Task<ActionResult> HandleAsync(CancellationToken cancellationToken = default);
            }

            /// <summary>
            /// ActionResult&lt;TResponse&gt; carries the response type, which the API explorer can
            /// read for the docs.
            /// </summary>
            public abstract class WithActionResult<TResponse> : EndpointBase
            {
                public abstract Task<ActionResult<TResponse>> HandleAsync(CancellationToken cancellationToken = default);
            }
        }

        /// <summary>
        /// TRequest is fixed on the outer class, so all three variants share it.
        /// </summary>
        public static class WithRequest<TRequest>
        {
            public abstract class WithoutResult : EndpointBase
            {
                public abstract Task HandleAsync(TRequest request, CancellationToken cancellationToken = default);
            }

            public abstract class WithActionResult : EndpointBase
            {
                public abstract Task<ActionResult> HandleAsync(TRequest request, CancellationToken cancellationToken = default);
            }

            public abstract class WithActionResult<TResponse> : EndpointBase
            {
                public abstract Task<ActionResult<TResponse>> HandleAsync(TRequest request, CancellationToken cancellationToken = default);
            }
        }
    }
}
