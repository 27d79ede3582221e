/*
 * Whether sharing targets nobody, a single user, or a group.
 */
namespace Evdetec.ED.Main.Models
{
    public enum SharedTarget
    {
        None,
        User,
        Group
    }
}
