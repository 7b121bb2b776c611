/*
 * Tracks a zoomable, pannable view of an image. Reset fits the image into the maximum display area
 * with its aspect ratio kept. ZoomIn and ZoomOut scale a virtual whole-image display size by 1.25
 * around a point, then recompute rgReduce, the part of the source image being shown. Offset pans
 * that region and ReduceImage hands it to ImageOptSet.ReduceDomain. InitImageGrabRect must come
 * first, because it sets the image and maximum sizes that all the later arithmetic divides by.
 */
using System;
using System.Drawing;

namespace ThridLibray.GrabImageDisplay
{
    internal class ImageZoom : IImageZoom
    {
        /// <summary>
        /// One zoom step multiplies the display size by 1.25 going in and by 0.8 going out.
        /// </summary>
        private const double g_RatePerZoom = 1.25;

        private int nImageWidth;

        private int nImageHeight;

        private int nMaxDisplayRectWidth;

        private int nMaxDisplayRectHeight;

        private int nDisplayRectWidth;

        private int nDisplayRectHeight;

        /// <summary>
        /// The panoramic size is the size the whole image would take on screen at the current zoom.
        /// The display rect is that size clipped to the maximum.
        /// </summary>
        private int nPanoramicDisplayWidth;

        private int nPanoramicDisplayHeight;

        /// <summary>
        /// The product of all rates applied so far. ZoomIn only checks that it is below 5 before
        /// stepping, so it can reach 1.25^8 ≈ 5.96.
        /// </summary>
        private double nZoomRate = 1;

        /// <summary>
        /// The shown region, in source-image pixels. After Reset it covers the whole image.
        /// </summary>
        private Rectangle rgReduce = new Rectangle();

        public virtual void InitImageGrabRect(int ImageWidth, int ImageHeight, int MaxDisplayRectWidth, int MaxDisplayRectHeight)
        {
            nImageWidth = ImageWidth;
            nImageHeight = ImageHeight;
            nMaxDisplayRectWidth = MaxDisplayRectWidth;
            nMaxDisplayRectHeight = MaxDisplayRectHeight;

            //reset all parameter to default
            this.Reset();
        }

        public virtual int DisplayWidth
        {
            get { return nDisplayRectWidth; }
        }

        public virtual int DisplayHeight
        {
            get { return nDisplayRectHeight; }
        }

        private void InternalZoom(Point p, double rate)
        {
            // The zero checks keep the ratio divisions below from producing infinity or NaN, which
            // Convert.ToInt32 would reject.
            if ((nImageHeight == 0) || (nImageWidth == 0)
                || (nPanoramicDisplayHeight == 0)
                || (nPanoramicDisplayWidth == 0)
                || (nDisplayRectHeight == 0)
                || (nDisplayRectWidth == 0))
            {
                return;
            }

            double widthNow = nPanoramicDisplayWidth * rate;
            double heightNow = nPanoramicDisplayHeight * rate;

            // This rejects a zoom that would shrink the virtual image below one pixel.
            if ((widthNow < 1) || (heightNow < 1))
            {
                return;
            }

            // A zoom whose result is smaller than the maximum area in both directions is ignored,
            // nZoomRate included. Since Reset fills at least one side of the area, zooming out can
            // never go below the fitted size.
            if ((widthNow < nMaxDisplayRectWidth) && (heightNow < nMaxDisplayRectHeight))
            {
                return;
            }

            // These are the image coordinates under point p, taken with the old scale. Example:
            // image width 2000, panoramic width 800, rgReduce.X 0 and p.X 400 give left = 1000.
            int left = rgReduce.X + Convert.ToInt32(p.X * (Convert.ToDouble(nImageWidth) / nPanoramicDisplayWidth));
            int top = rgReduce.Y + Convert.ToInt32(p.Y * (Convert.ToDouble(nImageHeight) / nPanoramicDisplayHeight));

            nPanoramicDisplayWidth = Convert.ToInt32(widthNow);
            nPanoramicDisplayHeight = Convert.ToInt32(heightNow);

            //求出差距
            int oldWidth = nDisplayRectWidth;
            int oldHeight = nDisplayRectHeight;

            //设置显示区域的大小
            nDisplayRectWidth = nPanoramicDisplayWidth > nMaxDisplayRectWidth ? nMaxDisplayRectWidth : nPanoramicDisplayWidth;
            nDisplayRectHeight = nPanoramicDisplayHeight > nMaxDisplayRectHeight ? nMaxDisplayRectHeight : nPanoramicDisplayHeight;

            //求出偏移
            int offsetX = p.X + ((nDisplayRectWidth - oldWidth) >> 1);
            int offsetY = p.Y + ((nDisplayRectHeight - oldHeight) >> 1);

            double widthRatio = Convert.ToDouble(nImageWidth) / nPanoramicDisplayWidth;
            double heightRatio = Convert.ToDouble(nImageHeight) / nPanoramicDisplayHeight;

            // The new left edge keeps that point fixed. Continuing the example, the panoramic
            // width becomes 1000, the ratio 2.0, and X = 1000 - 2.0 * 400 = 200.
            rgReduce.X = Convert.ToInt32(left - widthRatio * offsetX);
            rgReduce.Y = Convert.ToInt32(top - heightRatio * offsetY);

            if (rgReduce.X <= 0)
            {
                rgReduce.X = 0;
            }

            if (rgReduce.Y <= 0)
            {
                rgReduce.Y = 0;
            }

            // Width converts the display rect back to image pixels. In the example 800 * 2.0 gives
            // 1600, and 200 + 1600 stays within 2000, so no clamp is needed.
            rgReduce.Width = Convert.ToInt32(nDisplayRectWidth * widthRatio);
            rgReduce.Height = Convert.ToInt32(nDisplayRectHeight * heightRatio);

            // The right and bottom clamps keep the region inside the image, as in Offset.
            if ((rgReduce.X + rgReduce.Width) > nImageWidth)
            {
                rgReduce.X = nImageWidth - rgReduce.Width;
            }

            if ((rgReduce.Y + rgReduce.Height) > nImageHeight)
            {
                rgReduce.Y = nImageHeight - rgReduce.Height;
            }

            // The rate is only recorded after a zoom has actually been applied, so the early
            // returns above leave it unchanged.
            nZoomRate *= rate;
        }

