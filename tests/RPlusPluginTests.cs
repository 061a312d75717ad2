/*
 * Tests the plug-in's pieces that need no WPF view against the HKCU registry and temp files. These
 * are the status store, which maps ResolutionStatus flags to a DWord through a mode table, the INI
 * writer with its synchronised editor, and the Select, Case and Condition nodes that turn display
 * values into output. Status tests delete their key first, so each starts with no stored value.
 * Setting() builds a new store on every call, so a value read back has gone through the registry
 * and not through object state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using RPlusPlugin;
using RPlusPlugin.RPlusUI;
using RPlusPlugin.Settings;
using RPlusPluginCommon.Enums;
using RPlusPluginCommon.Interfaces;
using Solvimex.Utility.Configuration;
using Xunit;
using Ini = RPlusPlugin.IniHelper;
using SyncIni = RPlusPlugin.IniHelper.SyncObjects;

namespace Solvimex.Tests
{
    /// <summary>
    /// The ResolutionPlus plug-in (002). Mono has no PresentationFramework/PresentationCore: the page's view model
    /// (IViewModel names CommandBinding), Configration and the WPF views do not load here, so the page's jobs are
    /// followed down to what they call (RPlusPluginSetting, IniHelper, the nodes).
    /// </summary>
    public class RPlusPluginTests
    {
        /// <summary>
        /// Every status test shares this one HKCU key; the assembly-wide DisableTestParallelization
        /// keeps them from racing on it.
        /// </summary>
        const string StatusKey = @"Software\SOLVIMEX\ResolutionPlus";
        /// <summary>
        /// Only a path prefix: nothing is written here, the tests compare sample image paths built
        /// under it.
        /// </summary>
        static readonly string Images = Path.Combine(Path.GetTempPath(), "Images");

        /// <summary>The status store as Configuration.xml sets it up (modes: None 0, RPlusOnly 1, RPlusDemo 3).</summary>
        static RPlusPluginSetting Setting(params string[] modes)
        {
            var setting = new RPlusPluginSetting { KeyPath = StatusKey, ValueName = "Status", SampleImageFolder = Images };
            // With no arguments the three-mode table is used; passing modes replaces it entirely,
            // as the two-mode test does to drop RPlusDemo.
            foreach (var mode in modes.Length > 0 ? modes : new[] { "None=0", "RPlusOnly=1", "RPlusDemo=3" })
            {
                // "RPlusOnly=1" splits into key "RPlusOnly" and data "1", kept as text with kind
                // DWord.
                string[] f = mode.Split('=');
                setting.Modes.Add(new RegistryKeyValueEntry { Key = f[0], Value = new RegistryValue { Kind = RegistryValueKind.DWord, Data = f[1] } });
            }
            return setting;
        }

        [Fact]
        public void PlugIn_InResolutionPlusFolder_HasTheStaticInstanceTheWrapperCalls()
        {
            // The wrapper loads <its folder>\ResolutionPlus\RPlusPlugin.dll, takes the type named RPlusPluginViewModelInstance
            // and calls the getter of its static Instance. Under Mono GetTypes() stops at the WPF types, so the lookup is
            // followed on the types that load.
            string outDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "out"));
            Assert.True(File.Exists(Path.Combine(outDir, "RPlusPluginWapper.dll")));
            Assembly plugin = Assembly.LoadFrom(Path.Combine(outDir, "ResolutionPlus", "RPlusPlugin.dll"));
            Type[] types;
            // GetTypes throws ReflectionTypeLoadException when some types fail to load; its Types
            // array still holds the loaded ones, with nulls for the rest, hence the null check.
            try { types = plugin.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types; }

            MethodInfo getter = types.Where(u => u != null && u.Name == "RPlusPluginViewModelInstance").Single().GetProperty("Instance").GetGetMethod();
            // Instance is static, so Invoke takes a null target and no arguments.
            var model = getter.Invoke(null, new object[] { }) as IItemViewModel;

            Assert.NotNull(model);
            Assert.True(model.IsSupprotedBySystem);
            // A second call returning the same object shows the getter hands out one shared
            // instance.
            Assert.Same(model, getter.Invoke(null, new object[] { }));
            Assert.True(File.Exists(Path.Combine(outDir, "ResolutionPlus", "Configuration.xml")));
        }

        [Fact]
        public void Setting_CommitOfBothOn_ReadsBack_AndDefaultCommitsBothOff()
        {
            // With false, DeleteSubKeyTree does not throw on an absent key, so the first read sees
            // no stored value and gives None.
            Registry.CurrentUser.DeleteSubKeyTree(StatusKey, false);
            Assert.Equal(ResolutionStatus.None, Setting().GetResolutionStatus());

            // RPlusPluginControlViewModel.DoCommit with both on, then Default (both off) and DoCommit.
            Setting().SetResolutionStatus(ResolutionStatus.UNKNOWN | ResolutionStatus.RESOLUTION_ON | ResolutionStatus.DEMO_ON);
            // A new store reads the registry: the three flags together come back as BothEnabled.
            Assert.Equal(ResolutionStatus.BothEnabled, Setting().GetResolutionStatus());
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(StatusKey))
            {
                // The raw DWord is 3, the RPlusDemo number from the mode table.
                Assert.Equal(3, key.GetValue("Status"));
            }
            Setting().SetResolutionStatus(ResolutionStatus.UNKNOWN);
            // Neither flag set reads back as NothingEnabled, unlike None at the start when nothing
            // was stored.
            Assert.Equal(ResolutionStatus.NothingEnabled, Setting().GetResolutionStatus());
        }

        [Fact]
        public void Setting_ModesDecideWhatIsUsable_DemoWithoutResolutionPlusIsNone()
        {
            Registry.CurrentUser.DeleteSubKeyTree(StatusKey, false);
            // With no RPlusDemo entry, the demo has no mode number, so only ResolutionEnable is
            // true.
            RPlusPluginSetting setting = Setting("None=0", "RPlusOnly=1");
            Assert.True(setting.ResolutionEnable);
            Assert.False(setting.DemoEnable);
            // Asking for a combination the table has no mode for throws ArgumentException.
            Assert.Throws<ArgumentException>(() => setting.SetResolutionStatus(ResolutionStatus.BothEnabled));

            setting.SetResolutionStatus(ResolutionStatus.RESOLUTION_ON);
            setting.SetResolutionStatus(ResolutionStatus.DEMO_ON);
            // Each call replaces the stored status, and demo alone has no mode here, so the value
            // reads back as None.
            Assert.Equal(ResolutionStatus.None, setting.GetResolutionStatus());
            // The sample image is the mode name plus .png under SampleImageFolder: UNKNOWN gives
            // None.png.
            Assert.Equal(Path.Combine(Images, "None.png"), setting.GetSampleImage(ResolutionStatus.UNKNOWN).LocalPath);
        }

        [Fact]
        public void IniHelper_WritesAndReadsAFile_MissingKeyGivesDefault_RemovedKeyIsGone()
        {
            string file = Path.Combine(Path.GetTempPath(), "rplus-" + Guid.NewGuid().ToString("N") + ".ini");
            // Starts the file with the plain IniHelper types: section Program with Width 1366 and
            // Height 768.
            new Ini.IniDocument(new Ini.IniSection("Program", new Ini.IniEntry { Key = "Width", Value = "1366" }, new Ini.IniEntry { Key = "Height", Value = "768" })).Save(file);

            // Edits go through the SyncObjects types and are checked only after Flush, by a fresh
            // plain load, so the assertions see what reached the file.
            SyncIni.IniDocument doc = SyncIni.IniDocument.Load(file);
            SyncIni.IniSection section = doc.Section("Program");
            section.Entry("Width").Value = "1920";
            section.AppendEntry(new SyncIni.IniEntry("Depth", "32"));
            section.RemoveEntry("Height");
            doc.Flush();

            Ini.IniSection read = Ini.IniDocument.Load(file).Section("Program");
            // Entries keep file order: Width keeps its place with the new value, the appended
            // Depth follows, and Height is gone; each value prints quoted.
            Assert.Equal(new[] { "Width=\"1920\"", "Depth=\"32\"" }, read.Entries().Select(u => u.ToString()));
            // Height is gone, so GetProfileEntry returns the supplied default "16" as its single
            // result.
            Assert.Equal("16", RPlusPluginHelper.GetProfileEntry("Program", "Height", "16", file).Single());

            // A key removed and appended again before the flush keeps the new value
            section.RemoveEntry("Width");
            section.AppendEntry(new SyncIni.IniEntry("Width", "800"));
            // Flushing just the section is enough to write this remove-and-append pair.
            section.Flush();
            Assert.Equal("800", RPlusPluginHelper.GetProfileEntry("Program", "Width", "16", file).Single());
            File.Delete(file);
        }

        /// <summary>Writes a fixed text or, with Name, the display value of that name.</summary>
        class Text : IObjectNode
        {
            /// <summary>
            /// Value is used only when Name is null; a Name missing from the dictionary makes the
            /// indexer throw KeyNotFoundException.
            /// </summary>
            public string Value, Name;
            public void DealObject(IObjectWriter writer, IDictionary<string, object> param) { writer.WriteObject(Name == null ? Value : param[Name]); }
        }

        class Collect : IObjectWriter
        {
            /// <summary>
            /// Records each written object in call order, so tests compare the exact sequence a
            /// node produced.
            /// </summary>
            public List<object> Objects = new List<object>();
            public void WriteObject(object o) { Objects.Add(o); }
        }

        static IDictionary<string, object> DisplayValues(string setting)
        {
            // Configration.GetDisplayValueParam's names and texts.
            return new Dictionary<string, object> { { "OutputMode", "Extend" }, { "Setting", setting }, { "IsInternal", "True" } };
        }

        [Fact]
        public void Select_WritesTheCaseOfTheDisplayValue_ElseOther()
        {
            // Condition writes the Setting value, Select compares it with each Case's Value text
            // and runs that Case's Node, else Other.
            var select = new Select { Condition = new Text { Name = "Setting" }, Other = new Text { Value = "off" } };
            select.Cases.Add(new Case { Value = new Text { Value = "RPlusOnly" }, Node = new Text { Name = "OutputMode" } });
            // The demo case writes two objects: "demo", then Br, which writes Environment.NewLine.
            select.Cases.Add(new Case { Value = new Text { Value = "RPlusDemo" }, Node = new CollectionObjectNode { Nodes = { new Text { Value = "demo" }, new Br() } } });

            var demo = new Collect();
            select.DealObject(demo, DisplayValues("RPlusDemo"));
            var none = new Collect();
            // "None" matches no case, so only Other's "off" is written.
            select.DealObject(none, DisplayValues("None"));

            Assert.Equal(new object[] { "demo", Environment.NewLine }, demo.Objects);
            Assert.Equal(new object[] { "off" }, none.Objects);
            // A Condition that writes two objects gives Select no single value to compare, so it
            // throws InvalidOperationException.
            var twice = new Select { Condition = new CollectionObjectNode { Nodes = { new Br(), new Br() } } };
            Assert.Throws<InvalidOperationException>(() => twice.DealObject(new Collect(), DisplayValues("None")));
        }

        [Fact]
        public void Condition_FitsAnEqualOrAbsentDisplayValue()
        {
            var internalOnly = new Condition { Property = "IsInternal", Value = "True" };

            Assert.True(internalOnly.IsFit(new Dictionary<string, string> { { "IsInternal", "True" } }));
            Assert.False(internalOnly.IsFit(new Dictionary<string, string> { { "IsInternal", "False" } }));
            // A dictionary without IsInternal still fits: an absent property does not count as a
            // mismatch.
            Assert.True(internalOnly.IsFit(new Dictionary<string, string> { { "Setting", "None" } }));
        }
    }
}
