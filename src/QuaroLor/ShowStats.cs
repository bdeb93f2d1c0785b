/*
 * Plain counters of banners, videos and external banners shown.
 */
namespace QuaroLor
{
    internal class ShowStats
    {
        public int BannersShown;
        public int VideosShown;
        public int ExternalsShown;
    }
}
