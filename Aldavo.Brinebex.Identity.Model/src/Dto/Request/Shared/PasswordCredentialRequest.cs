/*
 * Request bodies carrying login credentials: the password must be 8 to 32 characters, and the
 * derived type adds a username of 4 to 32 characters.
 */
using System.ComponentModel.DataAnnotations;
using Aldavo.Labs.Utilities.Validators;

namespace Aldavo.Brinebex.Identity.Model.Dto.Request.Shared;

public class PasswordCredentialRequest {
    [NotEmptyString][MinLength(8)][MaxLength(32)]
    public string Password { get; set; } = string.Empty;
}

public class UsernameAndPasswordCredentialRequest : PasswordCredentialRequest {
    [NotEmptyString][MinLength(4)][MaxLength(32)]
    public string Username { get; set; } = string.Empty;
}
