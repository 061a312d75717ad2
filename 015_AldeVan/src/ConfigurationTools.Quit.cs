/*
 * Asks other processes to quit by broadcasting window messages. Each method registers a message
 * name and posts it to HWND_BROADCAST (0xFFFF) with a command in wParam. Each returns 0 without
 * waiting or checking whether the post succeeded.
 */
using System;
using Solvimex.Utility.Misc;
namespace AldeVan
{
    public partial class ConfigurationTools
    {
        public static int QuitTDUSrv()
        {
            // RegisterWindowMessage gives the same number for a given name in every process, so
            // receivers that registered the same name recognise the message.
            uint WM_TDU_PRIVATE = NativeMethods.RegisterWindowMessage("TDU_MESSAGE");
            uint wParam = NativeMethods.RegisterWindowMessage("TDU_SRV_EXIT");

            NativeMethods.PostMessage((IntPtr)0xFFFF,
                                             WM_TDU_PRIVATE,
                                             (IntPtr)wParam,
                                             IntPtr.Zero);
            return 0;
        }


        public static int QuitTaskSwitcher()
        {
            uint WM_TDU_PRIVATE = NativeMethods.RegisterWindowMessage("BraleNia_Message");
            NativeMethods.PostMessage((IntPtr)0xFFFF,
                                 WM_TDU_PRIVATE,
                                 (IntPtr)3,
                                 IntPtr.Zero);
            return 0;
        }

        public static int QuitTDU()
        {
            uint WM_TDU_PRIVATE = NativeMethods.RegisterWindowMessage("TDU_MESSAGE");
            // Unlike QuitTDUSrv, which sends a registered message number, this sends the fixed
            // command 2.
            uint wParam = 2;
            NativeMethods.PostMessage((IntPtr)0xFFFF,
                                             WM_TDU_PRIVATE,
                                             (IntPtr)wParam,
                                             IntPtr.Zero);
            return 0;
        }
    }
}
