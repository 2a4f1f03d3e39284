/*
 * Hands out colors in a fixed rotation from one shared static position; Reset starts the rotation
 * again at white.
 */
using System.Drawing;

namespace BRITEZA.IndexCenterCore
{
    sealed class ColorSelection
    {
        

        /// <summary>
        /// Ten entries with Magenta listed twice, so Magenta comes back twice in each cycle.
        /// </summary>
        private static Color[] ColorArray = { Color.White, Color.Yellow, Color.Magenta, Color.Green, Color.Gray, Color.Blue, Color.Red, Color.Cyan, Color.Brown,Color.Magenta};
        private static int pos = 0;

        public static void Reset()
        {
            pos = 0;
        }

        public static Color GetColor()
        {
            Color ret = ColorArray[pos];
            pos++;
            // Wraps after the last entry.
            if (pos >= ColorArray.Length)
            {
                pos = 0;
            }
            return ret; 
        }
    }
}
