/*
 * Converts a hue in degrees with saturation and luminosity as fractions into 0 to 255 red, green
 * and blue values, via chroma, hue sextant and a shared offset.
 */
namespace com.ibm.team.foundation.core.utils
{
    public class HSLColorUtil
    {
        public static void GetRGBFromHSLColor(int hue, float saturation, float luminosity, out int R, out int G, out int B)
        {
            float c;
            // Hue as a position among six 60-degree sextants: hue 210 gives 3.5.
            float h_5 = hue / 60.0f;
            // Chroma peaks at luminosity 0.5; luminosity 0.25 with saturation 1 gives c 0.5.
            if (luminosity < 0.5)
            {
                c = 2 * luminosity * saturation;
            }
            else
            {
                c = (2 - 2 * luminosity) * saturation;
            }
            // The intermediate component ramps linearly across each sextant.
            float x = c * (1 - System.Math.Abs(h_5 % 2 - 1));
            float r1, g1, b1;
            if (h_5 < 1)
            {
                r1 = c; g1 = x; b1 = 0;
            }
            else if (h_5 < 2)
            {
                r1 = x; g1 = c; b1 = 0;
            }
            else if (h_5 < 3)
            {
                r1 = 0; g1 = c; b1 = x;
            }
            else if (h_5 < 4)
            {
                r1 = 0; g1 = x; b1 = c;
            }
            else if (h_5 < 5)
            {
                r1 = x; g1 = 0; b1 = c;
            }
            else if (h_5 < 6)
            {
                r1 = c; g1 = 0; b1 = x;
            }
            else
            {
                // Hue 360 or more lands here, leaving only m, so all three channels are equal.
                r1 = 0; g1 = 0; b1 = 0;
            }
            // m shifts every channel so the largest and smallest sum to twice the luminosity.
            float m = luminosity - c / 2.0f;

            // The cast truncates; hue 0, saturation 1, luminosity 0.5 gives c 1, x 0, m 0, so R
            // 255, G 0, B 0.
            R = (int)((r1 + m) * 255);
            G = (int)((g1 + m) * 255);
            B = (int)((b1 + m) * 255);
        }
    }
}
