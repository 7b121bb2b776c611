/*
 * Defines the value types, native error codes and enumerations shared across the library,
 * including the pixel format codes exchanged with native converters and camera streams.
 */
using System;
namespace ThridLibray
{
    [Serializable]
    struct VRPoint
    {
        public Int64 x;
        public Int64 y;
    }

    [Serializable]
    internal struct FontInfo
    {
        public UInt32 FontSize;
    }

    /// <summary>
    /// The values are sequential codes, not single bits: 3 equals 1 | 2. Compare them with
    /// equality, because HasFlag(VR_ERROR_ORDER) is also true for VR_NO_MEMORY.
    /// </summary>
    [Serializable]
    [FlagsAttribute]
    enum VideoRenderErr
    {
        VR_SUCCESS = 0,			/**< 成功 */
        VR_ILLEGAL_PARAM = 1,	/**< 非法参数 */
        VR_ERROR_ORDER = 2,		/**< 输入顺序错误 */
        VR_NO_MEMORY = 3,		/**< 内存申请失败 */
        VR_NOT_SUPPORT = 4,			/**< 不支持的格式 */
        VR_D3D_PRESENT_FAILED = 5,      /**< Direct3D使用显示表面终端显示失败 */
        VR_GDI_CREATE_OBJ_FAILED = 6,	/**< 创建GDI对象失败*/
        VR_DEFAULT_FONT_NOT_EXIT = 7,	/**< 创建的字体对象不存在默认的字体*/
    }

    /// <summary>
    /// These are sequential error codes too, so test them with equality rather than bit tests.
    /// GCNV_NO_MEMORY (3) contains the bits of codes 1 and 2.
    /// </summary>
    [Serializable]
    [FlagsAttribute]
    enum IMGCNV_ERR
    {
        GCNV_SUCCESS = 0x0000,		/**< 成功 */
        GCNV_ILLEGAL_PARAM = 0x0001,	/**< 非法参数 */
        GCNV_ERR_ORDER = 0x0002,		/**< 输入顺序错误 */
        GCNV_NO_MEMORY = 0x0003,		/**< 申请内存失败 */
        GCNV_NOT_SUPPORT = 0x0004,			/**< 不支持的格式 */
    }

    /// <summary>
    /// The values index the converter's formats from 0 to 24. IMGCNV_PIX_FMT_NUM (25) is their
    /// count, and NONE (-1) lies outside that range.
    /// </summary>
    [Serializable]
    [FlagsAttribute]
    enum IMGCNV_EPixelFormat
    {
        /* 最低位为LSb（Least Significant Bit）的像素格式就没有后缀 */

        IMGCNV_PIX_FMT_NONE = -1,   /**< 无此格式 */
        IMGCNV_PIX_FMT_YUV420P = 0,     /**< YUV420P */
        IMGCNV_PIX_FMT_UYYVYY411 = 1,   /**< YUV411 在U0 Y0 Y1 V0 Y2 Y3的码流中存储像素 */
        IMGCNV_PIX_FMT_UYVY422 = 2,     /**< YUV422 在U0 Y0 V0 Y1的码流中存储像素 */
        IMGCNV_PIX_FMT_UYV444 = 3,      /**< YUV444 在U0 Y0 V0的码流中存储像素 */
        IMGCNV_PIX_FMT_RGB8 = 4,        /**< RGB8 在 R0 G0 B0的码流中存储像素 */
        IMGCNV_PIX_FMT_BGR8 = 5,        /**< BGR8 在 B0 G0 R0的码流中存储像素 */
        IMGCNV_PIX_FMT_MONO8 = 6,       /**< MONO8 */
        IMGCNV_PIX_FMT_MONO10 = 7,      /**< MONO10 像素以16位格式存储，采用LSb对齐， */
        IMGCNV_PIX_FMT_MONO10_PACKED = 8,   /**< MONO10_PACKED */
        IMGCNV_PIX_FMT_MONO12 = 9,      /**< MONO12 像素以16位格式存储，采用LSb对齐 */
        IMGCNV_PIX_FMT_MONO12_PACKED = 10,  /**< MONO12_PACKED */
        IMGCNV_PIX_FMT_BAYER_RGGB8 = 11,    /**< RGGB8 */
        IMGCNV_PIX_FMT_BAYER_GRBG8 = 12,    /**< GRBG8 */
        IMGCNV_PIX_FMT_BAYER_BGGR8 = 13,    /**< BGGR8 */
        IMGCNV_PIX_FMT_BAYER_GBRG8 = 14,    /**< GBRG8 */
        IMGCNV_PIX_FMT_BAYER_RGGB10 = 15,   /**< RGGB10 像素以16位格式存储，采用LSb对齐*/
        IMGCNV_PIX_FMT_BAYER_RGGB10_PACKED = 16,    /**< RGGB10_PACKED */
        IMGCNV_PIX_FMT_BAYER_RGGB12 = 17,   /**< RGGB12 像素以16位格式存储，采用LSb对齐 */
        IMGCNV_PIX_FMT_BAYER_GRBG12 = 18,   /**< GRBG12 */
        IMGCNV_PIX_FMT_BAYER_BGGR12 = 19,   /**< BGGR12 */
        IMGCNV_PIX_FMT_BAYER_GBRG12 = 20,   /**< GBRG12 */
        IMGCNV_PIX_FMT_BAYER_RGGB12_PACKED = 21,    /**< RGGB12_PACKED */
        IMGCNV_PIX_FMT_BAYER_GRGB12_PACKED = 22,    /**< GRBG12_PACKED */
        IMGCNV_PIX_FMT_BAYER_BGGR12_PACKED = 23,    /**< BGGR12_PACKED */
        IMGCNV_PIX_FMT_BAYER_GBRG12_PACKED = 24,    /**< GBRG12_PACKED */
        IMGCNV_PIX_FMT_NUM = 25

    }



