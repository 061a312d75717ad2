using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Solvimex.BIOS;
using Solvimex.Display;
using Solvimex.Display.ConfigurationNotify;
using Solvimex.Display.ConfigurationNotify.Model;
using Solvimex.Display.ConfigurationNotify.Properties;
using Solvimex.Utility.Notification;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// The toast jobs (JalraLix /notify Configuration /notifyopt conf|warn) as the host runs them: the model's
    /// Initalize, then ToastNotificationProc on the toast stand-in (stubs/toast), which records each toast in
    /// SOLVIMEX_TOAST_LOG and answers with SOLVIMEX_TOAST_ANSWER.
    /// </summary>
    public class ConfigurationNotifyTests
    {
        const string OptionKey = @"Software\SOLVIMEX\DisplayUtility\Solvimex.Display.Configuration";

        string _log;

        /// <summary>The stand-in monitors, no opt-out values, an empty toast log and the given answer.</summary>
        void Setup(string answer, bool hdmiConnected = true)
        {
            TestEnvironment.Displays("internal", hdmiConnected);
            Registry.CurrentUser.DeleteSubKeyTree(OptionKey, false);
            _log = Path.Combine(Path.GetTempPath(), "solvimex-toasts-" + Guid.NewGuid().ToString("N") + ".log");
            Environment.SetEnvironmentVariable("SOLVIMEX_TOAST_LOG", _log);
            Environment.SetEnvironmentVariable("SOLVIMEX_TOAST_ANSWER", answer);
        }

        static void SetOption(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(OptionKey))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>The host's /notify path: Initalize, and when it allows, the toast. True once the handler ran.</summary>
        static bool Notify(ConfigurationNotifyModel model, params string[] args)
        {
            if (!model.Initalize(args))
            {
                return false;
            }
            // The host's thread has a Dispatcher (WPF's Application), which ToastNotificationProc asks for.
            System.Windows.Threading.Dispatcher dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            bool unloaded = false;
            ToastNotificationProc toast = new ToastNotificationProc("Solvimex.Display.Utility", model);
            toast.Unloaded += (o, e) => unloaded = true;
            toast.ShowNotification();
            return unloaded;
        }

        /// <summary>The recorded toasts: app id, answer, XML.</summary>
        string[][] Recorded()
        {
            return File.Exists(_log) ? File.ReadAllLines(_log).Select(l => l.Split('\t').Skip(1).ToArray()).ToArray() : new string[0][];
        }

        static string Texts(string xml)
        {
            return string.Join("|", System.Xml.Linq.XDocument.Parse(xml).Descendants("text").Select(t => t.Value));
        }

        [Fact]
        public void Conf_NewExternalConnector_ShowsTheToastOnce()
        {
            Setup("dismissed");
            Assert.True(Notify(new ConfigurationNotifyModel(), "conf"));
            Assert.False(Notify(new ConfigurationNotifyModel(), "conf"));

            string[] toast = Recorded().Single();
            Assert.Equal("Solvimex.Display.Utility", toast[0]);
            Assert.Equal("dismissed", toast[1]);
            Assert.Contains("template=\"ToastText02\"", toast[2]);
            Assert.Equal(Resources.Plugin_Caption + "|" + Resources.Toast_Configuration, Texts(toast[2]));
        }

        [Fact]
        public void OptOutValues_SuppressTheirToast()
        {
            Setup("dismissed");
            SetOption("DisappearConfigurationMessage", 1);
            SetOption("DisappearWarningMessage", 1);
            Assert.False(Notify(new ConfigurationNotifyModel(), "conf"));
            Assert.False(Notify(new ConfigurationNotifyModel(), "warn"));
            Assert.Empty(Recorded());
            // The opted-out run did not record the connector: it is still new.
            Assert.True(DisplayTools.IsNewConnectorAvailable());
        }

        [Fact]
        public void Warn_BuildsTheLongWarningToast()
        {
            Setup("failed");
            Assert.True(Notify(new ConfigurationNotifyModel(), "warn"));

            string[] toast = Recorded().Single();
            Assert.Equal("failed", toast[1]);
            Assert.Contains("duration=\"long\"", toast[2]);
            Assert.Equal(Resources.Plugin_Caption + "|" + Resources.Toast_Warning, Texts(toast[2]));
        }

        [Fact]
        public void Activated_LaunchesTheConfigurationPage_InTheModelsCulture()
        {
            Setup("activated");
            // JalraLix.exe beside the assembly: here a script that writes down its arguments.
            string dir = Path.GetDirectoryName(typeof(ConfigurationNotifyModel).Assembly.Location);
            string exe = Path.Combine(dir, "JalraLix.exe"), launched = _log + ".launch";
            Assert.False(File.Exists(exe));
            File.WriteAllText(exe, "#!/bin/sh\necho \"$@\" > \"" + launched + "\"\n");
            try
            {
                System.Diagnostics.Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();
                ConfigurationNotifyModel model = new ConfigurationNotifyModel();
                model.ChangeCulture(new CultureInfo("ja-JP"));
                Assert.True(Notify(model, "conf"));

                for (int i = 0; i < 100 && !File.Exists(launched); i++) Thread.Sleep(50);
                Assert.Equal("/launch Solvimex.Display.Configuration /locale ja", File.ReadAllText(launched).Trim());
                Assert.Equal("activated", Recorded().Single()[1]);
            }
            finally
            {
                File.Delete(exe);
            }
        }

        [Fact]
        public void Arguments_CaseInsensitive_LaterModeWins_DebugSkipsTheChecks()
        {
            Setup("dismissed");
            SetOption("DisappearConfigurationMessage", 1);
            Assert.True(Notify(new ConfigurationNotifyModel(), "WARN", "unknown", "Conf", "debug"));
            Assert.Equal(Resources.Plugin_Caption + "|" + Resources.Toast_Configuration, Texts(Recorded().Single()[2]));
            // No argument: the configuration toast, with its checks.
            Assert.False(new ConfigurationNotifyModel().Initalize(null));
        }

        [Fact]
        public void NewConnector_InternalPanelNeverCounts_AlwaysShowRecordsNothing()
        {
            Setup("dismissed", hdmiConnected: false);
            Assert.False(DisplayTools.IsNewConnectorAvailable());

            Setup("dismissed");
            SetOption("AlwaysShowConfigurationMessage", 1);
            Assert.True(Notify(new ConfigurationNotifyModel(), "conf"));
            Assert.True(Notify(new ConfigurationNotifyModel(), "conf"));
            // A string value is no opt-in; the connector was never recorded, so it is still new.
            SetOption("AlwaysShowConfigurationMessage", "1");
            Assert.True(Notify(new ConfigurationNotifyModel(), "conf"));
            Assert.False(Notify(new ConfigurationNotifyModel(), "conf"));
        }

        [Fact]
        public void WarningPorts_SharedGroupsOnly_LastKeyFirst_UnmappedConnectorsLeftOut()
        {
            var groups = new SortedDictionary<int, DigitalDisplayGroupInfo>();
            OutputTechnology[][] connectors = {
                new[] { OutputTechnology.HDMI, OutputTechnology.DISPLAYPORT_EXTERNAL },
                new[] { OutputTechnology.DVI },
                new[] { OutputTechnology.HD15, OutputTechnology.SVIDEO, OutputTechnology.DVI } };
            for (int g = 0; g < connectors.Length; g++)
            {
                groups[g] = new DigitalDisplayGroupInfo();
                for (int c = 0; c < connectors[g].Length; c++)
                    groups[g].Connectors[c] = new DigitalDisplayPortInfo(connectors[g][c], false);
            }
            BIOSHandler.IsOverrideDigitalDisplayPortInfo = true;
            BIOSHandler.OverridedIsSupportGetDigitalDisplayPortInfo = true;
            BIOSHandler.OverridedDigitalDisplayPortInfo = groups;
            try
            {
                Assert.Equal("DVI,ANALOGRGB DISPLAYPORT,HDMI",
                    string.Join(" ", DisplayTools.GetExculusivePorts().Select(d => string.Join(",", d))));
            }
            finally
            {
                BIOSHandler.IsOverrideDigitalDisplayPortInfo = false;
                BIOSHandler.OverridedDigitalDisplayPortInfo = null;
            }
        }
    }
}
