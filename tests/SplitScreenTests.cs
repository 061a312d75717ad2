using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Solvimex.Display.SplitScreen.DataType;
using Solvimex.Display.SplitScreen.Forms;
using Solvimex.Display.SplitScreen.ViewModel;
using Xunit;

namespace Solvimex.Tests
{
    /// <summary>
    /// The Split screen page (010): the settings page's view model over its XML file, the profile-change message's
    /// index, and the on-screen editor of a Custom profile (WinForms under Mono and Xvfb, on the display stand-in).
    /// </summary>
    public class SplitScreenTests
    {
        /// <summary>A profile of one monitor (1920 x 1080) split into the given columns, each one row high.</summary>
        static ProfileItemType Profile(string name, params uint[] columns)
        {
            var monitor = new ProfileItemType.MonitorType { Resolution = new System.Windows.Size(1920, 1080), HSize = columns };
            monitor.VSize = columns.Select(c => new uint[] { 1080 }).ToArray();
            return new ProfileItemType { ProfileName = name, Monitors = new[] { monitor } };
        }

        static void Raise(Control c, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control d in All(child)) yield return d;
            }
        }

        /// <summary>A profile changed on the settings page and committed is what the page reads back from its XML file.</summary>
        [Fact]
        public void SettingsPage_ProfileChangedAndSaved_IsReadBackFromTheXmlFile()
        {
            var page = SplitScreenSettingsItemViewModel.Instance;
            File.Delete(SplitScreenSettingsItemViewModel.ConfigFileName);
            page.ReloadProfile();
            page.AddProfileCommand.Execute();
            page.SelectedKind = SplitScreenType.WideSplitViewRight;
            page.SelectedProfile.ProfileSCKey = 0x31;
            page.Config.EnableScreenSplit = true;
            Assert.True(page.CommitCommand.CanExecute());
            page.CommitCommand.Execute();
            Assert.False(page.CommitCommand.CanExecute());

            // An edit not committed: the page's refresh keeps it, the reload message drops it.
            page.SelectedKind = SplitScreenType.Custom;
            Assert.False(page.UpdateSplitScreenConf.CanExecute());
            page.ReloadProfile();

            ProfileItemType read = page.Config.ProfileItems.Single();
            Assert.Equal(SplitScreenType.WideSplitViewRight, read.SplitKind);
            Assert.Equal(0x31u, read.ProfileSCKey);
            Assert.True(page.Config.EnableScreenSplit);
        }

        /// <summary>The profile-change message's index (lParam) selects that profile; an index past the list is refused.</summary>
        [Fact]
        public void SettingsPage_ProfileChangeMessageIndex_SelectsThatProfile()
        {
            var page = SplitScreenSettingsItemViewModel.Instance;
            page.Config.ProfileItems.Clear();
            foreach (string name in new[] { "a", "b", "c" }) page.Config.ProfileItems.Add(Profile(name, 1920));
            page.CommitCommand.Execute();

            Assert.True(page.UpdateIndexSplitScreenConf.CanExecute(2));
            page.UpdateIndexSplitScreenConf.Execute(2);

            Assert.Same(page.Config.ProfileItems[2], page.SelectedProfile);
            Assert.False(page.CommitCommand.CanExecute());   // the split screen program switched it: nothing to save
            Assert.False(page.UpdateIndexSplitScreenConf.CanExecute(3));
        }

        /// <summary>DeepCopy equals its original and shares nothing with it, down to a row of a monitor's areas; profile order counts.</summary>
        [Fact]
        public void Config_DeepCopy_IsEqualAndIndependent()
        {
            var config = new SplitScreenConfig();
            config.ProfileItems.Add(Profile("a", 960, 960));
            config.ProfileItems.Add(Profile("b", 1920));

            SplitScreenConfig copy = config.DeepCopy();
            Assert.True(copy == config);
            copy.ProfileItems[0].Monitors[0].VSize[1][0] = 540;
            Assert.Equal(1080u, config.ProfileItems[0].Monitors[0].VSize[1][0]);
            Assert.True(copy != config);

            SplitScreenConfig swapped = config.DeepCopy();
            swapped.ProfileItems.Move(0, 1);
            Assert.NotEqual(config, swapped);
        }

        /// <summary>
        /// 016's XMLSerializable: the configuration written to its file (root element named as the split screen program
        /// reads it) loads back equal, hotkeys included; a missing or broken file loads as null.
        /// </summary>
        [Fact]
        public async Task XmlFile_RoundTripsTheConfig_MissingOrBrokenGivesNull()
        {
            var config = new SplitScreenConfig { EnableScreenSplit = true, SelectedNumber = 1 };
            config.ProfileItems.Add(Profile("a", 1280, 640));
            config.ProfileItems.Add(new ProfileItemType { ProfileName = "b", SplitKind = SplitScreenType.SquareSplitViewLeft });
            config.ShortCutKey.ChangeNext = 0x27;
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

            config.SaveToXMLFile(file);
            SplitScreenConfig read = SplitScreenConfig.LoadFromXMLFile(file);

            Assert.Equal(config, read);
            Assert.Equal(config.ShortCutKey, read.ShortCutKey);
            Assert.Contains("<Solvimex.Display.SplitScreen.SplitScreenConfig", File.ReadAllText(file));
            File.WriteAllText(file, "<Solvimex.Display.SplitScreen.SplitScreenConfig><broken");
            Assert.Null(await SplitScreenConfig.LoadFromXMLFileAsync(file));
            File.Delete(file);
            Assert.Null(SplitScreenConfig.LoadFromXMLFile(file));
        }

        /// <summary>
        /// Opens the editor (FormSplitControl, ShowDialog) on <paramref name="profile"/> as the settings page does, on
        /// the stand-in's extend layout (the panel and the HDMI monitor, the Xvfb screen's two monitors), and runs the
        /// steps on the primary overlay, one per 200 ms after the first 600 ms, in which the forms show and paint.
        /// </summary>
        static DialogResult Edit(ProfileItemType profile, params Action<FormSplitScreen>[] steps)
        {
            TestEnvironment.Displays("extend");
            var queue = new Queue<Action<FormSplitScreen>>(steps);
            var timer = new Timer { Interval = 200 };
            Exception failed = null;
            int ticks = 0;
            timer.Tick += (s, e) =>
            {
                if (++ticks < 3) return;
                // A failed step, or steps that leave the editor open, close it: ShowDialog returns and the test fails.
                var editor = Application.OpenForms.OfType<FormSplitControl>().ToList();
                try { if (queue.Count > 0) queue.Dequeue()((FormSplitScreen)editor.Single().OwnedForms[0]); else editor.ForEach(f => f.Close()); }
                catch (Exception ex) { failed = ex; queue.Clear(); }
            };
            timer.Start();

            DialogResult result = SplitScreenSettingsItemViewModel.Instance.EditProfile(profile);
            timer.Dispose();
            Assert.Null(failed);
            return result;
        }

        static void Press(FormSplitScreen overlay, string button)
        {
            All(overlay).OfType<Button>().Single(b => b.Name == button).PerformClick();
        }

        /// <summary>
        /// On a Custom profile of two columns the left area is split into two rows, the right column closed, and OK
        /// gives the profile the new regions; the HDMI monitor, not in the profile, gets one area.
        /// </summary>
        [Fact]
        public void Editor_SplitCloseAndOK_GivesTheProfileTheNewRegions()
        {
            ProfileItemType profile = Profile("work", 1280, 640);
            Func<FormSplitScreen, SplitPanelControl[]> areas = overlay => All(overlay).OfType<SplitPanelControl>().Where(a => a.Visible).OrderBy(a => a.PointToScreen(default(System.Drawing.Point)).X).ToArray();

            DialogResult result = Edit(profile,
                overlay => { var left = areas(overlay)[0]; Raise(left, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, left.Width / 4, left.Height / 2, 0)); },
                overlay => areas(overlay).Last().Controls.OfType<Button>().Single().PerformClick(),
                overlay => Press(overlay, "buttonOK"));

            Assert.Equal(DialogResult.OK, result);
            ProfileItemType.MonitorType m = profile.Monitors[0];
            Assert.Equal(new uint[] { 1920 }, m.HSize);
            Assert.Equal(2, m.VSize.Single().Length);
            Assert.Equal(1080u, m.VSize[0].Sum(v => v));
            Assert.InRange((int)m.VSize[0][0], 538, 542);
            Assert.Equal(new uint[] { 2560 }, profile.Monitors[1].HSize);
        }

        /// <summary>A stored profile whose 2nd screen is split opens with that screen enabled, and OK keeps its areas
        /// and the first screen's two rows.</summary>
        [Fact]
        public void Editor_OKWithoutAChange_KeepsTheSecondScreensAreas()
        {
            ProfileItemType profile = Profile("work", 1920);
            profile.Monitors[0].VSize = new[] { new uint[] { 300, 780 } };
            var hdmi = new ProfileItemType.MonitorType { Resolution = new System.Windows.Size(2560, 1440), HSize = new uint[] { 1280, 1280 } };
            hdmi.VSize = new[] { new uint[] { 1440 }, new uint[] { 1440 } };
            profile.Monitors = new[] { profile.Monitors[0], hdmi };

            Assert.Equal(DialogResult.OK, Edit(profile, overlay => Press(overlay, "buttonOK")));

            Assert.Equal(new uint[] { 1280, 1280 }, profile.Monitors[1].HSize);
            Assert.Equal(2, profile.Monitors[1].VSize.Length);
            Assert.InRange((int)profile.Monitors[0].VSize[0][0], 298, 302);
        }

        /// <summary>The page's "Edit areas" on a profile without areas, cancelled: the profile stays without, nothing to apply.</summary>
        [Fact]
        public void Editor_CancelOnAProfileWithoutAreas_LeavesItWithout()
        {
            var page = SplitScreenSettingsItemViewModel.Instance;
            page.Config.ProfileItems.Clear();
            page.AddProfileCommand.Execute();
            page.CommitCommand.Execute();

            Assert.Equal(DialogResult.Cancel, Edit(page.SelectedProfile, overlay => Press(overlay, "buttonCancel")));

            Assert.Null(page.SelectedProfile.Monitors);
            Assert.False(page.CommitCommand.CanExecute());
        }
    }
}
