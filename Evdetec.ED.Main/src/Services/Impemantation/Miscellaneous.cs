/*
 * Turns advertisement data from a MiscellaneousModel, and feature data from a features link, into
 * the types the UI uses. Each advertisement keeps its two links as absolute Uri objects and gets
 * the same fixed description text. The feature lookup runs a request with the current session id.
 */
namespace Evdetec.ED.Main.Services.Impemantation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Evdetec.Communication.RequestData;
    using Evdetec.DAL;
    using Evdetec.DAL.Links;
    using Evdetec.DAL.Param;
    using Evdetec.DAL.Responses;
    using Evdetec.ED.Main.Services.Contracts;
    using JetBrains.Annotations;

    public class Miscellaneous : IMiscellaneous
    {
        private readonly MiscellaneousModel _model;

        public Miscellaneous()
        {
            _model = new MiscellaneousModel();
        }

        public Advertisement GetAdvertisement()
        {
            AdvertisementParam advertisement = _model.GetAdvertisement();
            // A null from the model gives null rather than an empty advertisement.
            if (advertisement == null)
            {
                return null;
            }

            // The Uri constructor with UriKind.Absolute throws UriFormatException when a link is
            // not absolute, so a bad link fails the call.
            return new Advertisement
            {
                Description = "Download Free apps Today",
                HomeUri = new Uri(advertisement.HomePageLink, UriKind.Absolute),
                ScreenUri = new Uri(advertisement.ScreenAddLink, UriKind.Absolute)
            };
        }

        public Advertisement[] GetAdvertisements(uint count)
        {
            IEnumerable<AdvertisementParam> advertisements = _model.GetAdvertisements(count);
            // ToArray forces every mapping now, so a single non-absolute link throws before any
            // advertisement is returned.
            return advertisements.Select(a => new Advertisement
            {
                Description = "Download Free apps Today",
                HomeUri = new Uri(a.HomePageLink, UriKind.Absolute),
                ScreenUri = new Uri(a.ScreenAddLink, UriKind.Absolute)
            }).ToArray();
        }

        [NotNull]
        public IEnumerable<FeatureData> GetUserFeatures()
        {
            var requestData = new GetFeatureProductRequestData();
            var link = new GetFeaturesProductLink(DataAccessManager.Instance.DataAccess);
            link.Execute(SessionManager.Instance.SessionId, requestData);
            ResponseParam responseParam = link.ResponseParam;
            // Returns only the features of the first license type of the first app type in the
            // response.
            return responseParam.FeatureProduct.AppTypes[0].LicenseTypes[0].Features;
        }
    }
}
