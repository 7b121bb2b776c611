/*
 * Declares a disposable zoom-and-pan contract for displayed images: setup from image and maximum
 * display sizes, zooming about a point, offsetting, resetting and reducing bitmaps.
 */
using System.Drawing;

namespace ThridLibray.GrabImageDisplay
{
	internal interface IImageZoom : System.IDisposable
	{
		void InitImageGrabRect(int ImageWidth, int ImageHeight, int MaxDisplayRectWidth, int MaxDisplayRectHeight);
		int DisplayWidth
		{
			get;
		}

		int DisplayHeight
		{
			get;
		}
		void ZoomIn(Point CenterPoint);
		void ZoomOut(Point CenterPoint);
		void Offset (int dx, int dy);
		void Reset();
		Bitmap ReduceImage(Bitmap OriBmp);
	}
}
