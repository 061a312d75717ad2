using System.Linq;
using System.Runtime.InteropServices;
using Solvimex.Display.DataType;

namespace Solvimex.Display.Control
{
    public class DisplayDevice
    {
        /// <summary>
        /// generates an instance of IDisplayDevice
        /// </summary>
        /// <returns>an instance of IDisplayDevice</returns>
        public static IDisplayDevice CreateInstance()
        {
            return DisplayDeviceBase.CreateInstance();
        }

        /// <summary>
        /// generates an instance of IDisplayDevice according to the real GPU
        /// </summary>
        /// <returns>an instance of IDisplayDevice</returns>
        public static IDisplayDevice CreateInstanceByRealGPU()
        {
            return DisplayDeviceBase.CreateInstanceByRealGPU();
        }

        /// <summary>
        /// generates an instance of IDisplayDevice according to the OS
        /// </summary>
        /// <returns>an instance of IDisplayDevice</returns>
        public static IDisplayDevice CreateInstanceByOS()
        {
            return DisplayDeviceBase.CreateInstanceByOS();
        }

        /// <summary>
        /// Calcurate topology from current topology and paths
        /// </summary>
        /// <param name="item">the display item need to calcurate</param>
        /// <returns>topology information</returns>
        public static Topology CalcTopology(DisplayItem item)
        {
            return DisplayDeviceBase.CalcTopology(item);

        }

        /// <summary>
        /// parses the EDID into the target device name
        /// </summary>
        /// <returns>if parsed, return true, else return false</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ParseEDID(byte[] edid, ref TargetDeviceName tdn)
        {
            return DisplayDeviceBase.ParseEDID(edid, ref tdn);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool GetPreferedModeFromEDID(byte[] edid, ref TargetModeInfo tm)
        {
            return DisplayDeviceBase.GetPreferedModeFromEDID(edid, ref tm);
        }
    }
}
