using System.Drawing;

namespace ColorDemagnifier.Properties
{
    /// <summary>
    /// The resources embedded in the assembly.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// The program icon, read from Properties/cdmag_icon.ico.
        /// </summary>
        internal static Icon cdmag_icon {
            get {
                return new Icon(typeof(Resources).Assembly.GetManifestResourceStream(
                                    "ColorDemagnifier.Properties.cdmag_icon.ico"));
            }
        }
    }
}
