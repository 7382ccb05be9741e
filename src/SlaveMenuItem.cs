/*
 * Mirrors a master menu item's text and check state and forwards its own clicks to that master.
 */
using System.Windows.Forms;

namespace ColorDemagnifier
{
    internal class SlaveMenuItem : ToolStripMenuItem
    {
        public SlaveMenuItem(ToolStripMenuItem master)
        {
            Text = master.Text;
            CheckState = master.CheckState;
            // Redirect action to the master menu item
            this.Click += (sender, e) => { master.PerformClick(); };
            // Only check state stays synced after construction; text is copied once.
            master.CheckStateChanged += (sender, e) => { CheckState = master.CheckState; };
        }
    }
}
