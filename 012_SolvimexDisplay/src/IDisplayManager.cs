/*
 * Declares the dual COM interface through which clients save, list, reorder, rename, delete,
 * restore and apply display configurations identified by string keys or indexes, and query
 * GPU-level facts. Because the interface is dual and COM-visible with a fixed GUID, its member
 * order defines the vtable and dispatch layout existing clients bind to, so new members belong at
 * the end. Booleans cross the boundary as one-byte values.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using Solvimex.Display;
using Solvimex.Display.Control;
using Solvimex.Display.Color;

namespace Solvimex.Display
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [GuidAttribute("B69F8312-A964-47ce-9A3C-103F5FCF7FFA")]
    public interface IDisplayManager : IDisposable
    {
        string[] GetAllDisplayKeys();
        /// <summary>
        /// COM has no overloading, so the type library exporter gives later overloads decorated
        /// names such as GetAvailableDisplayKeys_2; curkey is passed by ref.
        /// </summary>
        string[] GetAvailableDisplayKeys(ref string curkey, [MarshalAs(UnmanagedType.U1)] bool isRecursiveAll);
        string[] GetAvailableDisplayKeys(ref string curkey);
        [return: MarshalAs(UnmanagedType.U1)] bool SaveCurrentDisplayState(System.String name, Solvimex.Display.DisplaySaveFlag flag);
        [return: MarshalAs(UnmanagedType.U1)] bool RestoreDisplayState(System.String key);
        [return: MarshalAs(UnmanagedType.U1)] bool SetDisplayState(Solvimex.Display.DataType.DisplayItem item);
        /// <summary>
        /// Extends the one-argument form with isstore and flag; COM sees it under a decorated name
        /// as well.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] bool SetDisplayState(Solvimex.Display.DataType.DisplayItem item, [MarshalAs(UnmanagedType.U1)] bool isstore, Solvimex.Display.DisplaySaveFlag flag);
        [return: MarshalAs(UnmanagedType.U1)] bool SetDisplayStateTest(Solvimex.Display.DataType.DisplayItem item);
        [return: MarshalAs(UnmanagedType.U1)] bool SetDisplayResolution(Solvimex.Display.DataType.DisplayItem item);
        string[] GetXMLByCurrentDisplayState();
        [return: MarshalAs(UnmanagedType.U1)] bool RenameDisplayItem(System.String key, System.String name);
        void DeleteDisplayItem(System.String key);
        Solvimex.Display.DataType.DisplayItem GetDisplayAllPathInfos();
        Solvimex.Display.DataType.DisplayItem GetAvailableDisplays();
        Solvimex.Display.DataType.DisplayItem GetCurrentDisplayState();
        /// <summary>
        /// Items can be fetched by index or by key; the Info variants follow the same pair.
        /// </summary>
        Solvimex.Display.DataType.DisplayItem GetDisplayItem(int i);
        Solvimex.Display.DataType.DisplayItem GetDisplayItem(System.String key);
        Solvimex.Display.DataType.DisplayItem GetDisplayItemInfo(int i);
        Solvimex.Display.DataType.DisplayItem GetDisplayItemInfo(System.String key);
        [return: MarshalAs(UnmanagedType.U1)] bool SwapOrderOfKeys(System.String key1, System.String key2);
        [return: MarshalAs(UnmanagedType.U1)] bool MoveOrderBeforeOfKey(System.String key, System.String beforekey);
        [return: MarshalAs(UnmanagedType.U1)] bool MoveOrder(System.String key, int index);
        void SetDisplayItemShow(System.String key, [MarshalAs(UnmanagedType.U1)] bool isshow);
        int GetUsableNumOfConnectorsInExtend();
        int GetUsableNumOfConnectorsInClone();
        void RestoreDefault();
        void SetCurrentForPanic();
        void SyncDatabase();
        [return: MarshalAs(UnmanagedType.U1)] bool ZoomResolution();
        [return: MarshalAs(UnmanagedType.U1)] bool GetFavoriteItem();
        void SetFavoriteItem([MarshalAs(UnmanagedType.U1)] bool isShow);
        /// <summary>
        /// Returns a one-byte bool, while IDisplayDevice.SetTransaction reports a DisplayErrorCode.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] bool SetTransaction(Solvimex.Display.TransactionMode mode);
        Solvimex.Display.GPUType GetUsedGPUType();
        [return: MarshalAs(UnmanagedType.U1)] bool SaveDisplahPathInfo(Solvimex.Display.DataType.DisplayPathInfo path);

        Solvimex.Display.DataType.DisplayPathInfo LoadDisplayPathInfo(Solvimex.Display.DataType.DisplayPathInfo path);
        [return: MarshalAs(UnmanagedType.U1)] bool IsSavedDisplayPathInfo(Solvimex.Display.DataType.DisplayPathInfo path);
        Solvimex.Display.DataType.TargetModeInfo GetPreferredMode(Solvimex.Display.DataType.DisplayPathInfo path);
    }
}