        /// <summary>
        /// The limit is checked before the step, so a rate of 4.77 may still zoom once more to
        /// 5.96.
        /// </summary>
        public virtual void ZoomIn(Point CenterPoint)
        {
            try
            {
                if (nZoomRate < 5)
                {
                    this.InternalZoom(CenterPoint, g_RatePerZoom);
                }
            }
            catch (Exception exp)
            {
                Catcher.Show(exp);
            }
        }

        /// <summary>
        /// Below a rate of 0.4 further steps are refused. Calls that would shrink below the fitted
        /// size already return inside InternalZoom.
        /// </summary>
        public virtual void ZoomOut(Point CenterPoint)
        {
            try
            {
                if (nZoomRate > 0.4)
                {
                    this.InternalZoom(CenterPoint, 1 / g_RatePerZoom);
                }
            }
            catch (Exception exp)
            {
                Catcher.Show(exp);
            }
        }

        /// <summary>
        /// Display-pixel deltas are converted to image pixels by the image-to-panoramic ratio and
        /// subtracted, so dragging right moves the region left. A positive delta is skipped when
        /// the region already sits at the left or top edge. This method has no zero guard and
        /// relies on InitImageGrabRect having set nonzero sizes.
        /// </summary>
        public virtual void Offset(int dx, int dy)
        {
            if ((dx > 0 && rgReduce.X != 0) || dx <= 0)
            {
                rgReduce.X -= Convert.ToInt32((Convert.ToDouble(nImageWidth) / nPanoramicDisplayWidth) * dx);
            }

            if ((dy > 0 && rgReduce.Y != 0) || dy <= 0)
            {
                rgReduce.Y -= Convert.ToInt32((Convert.ToDouble(nImageHeight) / nPanoramicDisplayHeight) * dy);
            }

            if (rgReduce.X <= 0)
            {
                rgReduce.X = 0;
            }

            if (rgReduce.Y < 0)
            {
                rgReduce.Y = 0;
            }

            // Clamping the right and bottom edges after the left and top ones keeps the region's
            // far edge inside the image.
            if ((rgReduce.X + rgReduce.Width) > nImageWidth)
            {
                rgReduce.X = nImageWidth - rgReduce.Width;
            }

            if ((rgReduce.Y + rgReduce.Height) > nImageHeight)
            {
                rgReduce.Y = nImageHeight - rgReduce.Height;
            }
        }

        /// <summary>
        /// Fits the whole image in the maximum display area while keeping its aspect ratio, shows the
        /// full image and starts the zoom limits over.
        /// </summary>
        public virtual void Reset()
        {
            //求出原图的大小
            double dImageScale = Convert.ToDouble(nImageWidth) / nImageHeight;

            // Example: a 1600x1200 image in an 800x800 area has scale 1.333. Since 800 is not
            // greater than 1067, the else branch runs and gives 800x600.
            if (nMaxDisplayRectWidth > dImageScale * nMaxDisplayRectHeight)
            {
                nDisplayRectWidth = Convert.ToInt32(dImageScale * nMaxDisplayRectHeight);
                nDisplayRectHeight = nMaxDisplayRectHeight;
            }
            else
            {
                nDisplayRectWidth = nMaxDisplayRectWidth;
                nDisplayRectHeight = Convert.ToInt32(nMaxDisplayRectWidth / dImageScale);
            }

            //初始化显示大小
            nPanoramicDisplayWidth = nDisplayRectWidth;
            nPanoramicDisplayHeight = nDisplayRectHeight;

            rgReduce.X = 0;
            rgReduce.Y = 0;
            rgReduce.Width = nImageWidth;
            rgReduce.Height = nImageHeight;
            nZoomRate = 1;
        }

        /// <summary>
        /// The crop uses the current rgReduce, so the result follows the latest zoom, pan or Reset.
        /// </summary>
        public virtual Bitmap ReduceImage(Bitmap OriBmp)
        {
            return ImageOptSet.ReduceDomain(OriBmp, rgReduce);
        }

        /// <summary>
        /// There is nothing to release, because this class holds only numbers and a Rectangle.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
