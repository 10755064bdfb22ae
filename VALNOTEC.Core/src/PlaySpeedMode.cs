/*
 * Playback speeds as flag bits 1 to 16; names count position while Description gives the
 * multiplier, so THREE is x4 and ONE shows nothing.
 */
using System;
using System.ComponentModel;

namespace VALNOTEC
{
    [Flags]
    public enum PlaySpeedMode
    {
        [Description("")]
        ONE = 1,
        [Description("x2")]
        TWO = 2,
        [Description("x4")]
        THREE = 4,
        [Description("x8")]
        FROU = 8,
        [Description("x16")]
        FIVE = 16
    }
}
