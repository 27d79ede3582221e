/*
 * License tiers are numbered from 1, so 0 matches no named tier.
 */
namespace Evdetec.ED.Main
{
    public enum UserLicense
    {
        Free = 1,
        Pro = 2,
        Enterprise = 3
    }
}
