// Stand-in for the platform's drawing helpers (DRAVEVIO.Robotics.Paint.Drawing), on System.Drawing.
namespace DRAVEVIO.Robotics.Paint.Drawing
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>Direction of a gradient fill.</summary>
    public enum FillDirection
    {
        FromTopLeftToBottomRight,
    }

    /// <summary>Shared brushes.</summary>
    public static class GdiProxy
    {
        public static Brush WhiteBrush { get { return Brushes.White; } }

        public static Brush LightGrayBrush { get { return Brushes.LightGray; } }

        public static Brush BlackBrush { get { return Brushes.Black; } }
    }

    /// <summary>Text and fill helpers.</summary>
    public static class Drawing
    {
        /// <summary>Measures a text, rounded up to whole pixels.</summary>
        public static Size MeasureStringEx(Graphics g, string text, Font font)
        {
            SizeF size = g.MeasureString(text ?? string.Empty, font);
            return new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
        }

        /// <summary>Fills a rectangle with a gradient from one colour to another.</summary>
        public static void GradientFill(Graphics g, Rectangle rect, Color from, Color to, FillDirection direction)
        {
            using (Brush brush = new LinearGradientBrush(rect, from, to, LinearGradientMode.ForwardDiagonal))
            {
                g.FillRectangle(brush, rect);
            }
        }

        /// <summary>Draws a text in a rectangle.</summary>
        public static void DrawText(Graphics g, string text, Font font, Brush brush, Rectangle rect, StringFormat format)
        {
            g.DrawString(text, font, brush, rect, format);
        }
    }
}
