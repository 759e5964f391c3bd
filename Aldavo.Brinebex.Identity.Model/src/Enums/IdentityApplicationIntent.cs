/*
 * Combinable application intents as bit flags; All is 7, combining all three.
 */
namespace Aldavo.Brinebex.Identity.Model.Enums;

[Flags]
public enum IdentityApplicationIntent
{
    Authenticate = 1 << 0,
    
    Signup = 1 << 1,
    
    ManageApplications = 1 << 2,
    
    All = Authenticate | Signup | ManageApplications
}
