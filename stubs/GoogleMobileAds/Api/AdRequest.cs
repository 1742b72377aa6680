// Stand-in for Google Mobile Ads Unity plugin (5.x): AdRequest and its Builder.

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A request for an ad, made by the Builder.
    /// </summary>
    public class AdRequest
    {
        private AdRequest()
        {
        }

        /// <summary>
        /// Makes an AdRequest.
        /// </summary>
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
