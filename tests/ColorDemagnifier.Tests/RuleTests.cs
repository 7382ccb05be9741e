/*
 * Tests the menu-choice group and the vision filter list directly, without a MainForm. The group
 * tests check that clicking items keeps one checked and raises ChoiceChanged only on a real
 * change. The model tests check the filter names, their order, the default index and the shape of
 * each effect matrix.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ColorDemagnifier.Tests
{
    public class MenuItemGroupTests
    {
        [Fact]
        public void ChoosingAnItemClearsThePreviousChoice()
        {
            ToolStripMenuItem a = new ToolStripMenuItem("a");
            ToolStripMenuItem b = new ToolStripMenuItem("b");
            MenuItemGroup group = new MenuItemGroup(a, b);

            a.PerformClick();
            b.PerformClick();

            Assert.Same(b, group.Choice);
            Assert.True(b.Checked);
            Assert.False(a.Checked);
        }

        [Fact]
        public void ChoiceChangedFiresOncePerChangeAndNotForTheCurrentChoice()
        {
            ToolStripMenuItem a = new ToolStripMenuItem("a");
            ToolStripMenuItem b = new ToolStripMenuItem("b");
            MenuItemGroup group = new MenuItemGroup(a, b);
            int changes = 0;
            group.ChoiceChanged += (sender, e) => changes++;

            a.PerformClick();
            // Clicking the item that is already chosen must not raise ChoiceChanged, so changes
            // stays at 1.
            a.PerformClick();
            Assert.Equal(1, changes);
            Assert.True(a.Checked);

            b.PerformClick();
            Assert.Equal(2, changes);
        }
    }

    public class VisionModelTests
    {
        [Fact]
        public void OffersTheFiveFiltersInOrderWithProtanopiaAsDefault()
        {
            // VisionModel is enumerable, and ToArray fixes the order its types are listed in.
            VisionModel.Type[] types = new VisionModel().ToArray();
            Assert.Equal(new[] { "Normal", "Protanopia", "Deuteranopia", "Tritanopia", "Grayscale" },
                         types.Select(t => t.Name));
            // DefaultType indexes that order, so it must be 1 for Protanopia.
            Assert.Equal("Protanopia", types[VisionModel.DefaultType].Name);
        }

        [Fact]
        public void EachEffectIsAFiveByFiveMatrix()
        {
            foreach (VisionModel.Type type in new VisionModel().ToArray()) {
                Assert.Equal(5, type.Effect.transform.GetLength(0));
                Assert.Equal(5, type.Effect.transform.GetLength(1));
            }
        }
    }
}
