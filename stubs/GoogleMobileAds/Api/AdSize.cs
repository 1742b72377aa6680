// Stand-in for Google Mobile Ads Unity plugin (5.x): AdSize.

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A banner's size in density-independent pixels.
    /// </summary>
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }
}
