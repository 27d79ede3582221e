/*
 * Sends get_feature_product with a request type from Evdetec.Communication.RequestData, which the
 * Link constraint requires to derive from RequestParam.
 */
using Evdetec.Communication.RequestData;
using Evdetec.DAL.Responses;

namespace Evdetec.DAL.Links
{
    /// <summary>
    /// Reads the features of the user's licence.
    /// </summary>
    public class GetFeaturesProductLink : Link<GetFeatureProductRequestData, ResponseParam>
    {
        public GetFeaturesProductLink(DataAccess dataAccess)
            : base(dataAccess)
        {
        }

        /// <summary>
        /// The wire name is singular: get_feature_product.
        /// </summary>
        protected override string Command
        {
            get
            {
                return Commands.GetFeatureProduct;
            }
        }
    }
}
