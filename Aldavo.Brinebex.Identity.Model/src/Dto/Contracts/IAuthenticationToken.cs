/*
 * Read-only token string with its From and ExpiresAt timestamps.
 */
namespace Aldavo.Brinebex.Identity.Model.Dto.Contracts
{
    public interface IAuthenticationToken
    {
        public DateTime ExpiresAt { get; }
        public DateTime From { get;  }
        public string Token { get; }
    }
}
