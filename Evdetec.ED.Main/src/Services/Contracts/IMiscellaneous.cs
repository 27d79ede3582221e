/*
 * Fetches one advertisement, a requested number of advertisements, and the user's feature list.
 */
using System.Collections.Generic;
using Evdetec.DAL.Param;
using Evdetec.ED.Main.Models;

namespace Evdetec.ED.Main.Services.Contracts
{
    public interface IMiscellaneous
    {
        Advertisement GetAdvertisement();

        Advertisement[] GetAdvertisements(uint count);

        IEnumerable<FeatureData> GetUserFeatures();
    }
}
