// Stand-in for the pendant's controls library (DRAVEVIO.Robotics.Paint.TPU.Controls): thin
// Windows Forms controls with the members the screens set.
namespace DRAVEVIO.Robotics.Paint.TPU.Controls
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>Frame drawn around a control.</summary>
    public enum BorderFrame
    {
        None,
    }

    /// <summary>A label aligned horizontally (Alignment) and vertically (LineAlignment).</summary>
    public class TpuLabel : Label
    {
        private StringAlignment _alignment;
        private StringAlignment _lineAlignment;

        public bool Transparent { get; set; }

        public StringAlignment Alignment
        {
            get { return _alignment; }
            set { _alignment = value; Align(); }
        }

        public StringAlignment LineAlignment
        {
            get { return _lineAlignment; }
            set { _lineAlignment = value; Align(); }
        }

        private void Align()
        {
            // ContentAlignment has one bit per cell: three per row, rows four bits apart.
            TextAlign = (ContentAlignment)(1 << ((int)_alignment + (4 * (int)_lineAlignment)));
        }
    }

    public class TpuPictureBox : PictureBox
    {
        public bool Transparent { get; set; }
    }

    /// <summary>A radio button; one that cannot take focus only shows its state.</summary>
    public class TpuRadioButton : RadioButton
    {
        public bool Transparent { get; set; }

        public void SetTpuCanFocus(bool canFocus)
        {
            TabStop = canFocus;
            AutoCheck = canFocus;
        }
    }

    /// <summary>Graphics to draw on.</summary>
    public class DrawEventArgs : EventArgs
    {
        internal DrawEventArgs(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; private set; }
    }

    /// <summary>The pendant's skin: background brushes.</summary>
    public class TpuSkin
    {
        public Brush GetBackground(bool pressed, bool focused)
        {
            return focused || pressed ? Brushes.AliceBlue : Brushes.White;
        }
    }

    /// <summary>Base of a drawn control: it paints through DoDrawGraphics.</summary>
    public class TpuControlBase : Control
    {
        protected bool m_bTpuCanFocus = true;
        protected TpuSkin m_Skin = new TpuSkin();
        protected ImageAttributes m_ImageAttributes = new ImageAttributes();

        public BorderFrame BorderFrame { get; set; }

        public bool Transparent { get; set; }

        public bool TpuFocused
        {
            get { return m_bTpuCanFocus && Focused; }
        }

        /// <summary>Gets the folder with the control's images: Resources beside its assembly (where it was loaded from, before any shadow copy).</summary>
        public string ResourceFolder
        {
            get { return Path.Combine(Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath), "Resources") + Path.DirectorySeparatorChar; }
        }

        protected virtual void DoDrawGraphics(DrawEventArgs e, Rectangle rcClient)
        {
            e.Graphics.Clear(BackColor);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DoDrawGraphics(new DrawEventArgs(e.Graphics), ClientRectangle);
        }
    }
}
