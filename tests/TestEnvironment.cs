using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Xunit;

// The tests share one process environment (the display stand-in's variables, Mono's registry): one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Solvimex.Tests
{
    /// <summary>
    /// Test setup: the Windows display API stand-in (stubs/winapi) with a fresh copy of its data file (an internal
    /// panel and an HDMI monitor), and the registry as Windows fills it for those monitors.
    /// </summary>
    internal static class TestEnvironment
    {
        const string EnumDisplayKey = @"SYSTEM\CurrentControlSet\Enum\DISPLAY";

        /// <summary>Mono keeps HKLM in MONO_REGISTRY_PATH (else /etc/mono/registry): put it in the private HOME.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void UsePrivateMachineRegistry()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH")))
            {
                string home = Environment.GetEnvironmentVariable("HOME") ?? Path.GetTempPath();
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(home, ".mono", "machine-registry"));
            }
        }

        /// <summary>
        /// Mono's WinForms reads the X screens once (Xinerama, which the X server answers from its RandR monitors). The
        /// test command's Xvfb has one screen: before any form asks, it gets two monitors laid out as the stand-in's
        /// extend layout, the panel at 0,0 (1920x1080) and the HDMI monitor right of it (2560x1440). The connection
        /// stays open for the test run, which the monitors need.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void UseTwoMonitorsOnX()
        {
            IntPtr display = Environment.GetEnvironmentVariable("DISPLAY") == null ? IntPtr.Zero : XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero) return;
            IntPtr root = XDefaultRootWindow(display);
            var resources = Marshal.PtrToStructure<XRRScreenResources>(XRRGetScreenResources(display, root));
            int[][] monitors = { new[] { 0, 0, 1920, 1080 }, new[] { 1920, 0, 2560, 1440 } };
            for (int i = 0; i < monitors.Length; i++)
            {
                // The first takes the screen's output, so it stands in place of that output's own monitor.
                IntPtr m = XRRAllocateMonitor(display, i == 0 ? 1 : 0);
                var info = Marshal.PtrToStructure<XRRMonitorInfo>(m);
                info.name = XInternAtom(display, "SOLVIMEX-" + i, false);
                info.primary = i == 0 ? 1 : 0;
                info.x = monitors[i][0]; info.y = monitors[i][1]; info.width = monitors[i][2]; info.height = monitors[i][3];
                info.mwidth = info.width / 4; info.mheight = info.height / 4;
                if (i == 0) Marshal.WriteIntPtr(info.outputs, Marshal.ReadIntPtr(resources.outputs));
                Marshal.StructureToPtr(info, m, false);
                XRRSetMonitor(display, root, m);
            }
            XSync(display, false);
        }

        [StructLayout(LayoutKind.Sequential)]
        struct XRRScreenResources { public IntPtr timestamp, configTimestamp; public int ncrtc; public IntPtr crtcs; public int noutput; public IntPtr outputs; }

        [StructLayout(LayoutKind.Sequential)]
        struct XRRMonitorInfo { public IntPtr name; public int primary, automatic, noutput, x, y, width, height, mwidth, mheight; public IntPtr outputs; }

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] static extern int XSync(IntPtr display, bool discard);
        [DllImport("libXrandr.so.2")] static extern IntPtr XRRGetScreenResources(IntPtr display, IntPtr window);
        [DllImport("libXrandr.so.2")] static extern IntPtr XRRAllocateMonitor(IntPtr display, int outputs);
        [DllImport("libXrandr.so.2")] static extern void XRRSetMonitor(IntPtr display, IntPtr window, IntPtr monitor);

        /// <summary>
        /// Points the stand-in at a fresh copy of stubs/winapi/displays.txt (its state starts from the data file's
        /// default), seeds HKLM\...\Enum\DISPLAY\&lt;PnP id&gt;\&lt;instance&gt;\Device Parameters\EDID from it, and empties
        /// the program's own store (HKCU\Software\SOLVIMEX\DisplayConfig). Returns the data file's path.
        /// </summary>
        internal static string Displays(string defaultTopology = "internal", bool hdmiConnected = true)
        {
            string dir = Path.Combine(Path.GetTempPath(), "solvimex-displays-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string[] lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "displays.txt"))
                .Select(l => l.StartsWith("default ") ? "default " + defaultTopology : l)
                .Select(l => !hdmiConnected && l.StartsWith("target ") && l.Contains(" hdmi ") ? l.Replace(" connected", " disconnected") : l)
                .ToArray();
            string data = Path.Combine(dir, "displays.txt");
            File.WriteAllLines(data, lines);
            Environment.SetEnvironmentVariable("SOLVIMEX_DISPLAY_STUB", data);
            Environment.SetEnvironmentVariable("SOLVIMEX_DISPLAY_STATE", null);

            Registry.CurrentUser.DeleteSubKeyTree(Solvimex.Display.Signature.DisplayConfigRootKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(EnumDisplayKey, false);
            string key = null;
            List<byte> edid = new List<byte>();
            foreach (string line in lines.Concat(new[] { "target" }))
            {
                string[] f = line.Split(' ');
                if (f[0] == "target" && key != null)
                {
                    using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
                    {
                        k.SetValue("EDID", edid.ToArray(), RegistryValueKind.Binary);
                    }
                }
                if (f[0] == "target") key = null;
                else if (f[0] == "pnp")
                {
                    key = string.Format(@"{0}\{1}\{2}\Device Parameters", EnumDisplayKey, f[1], f[2]);
                    edid.Clear();
                }
                else if (f[0] == "edid")
                {
                    for (int i = 0; i + 1 < f[1].Length; i += 2)
                        edid.Add(byte.Parse(f[1].Substring(i, 2), NumberStyles.HexNumber));
                }
            }
            return data;
        }

        /// <summary>One path of the configuration the stand-in has applied (its state file).</summary>
        internal sealed class AppliedPath
        {
            public uint TargetId;
            public int Display;      // \\.\DISPLAYn
            public uint Width, Height;
            public int X, Y;
        }

        /// <summary>The active paths in the stand-in's state file, in display order.</summary>
        internal static List<AppliedPath> Applied()
        {
            string state = Environment.GetEnvironmentVariable("SOLVIMEX_DISPLAY_STUB") + ".state";
            var sources = new Dictionary<int, string[]>();
            var paths = new List<AppliedPath>();
            foreach (string[] f in File.ReadAllLines(state).Select(l => l.Split(' ')))
            {
                if (f[0] == "source")
                {
                    sources[int.Parse(f[1])] = f;
                }
                else if (f[0] == "path")
                {
                    string[] s = sources[int.Parse(f[2])];
                    string[] size = s[2].Split('x'), pos = s[3].Split(',');
                    paths.Add(new AppliedPath
                    {
                        TargetId = uint.Parse(f[1]), Display = int.Parse(f[2]),
                        Width = uint.Parse(size[0]), Height = uint.Parse(size[1]),
                        X = int.Parse(pos[0]), Y = int.Parse(pos[1]),
                    });
                }
            }
            return paths;
        }
    }
}
