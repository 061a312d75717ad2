/*
 * Defines the contract a GPU-specific display backend exposes to the rest of the library, plus the
 * QueryMultiPath callback. Operations that change or query hardware report a DisplayErrorCode.
 * Methods taking ref DisplayPathInfo write their results into the caller's path. Getters that
 * produce data return it directly. Boolean results are marshaled as a single byte.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.InteropServices;
using Solvimex.Display.Control;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control
{
    /// <summary>
    /// Supplies a DisplayItem for a given index; GetAvailableDisplays receives one so a backend can
    /// obtain the items whose keys it returns.
    /// </summary>
    public delegate DisplayItem QueryMultiPath(int index);

    public interface IDisplayDevice : IDisposable
    {
        DisplayErrorCode SetCurrentDisplay(Solvimex.Display.DataType.DisplayItem item);
        DisplayErrorCode SetCurrentDisplayTest(Solvimex.Display.DataType.DisplayItem item);
        DisplayErrorCode SetPrimaryResolution(Solvimex.Display.DataType.DisplayItem item);
        DisplayErrorCode SetResolution(Solvimex.Display.DataType.DisplayItem item);
        DisplayItem GetCurrentDisplay();
        DisplayItem GetAllDisplayPaths();
        string[] GetAvailableDisplays(QueryMultiPath queryMultiPath);
        byte[] GetEDID(DisplayPathInfo path);
        byte[] GetEDIDbyI2C(DisplayPathInfo path);

        DisplayErrorCode SetGammaRamp(DisplayPathInfo path);
        DisplayErrorCode GetGammaRamp(ref DisplayPathInfo path);

        /// <summary>
        /// U1 makes the bool a single byte for native and COM callers instead of the default
        /// four-byte form.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] bool IsSupportedGammaRamp3D();
        DisplayErrorCode SetGammaRamp3D(DisplayPathInfo path);
        DisplayErrorCode GetGammaRamp3D(ref DisplayPathInfo path);

        DisplayErrorCode SetColor(DisplayPathInfo path);
        DisplayErrorCode GetColor(ref DisplayPathInfo path);

        /// <summary>
        /// IsSupported reports the same state that backend construction decides, such as the Intel
        /// backend's isSupported flag.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] bool IsSupported();
        [return: MarshalAs(UnmanagedType.U1)] bool IsNeedNativeAPI();
        int GetSupportedMultiMonitorsCount();
        int GetSupportedCloneMonitorsCount();

        DisplayErrorCode GetMonitorPowerState(DisplayPathInfo path, ref PowerState capable, ref PowerState current);
        DisplayErrorCode SetMonitorPowerState(DisplayPathInfo path, PowerState state);
        PowerControlFunction GetSupportedPowerControlFunction();
        TargetModeInfo GetPreferredMode(DisplayPathInfo path);
        /// <summary>
        /// Start and Stop bracket a group of changes; RefreshTransaction takes no mode.
        /// </summary>
        DisplayErrorCode SetTransaction(Solvimex.Display.TransactionMode mode);
        void RefreshTransaction();
        GPUType GetUsedGPUType();
        GPUType GetGPUType();
        System.Collections.Generic.IComparer<Solvimex.Display.DataType.DisplayPathInfo> GetComparerForIndexing();
        System.Collections.Generic.IComparer<Solvimex.Display.DataType.DisplayPathInfo> GetComparerForClone();

        [return: MarshalAs(UnmanagedType.U1)] bool IsUseGenerator();
    }
}
