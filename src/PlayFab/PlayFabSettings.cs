/*
 * Settings enums for choosing the web request mechanism and the PlayFab log levels.
 */
using System;

namespace PlayFab
{
    public enum WebRequestType
    {
        UnityWww,
        HttpWebRequest,
        UnityWebRequest,
        CustomHttp
    }

    [Flags]
    public enum PlayFabLogLevel
    {
        None = 0x0,
        Debug = 0x1,
        Info = 0x2,
        Warning = 0x4,
        Error = 0x8,
        /// <summary>
        /// All = 0xf sets the Debug, Info, Warning and Error bits together.
        /// </summary>
        All = 0xf
    }
}
