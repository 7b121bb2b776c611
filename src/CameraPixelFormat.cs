using System;

namespace ThridLibray
{
    internal static class CameraPixelFormat
    {
        /// <summary>
        /// A PixelFormat feature name such as "Mono8" or "BayerRG8" to its GVSP code; the enum
        /// names are the feature names with "Bayer" shortened to "Bay". pixelTypeUndefined when
        /// unknown.
        /// </summary>
        public static GvspPixelFormatType FromString(string name)
        {
            string enumName = "gvspPixel" + name.Replace("Bayer", "Bay");
            if (Enum.IsDefined(typeof(GvspPixelFormatType), enumName))
                return (GvspPixelFormatType)Enum.Parse(typeof(GvspPixelFormatType), enumName);
            return GvspPixelFormatType.pixelTypeUndefined;
        }
    }
}
