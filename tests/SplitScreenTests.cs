using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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

        /// <summary>
        /// The settings page opens the editor (FormSplitControl, ShowDialog) on a Custom profile of two columns; the
        /// left area is split into two rows, the right column closed, and OK gives the profile the new regions.
        /// Mono raises neither the off-screen controller's Paint nor the covered overlay's first Paint (which loads the
        /// profile), so the steps raise them as Windows does.
        /// </summary>
        [Fact]
        public void Editor_SplitCloseAndOK_GivesTheProfileTheNewRegions()
        {
            TestEnvironment.Displays();   // the internal panel alone, on the Xvfb screen
            ProfileItemType profile = Profile("work", 1280, 640);
            FormSplitScreen overlay = null;
            Func<SplitPanelControl[]> areas = () => All(overlay).OfType<SplitPanelControl>().Where(a => a.Visible).OrderBy(a => a.PointToScreen(default(System.Drawing.Point)).X).ToArray();
            var steps = new Queue<Action>(new Action[]
            {
                () => { var c = Application.OpenForms.OfType<FormSplitControl>().Single(); overlay = (FormSplitScreen)c.OwnedForms[0]; Raise(c, "OnPaint", new PaintEventArgs(c.CreateGraphics(), c.ClientRectangle)); },
                () => Raise(overlay, "OnPaint", new PaintEventArgs(overlay.CreateGraphics(), overlay.ClientRectangle)),
                () => { var left = areas()[0]; Raise(left, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, left.Width / 4, left.Height / 2, 0)); },
                () => areas().Last().Controls.OfType<Button>().Single().PerformClick(),
                () => All(overlay).OfType<Button>().Single(b => b.Name == "buttonOK").PerformClick(),
            });
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) => { if (steps.Count > 0) steps.Dequeue()(); };
            timer.Start();

            DialogResult result = SplitScreenSettingsItemViewModel.Instance.EditProfile(profile);
            timer.Dispose();

            Assert.Equal(DialogResult.OK, result);
            ProfileItemType.MonitorType m = profile.Monitors.Single();
            Assert.Equal(new uint[] { 1920 }, m.HSize);
            Assert.Equal(2, m.VSize.Single().Length);
            Assert.Equal(1080u, m.VSize[0].Sum(v => v));
            Assert.InRange((int)m.VSize[0][0], 538, 542);
        }
    }
}
