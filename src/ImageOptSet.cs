using System.Drawing;

namespace ThridLibray
{
    internal static class ImageOptSet
    {
        /// <summary>
        /// A copy of the part of the bitmap inside rect.
        /// </summary>
        public static Bitmap ReduceDomain(Bitmap bitmap, Rectangle rect)
        {
            return bitmap.Clone(rect, bitmap.PixelFormat);
        }
    }
}
