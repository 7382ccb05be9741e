/*
 * A fixed list of named 5x5 color effects for the magnifier: an identity matrix, three
 * color-vision simulations and a grayscale conversion. Each Type pairs a display name with its
 * MAGCOLOREFFECT. ToArray exposes the shared static array, and DefaultType is an index into it,
 * where 1 is Protanopia.
 */
namespace ColorDemagnifier
{
    internal class VisionModel
    {
        /// <summary>
        /// Name and Effect can only be set through the constructor.
        /// </summary>
        public class Type
        {
            public string Name { get; private set; }
            public NativeMethods.MAGCOLOREFFECT Effect { get; private set; }

            public Type(string name, NativeMethods.MAGCOLOREFFECT effect)
            {
                this.Name = name;
                this.Effect = effect;
            }
        }

        public const int DefaultType = 1;

        /// <summary>
        /// DefaultType refers to a position in this list, so reordering the entries changes the
        /// default. Output column j is the sum of input_i times row i, plus row 5. For example,
        /// Protanopia maps pure red (1,0,0) to R and G of about 0.111+0.004 = 0.115 and B of about
        /// 0.008. Grayscale has three identical columns, so pure red becomes 0.299 in every
        /// channel.
        /// </summary>
        private static readonly Type[] array = {
            // Normal: Do nothing.
            new Type("Normal", new NativeMethods.MAGCOLOREFFECT { transform = new float[,] {
                { 1.0f, 0.0f, 0.0f, 0.0f, 0.0f },
                { 0.0f, 1.0f, 0.0f, 0.0f, 0.0f },
                { 0.0f, 0.0f, 1.0f, 0.0f, 0.0f },
                { 0.0f, 0.0f, 0.0f, 1.0f, 0.0f },
                { 0.0f, 0.0f, 0.0f, 0.0f, 1.0f },
            } }),
            new Type("Protanopia", new NativeMethods.MAGCOLOREFFECT { transform = new float[,] {
                { 0.1114890f,  0.1114900f,  0.00397392f, 0.0f, 0.0f },
                { 0.8805570f,  0.8805630f, -0.0039739f, 0.0f, 0.0f },
                { -1.19097e-06f,  1.50791e-07f,  0.9920520f, 0.0f, 0.0f },
                { 0.0f, 0.0f, 0.0f, 1.0f, 0.0f },
                { 0.00397397f,  0.0039740f,  0.0039740f, 0.0f, 1.0f },
            } }),
            new Type("Deuteranopia", new NativeMethods.MAGCOLOREFFECT { transform = new float[,] {
                {  0.2802320f,  0.2802310f, -0.0213813f, 0.0f, 0.0f },
                {  0.6770080f,  0.6770050f,  0.0213814f, 0.0f, 0.0f },
                {  4.94729e-07f, -2.04782e-07f,  0.9572370f, 0.0f, 0.0f },
                { 0.0f, 0.0f, 0.0f, 1.0f, 0.0f },
                {  0.0213815f,  0.0213814f,  0.0213814f, 0.0f, 1.0f },
            } }),
            new Type("Tritanopia", new NativeMethods.MAGCOLOREFFECT { transform = new float[,] {
                {  1.0000800f, -7.7817e-05f,  0.0004750f, 0.0f, 0.0f },
                {  0.1447320f,  0.8591200f,  0.8599430f, 0.0f, 0.0f },
                { -0.1446070f,  0.1407590f,  0.1408000f, 0.0f, 0.0f },
                { 0.0f, 0.0f, 0.0f, 1.0f, 0.0f },
                {  0.0f,  0.0f,  0.0f, 0.0f, 1.0f },
            } }),
            new Type("Grayscale", new NativeMethods.MAGCOLOREFFECT { transform = new float[,] {
                { 0.299f, 0.299f, 0.299f, 0.0f, 0.0f },
                { 0.587f, 0.587f, 0.587f, 0.0f, 0.0f },
                { 0.114f, 0.114f, 0.114f, 0.0f, 0.0f },
                { 0.0f, 0.0f, 0.0f, 1.0f, 0.0f },
                { 0.0f, 0.0f, 0.0f, 0.0f, 1.0f },
            } }),
        };

        /// <summary>
        /// The static array itself is returned, not a copy, so a change made by one caller is seen
        /// by every other caller.
        /// </summary>
        public Type[] ToArray()
        {
            return array;
        }
    }
}
