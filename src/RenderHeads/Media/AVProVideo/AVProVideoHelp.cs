/*
 * AVProVideo enums for the Android video API choice, error codes, streaming file formats and alpha
 * packing layouts.
 */
using UnityEngine;



namespace RenderHeads.Media.AVProVideo
{
    public static class Android
    {
        public enum VideoApi
        {
            MediaPlayer = 1, // Uses Android MediaPlayer
            ExoPlayer = 2,	// Uses Exoplayer 2
        }
    }

    public enum ErrorCode
    {
        /// <summary>
        /// None = 0 means no error; the failure codes are spaced 100 apart.
        /// </summary>
        None = 0,
        LoadFailed = 100,
        DecodeFailed = 200,
    }

    public enum FileFormat
    {
        Unknown = 0,
        HLS = 1,
        DASH = 2,
        SmoothStreaming = 3,
    }

    public enum AlphaPacking
    {
        None,
        TopBottom,
        LeftRight,
    }
}
