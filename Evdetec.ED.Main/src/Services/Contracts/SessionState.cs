/*
 * Server session states: active, invalid or expired.
 */
namespace Evdetec.ED.Main.Services.Contracts
{
    public enum SessionState
    {
        Active,
        Invalid,
        Expired
    }
}
