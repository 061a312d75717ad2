using System;
using System.IO;
using System.Linq;
using Solvimex.Display.Color.DataType;
using Solvimex.Display.Color.Modules;
using Solvimex.Display.Color.ViewModel;
using Solvimex.Utility.Configuration;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// The system's factory colour profile (ColorSettings.xml under ProfileClass.CommonProgramDataFolderName) with
    /// the internal panel's ramp, written before the page's model (a process-wide singleton) first reads it, and
    /// removed at the end with the folders made for it (under Mono the common data folder is /usr/share). The public
    /// copy goes below the current folder (Mono has no CommonDocuments): a temporary one.
    /// </summary>
    public sealed class ColorProfileFixture : IDisposable
    {
        internal static readonly ushort[] Factory = Enumerable.Range(0, 256).Select(i => (ushort)(Math.Pow(i / 255.0, 1.2) * 65535)).ToArray();
        readonly string _systemFile = ProfileClass.CommonProgramDataFolderName + "Color\\ColorSettings.xml";
        /// <summary>The outermost folder of the system profile's path that did not exist before, else null.</summary>
        readonly string _madeFolder;

        public ColorProfileFixture()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "solvimex-color-" + Guid.NewGuid().ToString("N"))).FullName;
            for (string dir = Path.GetFullPath(ProfileClass.CommonProgramDataFolderName); !Directory.Exists(dir); dir = Path.GetDirectoryName(dir))
            {
                _madeFolder = dir;
            }
            Directory.CreateDirectory(ProfileClass.CommonProgramDataFolderName);
            var system = new ColorConfigContainer { IsEnabled = true };
            var panel = new ColorConfig { IsEnabled = true, IsUseGammaRamp = true };
            panel.GammaArray = new Solvimex.Display.Color.DataType.GammaArray { Red = Factory, Green = Factory, Blue = Factory };
            system.Configs.Add("INTERNAL", panel);
            system.SaveToXMLFile(_systemFile);
        }

        public void Dispose()
        {
            File.Delete(_systemFile);
            if (_madeFolder != null)
            {
                Directory.Delete(_madeFolder, true);
            }
        }
    }

    /// <summary>
    /// The Color page (005) on the stand-in's monitors with the GPU driver stand-in on (stubs/winapi/atiadlxx.c, the
    /// back-end DisplayDeviceAMD): the factory profile switch as the host drives it, the logon apply, the per-channel
    /// editor, and the data types they rest on.
    /// </summary>
    public class ColorTests : IClassFixture<ColorProfileFixture>
    {
        /// <summary>Fresh stand-in monitors (internal panel shown, no ramp yet), with the GPU driver stand-in on.</summary>
        static void GpuOn()
        {
            File.AppendAllText(TestEnvironment.Displays(), "gpu amd" + Environment.NewLine);
        }

        /// <summary>The ramp the stand-in keeps for \\.\DISPLAYn (R, G, B), null if none was set.</summary>
        static ushort[][] Ramp(int display)
        {
            string line = File.ReadAllLines(Environment.GetEnvironmentVariable("SOLVIMEX_DISPLAY_STUB") + ".state")
                .FirstOrDefault(l => l.StartsWith("gamma " + display + " "));
            if (line == null) return null;
            string hex = line.Split(' ')[2];
            return Enumerable.Range(0, 3).Select(c => Enumerable.Range(0, 256)
                .Select(i => Convert.ToUInt16(hex.Substring((c * 256 + i) * 4, 4), 16)).ToArray()).ToArray();
        }

        static GammaCorrectionItemViewModel Page()
        {
            GpuOn();
            return (GammaCorrectionItemViewModel)new GammaCorrectionItemViewModelInstance().Instance;
        }

        [Fact]
        public void FactoryProfile_TurnedOn_IsAppliedToTheInternalPanelsGamma()
        {
            GammaCorrectionItemViewModel page = Page();
            page.IsEnabled = false;
            GpuOn();

            page.IsEnabled = true;

            Assert.True(page.IsEnabled);
            Assert.All(Ramp(1), channel => Assert.Equal(ColorProfileFixture.Factory, channel));
        }

        [Fact]
        public void Cancel_RevertsToTheCommittedProfile()
        {
            GammaCorrectionItemViewModel page = Page();
            page.IsEnabled = true;
            page.CommitCommand.Execute();
            Assert.False(page.CommitCommand.CanExecute());
            Assert.True(page.CancelCommand.CanExecute());     // the host's Cancel stays open while another page has a change
            page.IsEnabled = false;
            Assert.True(page.CommitCommand.CanExecute());
            GpuOn();

            page.CancelCommand.Execute();

            Assert.True(page.IsEnabled);
            Assert.Equal(ColorProfileFixture.Factory, Ramp(1)[0]);
        }

        [Fact]
        public void Default_TurnsTheProfileOnAndAppliesIt()
        {
            GammaCorrectionItemViewModel page = Page();
            page.IsEnabled = false;
            GpuOn();

            page.DefaultCommand.Execute();

            Assert.True(page.IsEnabled);
            Assert.Equal(ColorProfileFixture.Factory, Ramp(1)[0]);
        }

        [Fact]
        public void DoConf_AtLogon_AppliesTheSavedProfile()
        {
            GammaCorrectionItemViewModel page = Page();
            page.IsEnabled = true;
            page.CommitCommand.Execute();
            ConfigData data = page.GetConfigData();
            // The page saved "<profile>Color\ColorSettings.xml"; the stored URI names <profile>Color/ColorSettings.xml,
            // the same file on Windows: put it there for Linux.
            string saved = new Uri(ConfigData.ExpandSourceUri(data.SourceUri)).LocalPath;
            File.Copy(ProfileClass.ProfileFolderName + "Color\\ColorSettings.xml", saved, true);
            GpuOn();

            Assert.True(new ColorSettings().DoConf(data, ApplyStage.Volatile));

            Assert.Equal(ColorProfileFixture.Factory, Ramp(1)[2]);
            Assert.False(new ColorSettings().DoConf(data, ApplyStage.NonVolatile));

            // A settings file that cannot be read starts over as on the first run.
            File.WriteAllText(ProfileClass.ProfileFolderName + "Color\\ColorSettings.xml", "<not xml");
            Assert.NotNull(new ColorSettings().UserConfig);
        }
        [Fact]
        public void Editor_RedGammaAndBrightness_UndoResetAndSyncToWhite()
        {
            GammaViewModel editor = Page().GammaViewModel;
            Assert.Equal(new[] { "INTERNAL" }, editor.Displays);

            editor.Channel = ColorChannel.Red;
            editor.Gamma = 2.0;
            editor.Brightness = 10;
            editor.Brightness = 101;                  // above the device's maximum: refused, the value stays

            Assert.Equal(2.0, editor.Gamma);
            Assert.Equal(10, editor.Brightness);
            Assert.Equal(0, editor.Manager[ColorChannel.Green].Brightness.Value);
            Assert.True(editor.UndoCommand.CanExecute());
            editor.UndoCommand.Execute();
            Assert.Equal(1.0, editor.Gamma);
            Assert.Equal(0, editor.Brightness);
            Assert.False(editor.UndoCommand.CanExecute());

            editor.Channel = ColorChannel.White;
            editor.Contrast = 60;
            editor.SyncToWhiteCommand.Execute();
            editor.Channel = ColorChannel.Blue;
            Assert.Equal(60, editor.Contrast);
            editor.ResetCommand.Execute();
            Assert.Equal(50, editor.Contrast);
            Assert.Equal(60, editor.Manager[ColorChannel.Green].Contrast.Value);
        }

        [Fact]
        public void Editor_FirstChannelEdit_IsSentAsANewColourSet()
        {
            GpuOn();
            var displays = new Solvimex.Display.Color.Model.DisplayManagerModel();
            displays.UpdateDevices();
            Solvimex.Display.DataType.DisplayPathInfo path = displays[0].Item1;
            ColorsData reported = path.TargetMode.Colors;

            displays[0].Item2[ColorChannel.Red].Gamma = new ColorData(2.0);

            // SetColor sends only a set that differs from the one the device reported: the edit must not change that one
            Assert.Equal(1.0, reported.Red.Gamma.Value);
            Assert.Equal(2.0, path.TargetMode.Colors.Red.Gamma.Value);

            // A hue change afterwards keeps the red curve
            displays[0].Item2.Hue = new ColorData(10, displays[0].Item2.Hue);
            Assert.Equal(10, path.TargetMode.Colors.Hue.Value);
            Assert.Equal(2.0, path.TargetMode.Colors.Red.Gamma.Value);
        }

        [Fact]
        public void ToneCurve_FollowsGammaAndBrightness()
        {
            var line = new ColorLineViewModel(new ColorData(2.0, ColorData.FromColorParam(ColorParam.Gamma)),
                ColorData.FromColorParam(ColorParam.Brightness), ColorData.FromColorParam(ColorParam.Contrast), 256, 64);
            // 256 x (i/256)^(1/2), drawn upwards from y = 255
            Assert.Equal(new[] { 255.0, 127.0, 255 - 256 * Math.Sqrt(0.5), 255 - 256 * Math.Sqrt(0.75) }, line.Points.Select(p => p.Y));
            bool raised = false;
            line.PropertyChanged += (s, e) => raised |= e.PropertyName == "Data";

            line.Brightness = new ColorData(50, ColorData.FromColorParam(ColorParam.Brightness));   // + 256 x 50/100

            Assert.True(raised);
            Assert.Equal(new[] { 127.0, 0.0, 0.0, 0.0 }, line.Points.Select(p => p.Y));
        }

        [Fact]
        public void GammaLut_BinaryForm_RoundTrips_AndItsChecksumRejectsACorruptTable()
        {
            var config = new ColorConfig { IsUseGammaRamp = true };
            ushort[] reversed = Enumerable.Reverse(ColorProfileFixture.Factory).ToArray();
            config.GammaArray = new Solvimex.Display.Color.DataType.GammaArray { Red = ColorProfileFixture.Factory, Green = reversed, Blue = ColorProfileFixture.Factory };
            byte[] bytes = config.GetGammaLutStructure().Serialize();
            Assert.Equal(LUTSTRUCT<ushort>.GetSize(256), bytes.Length);

            ColorConfig back = ColorConfig.FromStructure(LUTSTRUCT<ushort>.DeSerialize(bytes));
            Assert.Equal(reversed, back.GammaArray.Green);
            Assert.Equal(config, back);

            bytes[bytes.Length - 1] ^= 1;
            Assert.Null(ColorConfig.FromStructure(LUTSTRUCT<ushort>.DeSerialize(bytes)));
        }

        [Fact]
        public void CIExyY_BinaryForms_RoundTrip_AndTheirChecksumRejectsACorruptTable()
        {
            var measured = new CIExyYCollection();
            Func<int, float, CIExyY> xyY = (i, k) => new CIExyY { x = 0.3f + k * 0.01f, y = 0.32f - k * 0.01f, Y = i * 10.5f + k };
            for (int i = 0; i < measured.Measurements; i++)
            {
                measured.Red[i] = xyY(i, 1);
                measured.Green[i] = xyY(i, 2);
                measured.Blue[i] = xyY(i, 3);
                measured.White[i] = xyY(i, 4);
            }
            measured.Black = xyY(0, 5);

            byte[] bytes = measured.GetCIExyYStructure().Serialize();
            Assert.Equal(measured, CIExyYCollection.FromStructure(CIExyYSTRUCT.DeSerialize(bytes)));
            LUTSTRUCT<float> lut = LUTSTRUCT<float>.DeSerialize(CIExyYCollection.GetLutStructure(new[] { measured }).Serialize());
            Assert.Equal(measured, ColorConfig.FromStructure(lut).Collection);

            bytes[bytes.Length - 1] ^= 1;
            Assert.Null(CIExyYCollection.FromStructure(CIExyYSTRUCT.DeSerialize(bytes)));
        }
    }
}
