/*
 * Bit flags for where an application URL is shown; SignupForm is 2.
 */
namespace Aldavo.Brinebex.Identity.Model.Enums;

[Flags]
public enum IdentityApplicationUrlVisibility
{
    None = 1 << 0,
    
    SignupForm = 1 << 1
}
