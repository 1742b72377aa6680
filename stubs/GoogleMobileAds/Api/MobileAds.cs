// Stand-in for Google Mobile Ads Unity plugin (5.x): MobileAds.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Starts the SDK; the stand-in is ready at once and reports so before Initialize returns.
    /// </summary>
    public class MobileAds
    {
        public static void Initialize(Action<InitializationStatus> initCompleteAction)
        {
            Console.WriteLine("[ads] initialised");
            initCompleteAction(new InitializationStatus());
        }
    }
}
