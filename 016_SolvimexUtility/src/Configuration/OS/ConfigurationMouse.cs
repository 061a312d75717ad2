/*
 * The mouse pointer speed of the current user. ResetMouseSpeed puts back the Windows default
 * (10 on the 1-20 scale), SetMouseSpeed another speed; both apply at once and are kept in the user profile.
 */
using System;
using Solvimex.Utility.Misc;

namespace Solvimex.Utility.Configuration.OS
{
    /// <summary>
    /// マウス設定
    /// </summary>
    public static class ConfigurationMouse
    {
        private const int DefaultMouseSpeed = 10;

        /// <summary>
        /// マウスの速度を既定値に戻す
        /// </summary>
        public static void ResetMouseSpeed()
        {
            SetMouseSpeed(DefaultMouseSpeed);
        }

        /// <summary>
        /// マウスの速度 (1-20) を設定する
        /// </summary>
        public static bool SetMouseSpeed(int speed)
        {
            return NativeMethods.SystemParametersInfo(NativeMethods.SPI.SPI_SETMOUSESPEED, 0, new IntPtr(speed),
                NativeMethods.SPIF_UPDATEINIFILE | NativeMethods.SPIF_SENDCHANGE);
        }
    }
}
