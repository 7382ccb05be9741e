/*
 * Drives MainForm through its menu items and checks the form and the Lens windows it opens. xUnit
 * builds a new class instance for each test, so every test gets a freshly shown form, and Dispose
 * closes it along with all open lenses. Lens changes that depend on the window manager are polled
 * with WaitFor, and the About box is found and closed by a timer.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ColorDemagnifier.Tests
{
    /// <summary>
    /// One test a job, each through a MainForm created as Program creates it and driven by its
    /// menu items.
    /// </summary>
    public class MainFormTests : IDisposable
    {
        private readonly MainForm form = new MainForm();

        public MainFormTests()
        {
            form.Show();
        }

        public void Dispose()
        {
            form.Close();
            // OpenForms is copied to an array first, because closing a form removes it from that
            // collection while it would still be enumerated.
            foreach (Lens lens in Application.OpenForms.OfType<Lens>().ToArray()) {
                lens.Close();
            }
        }

        /// <summary>
        /// Lets the window manager act, as it does after a click, until the condition holds.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            // This polls at most 100 times with a 50 ms sleep, so a condition that never holds
            // gives up after about five seconds.
            for (int i = 0; i < 100 && !condition(); i++) {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            // The condition is checked once more after the loop, so a timeout returns false and a
            // late success still returns true.
            return condition();
        }

        private ToolStripMenuItem Menu(string text)
        {
            // Single throws if no top-level item, or more than one, has this text, which fails the
            // test.
            return (ToolStripMenuItem)form.MainMenuStrip.Items.Cast<ToolStripItem>()
                .Single(item => item.Text == text);
        }

        private ToolStripMenuItem Item(string menu, string text)
        {
            return (ToolStripMenuItem)Menu(menu).DropDownItems.Cast<ToolStripItem>()
                .Single(item => item.Text == text);
        }

        private static Lens Lens {
            // Returns the most recently opened Lens, and throws when none is open.
            get { return Application.OpenForms.OfType<Lens>().Last(); }
        }

        [Fact]
        public void StartsWithTheMenusTrackMouseProtanopiaAndAVisibleLens()
        {
            Assert.Equal("Color Demagnifier", form.Text);
            Assert.Equal(new[] { "Mode", "Vision", "Options", "Help" },
                         form.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
            Assert.True(Item("Mode", "Track Mouse").Checked);
            Assert.True(Item("Vision", "Protanopia").Checked);
            Assert.True(Lens.Visible);
        }

        [Fact]
        public void ModeMakesTheLensFullScreenHiddenAndTrackingAgain()
        {
            Item("Mode", "Full Screen").PerformClick();
            // Mono reads the window manager's maximised state back wrongly, so the lens is seen
            // to be maximised when it fills the screen.
            Assert.True(WaitFor(() => Lens.Bounds == Screen.PrimaryScreen.Bounds));
            Assert.Equal(FormBorderStyle.None, Lens.FormBorderStyle);

            Item("Mode", "Hide Lens").PerformClick();
            Assert.False(Lens.Visible);

            Item("Mode", "Track Mouse").PerformClick();
            Assert.Equal(FormWindowState.Normal, Lens.WindowState);
            Assert.Equal(FormBorderStyle.Sizable, Lens.FormBorderStyle);
            Assert.True(Lens.Visible);
        }

        [Fact]
        public void VisionLeavesOnlyTheChosenFilterChecked()
        {
            Item("Vision", "Grayscale").PerformClick();
            // Casting every drop-down item to ToolStripMenuItem assumes the Vision menu holds no
            // separators.
            Assert.Equal(new[] { "Grayscale" },
                         Menu("Vision").DropDownItems.Cast<ToolStripMenuItem>()
                             .Where(i => i.Checked).Select(i => i.Text));
        }

        [Fact]
        public void AlwaysOnTopTogglesTopMost()
        {
            Item("Options", "Always on Top").PerformClick();
            Assert.True(form.TopMost);
            Item("Options", "Always on Top").PerformClick();
            Assert.False(form.TopMost);
        }

        [Fact]
        public void AboutShowsTheBoxTitledWithTheAssemblyTitle()
        {
            string shown = null;
            Timer closer = new Timer { Interval = 50 };
            closer.Tick += (sender, e) => {
                AboutBox box = Application.OpenForms.OfType<AboutBox>().FirstOrDefault();
                if (box != null) {
                    shown = box.Text;
                    box.Close();
                }
            };
            closer.Start();
            // If the box is shown modally, this call returns only after the timer's tick has
            // recorded its title and closed it.
            Item("Help", "About Color Demagnifier").PerformClick();
            closer.Dispose();
            Assert.Equal("Color Demagnifier", shown);
        }

        [Fact]
        public void ClosingEndsWithNoException()
        {
            Exception thrown = null;
            // Exceptions that WinForms routes to ThreadException while the form closes are
            // captured here instead of being reported elsewhere, so the test can assert that there
            // were none.
            System.Threading.ThreadExceptionEventHandler record = (sender, e) => { thrown = e.Exception; };
            Application.ThreadException += record;
            form.Show();
            form.Close();
            Application.ThreadException -= record;
            Assert.Null(thrown);
            // A shown, non-modal form is disposed by Close, so IsDisposed confirms that the close
            // went all the way through.
            Assert.True(form.IsDisposed);
        }
    }
}
