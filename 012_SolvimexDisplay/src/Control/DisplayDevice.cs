/*
 * Exposes the display-device factory methods and the EDID and topology helpers as static calls
 * that forward unchanged to DisplayDeviceBase, so callers need only this class and IDisplayDevice.
 */
using Microsoft.Win32.SafeHandles;
using Solvimex.Display.DataType;


namespace Solvimex.Display.Control
{
    public class DisplayDevice
    {
        static public IDisplayDevice CreateInstance()
        {
            return DisplayDeviceBase.CreateInstance();
        }

        static public IDisplayDevice CreateInstanceByRealGPU()
        {
            return DisplayDeviceBase.CreateInstanceByRealGPU();
        }

        static public IDisplayDevice CreateInstanceByOS()
        {
            return DisplayDeviceBase.CreateInstanceByOS();
        }

        static public Topology CalcTopology(DisplayItem item)
        {
            return DisplayDeviceBase.CalcTopology(item);
        }

        /// <summary>
        /// Parsed results come back through the ref argument, and the bool is passed straight
        /// through from DisplayDeviceBase.
        /// </summary>
        static public bool ParseEDID(byte[] edid, ref DataType.TargetDeviceName tdn)
        {
            return DisplayDeviceBase.ParseEDID(edid, ref tdn);
        }

        static public bool GetPreferedModeFromEDID(byte[] edid, ref DataType.TargetModeInfo tm)
        {
            return DisplayDeviceBase.GetPreferedModeFromEDID(edid, ref tm);
        }

    }
}