    /// <summary>
    /// These masks follow the GigE Vision pixel format layout. The top byte marks mono or color,
    /// bits 16 to 23 hold the bits per pixel, and the low 16 bits hold an id. GVSP_PIX_RGB and
    /// GVSP_PIX_COLOR are the same value.
    /// </summary>
    internal struct PixelParam
    {
        public const int GVSP_PIX_MONO = 0x01000000;
        public const int GVSP_PIX_RGB = 0x02000000;
        public const int GVSP_PIX_COLOR = 0x02000000;
        /// <summary>
        /// The occupancy can be read as (format &amp; 0x00FF0000) &gt;&gt; 16. For example,
        /// 0x000C0000 gives 12 bits per pixel.
        /// </summary>
        public const int GVSP_PIX_OCCUPY1BIT = 0x00010000;
        public const int GVSP_PIX_OCCUPY2BIT = 0x00020000;
        public const int GVSP_PIX_OCCUPY4BIT = 0x00040000;
        public const int GVSP_PIX_OCCUPY8BIT = 0x00080000;
        public const int GVSP_PIX_OCCUPY12BIT = 0x000C0000;
        public const int GVSP_PIX_OCCUPY16BIT = 0x00100000;
        public const int GVSP_PIX_OCCUPY24BIT = 0x00180000;
        public const int GVSP_PIX_OCCUPY32BIT = 0x00200000;
        public const int GVSP_PIX_OCCUPY36BIT = 0x00240000;
        public const int GVSP_PIX_OCCUPY48BIT = 0x00300000;
    }

    /// <summary>
    /// The implicit values are 0, 1 and 2, and they reach the native BmpEncode as integers, so
    /// reordering the members changes what the encoder receives. BmpEncoder only ever picks
    /// IT_BMP_32 or IT_BMP_8_GAY.
    /// </summary>
    [Serializable]
    [FlagsAttribute]
    internal enum ImageType
    {
        IT_BMP_8_GAY,
        IT_BMP_24,
        IT_BMP_32
    }

    /// <summary>
    /// TriggerFrameEnum separates single-frame from multi-frame triggering.
    /// </summary>
    internal enum TriggerFrameEnum
    {
        SignalFrameTrigger = 0,//单帧触发
        MultiFrameTrigger = 1,//多帧触发
    }

    /// <summary>
    /// GrabLoop is passed to IStream.Start to choose the grab loop type.
    /// </summary>
    public enum GrabLoop
    {
        ProvidedByStreamGrabber = 0,
        ProvidedByUser = 1,
        ProvidedByGrabberCache = 2,
    }

    /// <summary>
    /// GrabStrategyEnum is passed to IStream.Start to choose between sequential frames and the
    /// latest image. grabStrartegyUndefined sits outside both.
    /// </summary>
    public enum GrabStrategyEnum
    {
        grabStrartegySequential = 0,
        grabStrartegyLatestImage = 1,
        grabStrartegyUndefined = 2,
    }

