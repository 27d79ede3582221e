/*
 * Login states, including a timed-out state separate from logout.
 */
namespace Evdetec.ED.Main.Services.Contracts
{
    public enum LoginStatus
    {
        Logouted,
        Logined,
        Timedout
    }
}
