/*
 * Bit flags for thumbnail requests, where each option except None sets one bit and options combine
 * with bitwise OR, so BiggerSizeOk | IconOnly is 0x05.
 */
using System;

namespace SyreBex.Service.UpDownLoad
{
    [Flags]
    public enum ThumbnailOptions
    {
        None = 0x00,
        BiggerSizeOk = 0x01,
        InMemoryOnly = 0x02,
        IconOnly = 0x04,
        ThumbnailOnly = 0x08,
        InCacheOnly = 0x10,
        Win8CropToSquare = 0x20,
        Win8WideThumbnails = 0x40,
        Win8IconBackground = 0x80,
        /// <summary>
        /// ScaleUp below names this same 0x100 bit.
        /// </summary>
        Win8ScaleUp = 0x100,

        /// <summary>
        /// The name callers use for Win8ScaleUp.
        /// </summary>
        ScaleUp = Win8ScaleUp
    }
}
