/*
 * Helpers for GDI+ drawing and text measurement on a supplied Graphics. Every text size comes from
 * MeasureStringBounds, which measures the whole string as one character range; the size, width,
 * height and float variants derive from its rectangle. The CalculateClipText overloads all funnel
 * into one private routine that shortens text to a pixel width with a trailing ellipsis, measuring
 * with either a Font or a caller delegate.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using SyteVia.Common.Graphics;

namespace SyteVia.Common
{
    public static class GraphicsUtility
    {
        public static void DrawGradient(System.Drawing.Graphics g, Color color1, Color color2, int width, int height, LinearGradientMode mode)
        {
            DrawGradient(g, color1, color2, 0, 0, width, height, mode);
        }

        public static void DrawGradient(System.Drawing.Graphics g, Color color1, Color color2, int x, int y, int width, int height, LinearGradientMode mode)
        {
            // The brush spans the same rectangle being filled, so color1 sits at one edge of the
            // fill and color2 at the opposite edge.
            using (var fillBrush = new LinearGradientBrush(new RectangleF(x, y, width, height), color1, color2, mode))
                g.FillRectangle(fillBrush, new RectangleF(x, y, width, height));
        }

        public static void DrawGradientString(System.Drawing.Graphics g, string text, Font f, Color color1, Color color2, LinearGradientMode mode)
        {
            // The gradient is sized to the measured bounds, and the text is drawn at the origin
            // that the measurement used, so the colors stretch across the glyphs.
            var rect = MeasureStringBoundsF(g, text, f);
            using (var fillBrush = new LinearGradientBrush(rect, color1, color2, mode))
                g.DrawString(text, f, fillBrush, 0.0f, 0.0f);
        }

        public static Size MeasureStringSize(System.Drawing.Graphics g, String text, Font font)
        {
            return MeasureStringBounds(g, text, font).Size;
        }

        public static SizeF MeasureStringSizeF(System.Drawing.Graphics g, String text, Font font)
        {
            return MeasureStringBoundsF(g, text, font).Size;
        }

        public static RectangleF MeasureStringBoundsF(System.Drawing.Graphics g, String text, Font font)
        {
            var rect = MeasureStringBounds(g, text, font);
            return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static Rectangle MeasureStringBounds(System.Drawing.Graphics g, String text, Font font)
        {
            using (var format = new StringFormat())
            {
                // Text is laid out in a 1000 by 1000 box at the origin, so longer text wraps or
                // clips inside it and the measured size is capped.
                RectangleF rect = new RectangleF(0.0f, 0.0f, 1000.0f, 1000.0f);
                var ranges = new[]
                {
                    new CharacterRange(0, text.Length)
                };

                Region[] regions = new Region[1];

                format.SetMeasurableCharacterRanges(ranges);

                regions = g.MeasureCharacterRanges(text, font, rect, format);
                if (regions.Length > 0)
                {
                    rect = regions[0].GetBounds(g);

                    // Coordinates truncate toward zero and width and height gain one pixel, so a
                    // run 40.6 wide at X 2.3 becomes X 2, width 41.
                    return new Rectangle((int)rect.Location.X,
                           (int)rect.Location.Y, (int)rect.Width + 1, (int)rect.Height + 1);
                }
                return Rectangle.Empty;
            }
        }

        public static int MeasureStringWidth(System.Drawing.Graphics g, string text, Font font)
        {
            // Right is X plus Width, so any leading offset of the glyphs counts toward the width.
            return MeasureStringBounds(g, text, font).Right;
        }

        public static int MeasureStringHeight(System.Drawing.Graphics g, string text, Font font)
        {
            return MeasureStringBounds(g, text, font).Bottom;
        }

        public delegate float MeasureStringWidthDelegate(System.Drawing.Graphics g, string text);

        public static string CalculateClipText(System.Drawing.Graphics g, string text, Font font, int maxWidth)
        {
            var ellipsed = false;
            return CalculateClipText(g, text, font, maxWidth, ref ellipsed);
        }

        public static string CalculateClipText(System.Drawing.Graphics g, string text, Font font, int maxWidth, ref bool ellipsed)
        {
            return CalculateClipText(g, text, null, font, maxWidth, ref ellipsed);
        }

        public static string CalculateClipText(System.Drawing.Graphics g, string text, MeasureStringWidthDelegate measureDelegate, int maxWidth)
        {
            var ellipsed = false;
            return CalculateClipText(g, text, measureDelegate, null, maxWidth, ref ellipsed);
        }

        public static string CalculateClipText(System.Drawing.Graphics g, string text, MeasureStringWidthDelegate measureDelegate, int maxWidth, ref bool ellipsed)
        {
            return CalculateClipText(g, text, measureDelegate, null, maxWidth, ref ellipsed);
        }

        /// <summary>
        /// Null or empty text, a zero width or having no way to measure all return the text
        /// unchanged. A font takes precedence over the delegate. ellipsed is reset only after these
        /// guards, so an early return leaves the caller's value as it was.
        /// </summary>
        private static String CalculateClipText(System.Drawing.Graphics g, String text, MeasureStringWidthDelegate measureDelegate, Font font, int maxWidth, ref bool ellipsed)
        {
            if (String.IsNullOrEmpty(text))
                return text;

            if (0 == maxWidth)
                return text;

            if (measureDelegate == null && font == null)
                return text;

            ellipsed = false;
            var ellipsisWidth = 0.0f;

            if (font != null)
                ellipsisWidth = MeasureStringWidth(g, "...", font);
            else
                ellipsisWidth = measureDelegate.Invoke(g, "...");

            // If even the dots do not fit, no clipped form can fit either, so the text is returned
            // whole.
            if (ellipsisWidth > maxWidth)
                return text;

            var clipiedTextWidth = 0.0f;

            if (font != null)
                clipiedTextWidth = MeasureStringWidth(g, text, font);
            else
                clipiedTextWidth = measureDelegate.Invoke(g, text);

            var clipedText = text;

            if (clipiedTextWidth <= maxWidth)
                return clipedText;

            var clipedTempText = String.Empty;

            // Characters are dropped from the end one at a time and each prefix is measured. With
            // maxWidth 50 and dots 10 wide, the first prefix at most 40 wide gets the ellipsis.
            for (var lastChar = clipedText.Length - 1; lastChar >= 0; lastChar--)
            {
                clipedTempText = clipedText.Remove(lastChar);

                if (font != null)
                    clipiedTextWidth = MeasureStringWidth(g, clipedTempText, font);
                else
                    clipiedTextWidth = measureDelegate.Invoke(g, clipedTempText);

                if (clipiedTextWidth + ellipsisWidth <= maxWidth)
                {
                    // The ellipsis width is already reserved, so the dots follow the text that fits.
                    clipedTempText += "...";
                    ellipsed = true;
                    return clipedTempText;
                }
            }
            // Reached only when no prefix fits beside the dots. The original text comes back and
            // ellipsed stays false.
            return clipedText;
        }

        public static GraphicsPath GetRoundedPath(Rectangle r, int depth)
        {
            return Curvature.GetRoundedPath(r, depth);
        }

        public static GraphicsPath GetRoundedPath(Rectangle r, Curvature c)
        {
            return Curvature.GetRoundedPath(r, c);
        }

        public static float GetDPIMultiple(Form form)
        {
            using (var g = form.CreateGraphics())
            {
                // Scale relative to the 96 DPI baseline: 96 gives 1.0 and 144 gives 1.5.
                return ((g.DpiY - 96) / 96) + 1.0f;
            }
        }

        public static Image CreateImageFromIcon(Icon icon)
        {
            // The temporary bitmap from the icon is disposed here. The returned image is a
            // separate bitmap owned by the caller.
            using (var bitmap = icon.ToBitmap())
            {
                return CreateTransparentImage(bitmap);
            }
        }

        public static Image CreateTransparentImage(Image image)
        {
            var newImage = new Bitmap(image.Width, image.Height);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(newImage))
            {
                using (var fillBrush = new SolidBrush(Color.White))
                {
                    // Painting white first flattens any transparent source pixels onto white.
                    g.FillRectangle(fillBrush, 0, 0, newImage.Width, newImage.Height);
                }

                g.DrawImageUnscaled(image, new Point(0, 0));
            }

            // Whatever color lands at the top-left pixel becomes transparent everywhere in the
            // image.
            newImage.MakeTransparent(newImage.GetPixel(0,0));

            return newImage;
        }

        public static Point PointFToPoint(PointF pf)
        {
            // Rounds each coordinate to the nearest integer rather than truncating.
            return Point.Round(pf);
        }

        public static PointF PointToPointF(Point p)
        {
            return p;
        }
    }
}
