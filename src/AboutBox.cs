/*
 * Builds the About dialog entirely in code, with no designer file. It has a label showing the
 * assembly title and version and an OK button. Because the button's DialogResult is OK, clicking
 * it closes the box when it is shown with ShowDialog.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace ColorDemagnifier
{
    /// <summary>
    /// Shows the program's title and version, with an OK button that closes the box.
    /// </summary>
    internal class AboutBox : Form
    {
        public AboutBox()
        {
            Text = AssemblyTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 90);

            Label label = new Label();
            label.Text = AssemblyTitle + "\nVersion " +
                         Assembly.GetExecutingAssembly().GetName().Version;
            label.SetBounds(12, 12, 236, 36);
            Controls.Add(label);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            // The button's right edge is at 173 + 75 = 248, which lines up with the label's right
            // edge of 12 + 236. That leaves a 12-pixel margin inside the 260-wide client area.
            ok.SetBounds(173, 55, 75, 23);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        /// <summary>
        /// The assembly's AssemblyTitle attribute, or the file name when that is empty.
        /// </summary>
        public string AssemblyTitle {
            get {
                Assembly assembly = Assembly.GetExecutingAssembly();
                AssemblyTitleAttribute title = (AssemblyTitleAttribute)
                    System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));
                // A title attribute that is missing or set to an empty string both fall back to
                // the executable's file name without its extension.
                if (title != null && title.Title != "") {
                    return title.Title;
                }
                return Path.GetFileNameWithoutExtension(assembly.Location);
            }
        }
    }
}