    public enum LogType
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        Annually = 3,
    }

    public enum MessageType
    {
        UnKnown = 0,
        Information = 1,
        Warnning = 2,
        Debug = 3,
        Error = 4,
    }

    /// <summary>
    /// userSetInvalid (3) lies outside the saved sets 0 to 2.
    /// </summary>
    public enum UserSetType
    {
        userSetDefault = 0,
        userSet1 = 1,
        userSet2 = 2,
        userSetInvalid = 3,
    }

    /// <summary>
    /// Codes use the GVSP layout from PixelParam. For example, gvspPixelMono8 = 0x01000000 |
    /// 0x00080000 | 0x0001. pixelTypeUndefined and pixelTypeException are not real formats.
    /// </summary>
    public enum GvspPixelFormatType
    {
        pixelTypeUndefined = -1,
        pixelTypeException = 0,
        gvspPixelMono1p = 0x01010037,
        gvspPixelMono2p = 0x01020038,
        gvspPixelMono4p = 0x01040039,
        gvspPixelMono8 = 0x01080001,
        gvspPixelMono8S = 0x01080002,
        /// <summary>
        /// Mono10 and Mono12 share the 16-bit occupancy 0x10 and differ only in their ids.
        /// </summary>
        gvspPixelMono10 = 0x01100003,
        /// <summary>
        /// Packed formats use 0x0C, that is 12 bits per pixel, so a 100-pixel Mono10Packed row
        /// takes 150 bytes.
        /// </summary>
        gvspPixelMono10Packed = 0x010C0004,
        gvspPixelMono12 = 0x01100005,
        gvspPixelMono12Packed = 0x010C0006,
        gvspPixelMono14 = 0x01100025,
        gvspPixelMono16 = 0x01100007,
        gvspPixelBayGR8 = 0x01080008,
        gvspPixelBayRG8 = 0x01080009,
        gvspPixelBayGB8 = 0x0108000A,
        gvspPixelBayBG8 = 0x0108000B,
        gvspPixelBayGR10 = 0x0110000C,
        gvspPixelBayRG10 = 0x0110000D,
        gvspPixelBayGB10 = 0x0110000E,
        gvspPixelBayBG10 = 0x0110000F,
        gvspPixelBayGR12 = 0x01100010,
        gvspPixelBayRG12 = 0x01100011,
        gvspPixelBayGB12 = 0x01100012,
        gvspPixelBayBG12 = 0x01100013,
        gvspPixelBayGR10Packed = 0x010C0026,
        gvspPixelBayRG10Packed = 0x010C0027,
        gvspPixelBayGB10Packed = 0x010C0028,
        gvspPixelBayBG10Packed = 0x010C0029,
        gvspPixelBayGR12Packed = 0x010C002A,
        gvspPixelBayRG12Packed = 0x010C002B,
        gvspPixelBayGB12Packed = 0x010C002C,
        gvspPixelBayBG12Packed = 0x010C002D,
        gvspPixelBayGR16 = 0x0110002E,
        gvspPixelBayRG16 = 0x0110002F,
        gvspPixelBayGB16 = 0x01100030,
        gvspPixelBayBG16 = 0x01100031,
        /// <summary>
        /// RGB8 takes 24 bits per pixel and RGBA8 takes 32. BGR variants only change the byte
        /// order.
        /// </summary>
        gvspPixelRGB8 = 0x02180014,
        gvspPixelBGR8 = 0x02180015,
        gvspPixelRGBA8 = 0x02200016,
        gvspPixelBGRA8 = 0x02200017,
        /// <summary>
        /// These 10, 12 and 16-bit RGB formats take 0x30, that is 48 bits per pixel.
        /// </summary>
        gvspPixelRGB10 = 0x02300018,
        gvspPixelBGR10 = 0x02300019,
        gvspPixelRGB12 = 0x0230001A,
        gvspPixelBGR12 = 0x0230001B,
        gvspPixelRGB16 = 0x02300033,
        gvspPixelRGB10V1Packed = 0x0220001C,
        gvspPixelRGB10P32 = 0x0220001D,
        gvspPixelRGB12V1Packed = 0x02240034,
        gvspPixelRGB565P = 0x02100035,
        gvspPixelBGR565P = 0x02100036,
        /// <summary>
        /// YUV411 averages 12 bits per pixel (0x0C), YUV422 averages 16 (0x10), and full UYV takes
        /// 24 (0x18).
        /// </summary>
        gvspPixelYUV411_8_UYYVYY = 0x020C001E,
        gvspPixelYUV422_8_UYVY = 0x0210001F,
        gvspPixelYUV422_8 = 0x02100032,
        gvspPixelYUV8_UYV = 0x02180020,
        gvspPixelYCbCr8CbYCr = 0x0218003A,
        gvspPixelYCbCr422_8 = 0x0210003B,
        gvspPixelYCbCr422_8_CbYCrY = 0x02100043,
        gvspPixelYCbCr411_8_CbYYCrYY = 0x020C003C,
        gvspPixelYCbCr601_8_CbYCr = 0x0218003D,
        gvspPixelYCbCr601_422_8 = 0x0210003E,
        gvspPixelYCbCr601_422_8_CbYCrY = 0x02100044,
        gvspPixelYCbCr601_411_8_CbYYCrYY = 0x020C003F,
        gvspPixelYCbCr709_8_CbYCr = 0x02180040,
        gvspPixelYCbCr709_422_8 = 0x02100041,
        gvspPixelYCbCr709_422_8_CbYCrY = 0x02100045,
        gvspPixelYCbCr709_411_8_CbYYCrYY = 0x020C0042,
        /// <summary>
        /// For planar formats the occupancy gives the total bits of all planes per pixel.
        /// </summary>
        gvspPixelRGB8Planar = 0x02180021,
        gvspPixelRGB10Planar = 0x02300022,
        gvspPixelRGB12Planar = 0x02300023,
        gvspPixelRGB16Planar = 0x02300024,
    }
}
