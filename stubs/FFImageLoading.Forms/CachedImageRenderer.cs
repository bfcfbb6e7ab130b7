// Stands in for FFImageLoading's Android renderer start-up (CachedImageRenderer.Init): CachedImage
// here is a Forms Image and needs no renderer of its own, so there is nothing to set up.
namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
