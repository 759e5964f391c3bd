/*
 * Gender a user may declare, with Undeclared as the zero default.
 */
namespace Aldavo.Brinebex.Identity.Model.Enums;

public enum Gender
{
    Undeclared = 0,
    
    Male = 1,

    Female = 2,

    NonBinary = 3
}
