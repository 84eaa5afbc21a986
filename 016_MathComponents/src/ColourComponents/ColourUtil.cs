/*
 * Static helpers that build a GH_Colour from four channels, clamping each to 0..255 first.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel.Types;

namespace MathComponents.ColourComponents
{
	public sealed class ColourUtil
	{
		private ColourUtil()
		{
		}

		public static GH_Colour ColourFromARGB(int A, int R, int G, int B)
		{
			// Color.FromArgb throws on channels outside 0..255, so values are clamped: 300 becomes
			// 255 and -5 becomes 0.
			A = Math.Min(A, 255);
			A = Math.Max(A, 0);
			R = Math.Min(R, 255);
			R = Math.Max(R, 0);
			G = Math.Min(G, 255);
			G = Math.Max(G, 0);
			B = Math.Min(B, 255);
			B = Math.Max(B, 0);
			return new GH_Colour(Color.FromArgb(A, R, G, B));
		}

		public static GH_Colour ColourFromARGB(double A, double R, double G, double B)
		{
			// Convert.ToInt32 rounds halves to even: 0.5 scales to 127.5 and becomes 128, while
			// 1.2 gives 306, which is later clamped to 255.
			int alpha = Convert.ToInt32(A * 255.0);
			int red = Convert.ToInt32(R * 255.0);
			int green = Convert.ToInt32(G * 255.0);
			int blue = Convert.ToInt32(B * 255.0);
			alpha = Math.Min(alpha, 255);
			alpha = Math.Max(alpha, 0);
			red = Math.Min(red, 255);
			red = Math.Max(red, 0);
			green = Math.Min(green, 255);
			green = Math.Max(green, 0);
			blue = Math.Min(blue, 255);
			blue = Math.Max(blue, 0);
			return new GH_Colour(Color.FromArgb(alpha, red, green, blue));
		}
	}
}
