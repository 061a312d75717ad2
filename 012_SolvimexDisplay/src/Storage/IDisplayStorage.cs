/*
 * Persistence contract for display items stored under string keys, for ordered key lists, and for
 * per-monitor path information. Reads fill ref arguments supplied by the caller, and most members
 * return a one-byte bool.
 */
using System;
using System.Collections.Generic;
using Solvimex.Display.DataType;
using System.Runtime.InteropServices;

namespace Solvimex.Display.Storage
{
    public interface IDisplayStorage
    {
        void SetRoot(String root);
        /// <summary>
        /// The flag comes back through the ref argument, separate from the returned bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] bool IsGenerated(ref bool b);
        [return: MarshalAs(UnmanagedType.U1)] bool SetGenerated([MarshalAs(UnmanagedType.U1)] bool b);
        /// <summary>
        /// The list is passed by ref so the implementation can fill or replace it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] bool ListupItems(ref List<string> items);
        [return: MarshalAs(UnmanagedType.U1)] bool ReadItem(String key, ref DisplayItem item);
        [return: MarshalAs(UnmanagedType.U1)] bool WriteItem(String key, DisplayItem item);
        [return: MarshalAs(UnmanagedType.U1)] bool DeleteItem(String key);
        [return: MarshalAs(UnmanagedType.U1)] bool ReadKeys(String key, ref List<string> orders);
        [return: MarshalAs(UnmanagedType.U1)] bool WriteKeys(String key, List<string> orders);
        [return: MarshalAs(UnmanagedType.U1)] bool RenameItem(System.String key, System.String name);
        [return: MarshalAs(UnmanagedType.U1)] bool ClearItems();

        /// <summary>
        /// Monitor information is keyed by a DisplayPathInfo, not by a string key.
        /// </summary>
        DisplayPathInfo ReadMonitorInfo(DisplayPathInfo path);
        [return: MarshalAs(UnmanagedType.U1)] bool IsExistMonitorInfo(DisplayPathInfo path);
        [return: MarshalAs(UnmanagedType.U1)] bool WriteMonitorInfo(DisplayPathInfo path);
    }
}
