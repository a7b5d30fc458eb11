namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    using DRAVEVIO.Robotics.Paint.Controller.IRC5;
    using DRAVEVIO.Robotics.Paint.Drawing;
    using DRAVEVIO.Robotics.Paint.Logging;
    using DRAVEVIO.Robotics.Paint.TPU;
    using DRAVEVIO.Robotics.Paint.TPU.Controls;

    #endregion

    /// <summary>
    /// User control making it possible to view the current controller mode
    /// </summary>
    public class KeylessModeSwitchViewer : TpuControlBase
    {
        #region Delegates

        /// <summary>
        /// GuiDelegate
        /// </summary>
        /// <exclude/>
        public delegate void GuiDelegate();

        #endregion

        #region Fields and Constants

        /// <summary>
        /// Horizontal near, vertical near
        /// </summary>
        private readonly StringFormat _stringFormatNearNear;

        /// <summary>
        /// Horizontal far, vertical near
        /// </summary>
        private readonly StringFormat _stringFormatFarNear;

        /// <summary>
        /// Horizontal center, vertical near
        /// </summary>
        private readonly StringFormat _stringFormatCenterNear;

        /// <summary>
        /// Horizontal center, vertical center
        /// </summary>
        private readonly StringFormat _stringFormatCenterCenter;

        /// <summary>
        /// Reference to the <see cref="SafetyControllerVM"/> object, containing the controller mode information (Auto, Manual, ManualFullSpeed)
        /// </summary>
        private SafetyControllerVM _safetyControllerVM;

        /// <summary>
        /// List of controller mode images
        /// </summary>
        private ImageList _imageList;

        /// <summary>
        /// List of controller lock image, to indicate that OP mode is locked
        /// </summary>
        private ImageList _lockImage;

        private Brush m_BackgroundBrush;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KeylessModeSwitchViewer"/> class.
        /// </summary>
        public KeylessModeSwitchViewer()
        {
            this._selectionFillBrush = new SolidBrush(Color.FromArgb(173, 195, 232));
            this._scrollBarFillBrush = new SolidBrush(Color.FromArgb(76, 132, 205));
            this._gradientFrom = Color.FromArgb(220, 234, 252);
            this._gradientTo = Color.FromArgb(193, 220, 252);
            this._bluePen = new Pen(Color.FromArgb(125, 162, 206));
            this._blueShadowPen = new Pen(Color.FromArgb(220, 234, 252));
            this._lineFillBrush = new SolidBrush(Color.WhiteSmoke);
            // The three arrays are index-aligned: 0 automatic, 1 manual, 2 manual full speed.
            // Images and texts are filled in Init.
            this._txtModes = new string[] { string.Empty, string.Empty, string.Empty };
            // Compared case-insensitively against ControllerMode.ToString() to pick the
            // highlighted slot, so these must match the enum member names.
            this._controllerModes = new string[] { "Automatic", "Manual", "ManualFullSpeed" };
            this._imgModes = new Image[3];

            // The viewer only displays state and is not meant to take focus.
            this.m_bTpuCanFocus = false;

            this.BorderFrame = BorderFrame.None;
            this.Name = "KeylessModeSwitchViewer";
            this.Size = new Size(320, 192);
            this.Transparent = true;
            this.DoubleBuffered = true;
            this._stringFormatNearNear = new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near };
            this._stringFormatFarNear = new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Near };
            this._stringFormatCenterNear = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Near };
            this._stringFormatCenterCenter = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            // Built from the current BackColor; the BackColor setter rebuilds it when the color
            // changes.
            this.m_BackgroundBrush = new SolidBrush(this.BackColor);
        }

        #endregion

        #region Properties

        private Brush _selectionFillBrush;

        private Brush _scrollBarFillBrush;

        private Color _gradientFrom;

        private Color _gradientTo;

        private Pen _bluePen;

        private Pen _blueShadowPen;

        private Brush _lineFillBrush;

        private string[] _txtModes;

        private string[] _controllerModes;

        private Image[] _imgModes;

        #endregion

        #region Methods

        /// <summary>
        /// Loads the images and texts in the same order as _controllerModes. A failure is logged
        /// and clears the image list, so the next assigned controller loads them again.
        /// </summary>
        private void Init()
        {
            string imageName = string.Empty;
            try
            {
                this._imageList = new ImageList();
                this._imageList.ImageSize = new Size(64, 64);

                this._lockImage = new ImageList();
                this._lockImage.ImageSize = new Size(32, 32);

                imageName = ResourceFolder + "AutomaticMode.gif";
                this._imageList.Images.Add(new Bitmap(imageName));

                imageName = ResourceFolder + "ManualMode.gif";
                this._imageList.Images.Add(new Bitmap(imageName));

                imageName = ResourceFolder + "ManualModeFS.gif";
                this._imageList.Images.Add(new Bitmap(imageName));

                imageName = ResourceFolder + "OPModeLocked.gif";
                this._lockImage.Images.Add(new Bitmap(imageName));

                // Copied out so drawing can index images by mode slot.
                this._imgModes[0] = this._imageList.Images[0];
                this._imgModes[1] = this._imageList.Images[1];
                this._imgModes[2] = this._imageList.Images[2];

                // Needs _safetyControllerVM to be set, which is why Init runs only from
                // SetSafetyController.
                this._txtModes[0] = _safetyControllerVM.GetAutomaticModeText();
                this._txtModes[1] = _safetyControllerVM.GetManualModeText();
                this._txtModes[2] = _safetyControllerVM.GetManualFullSpeedText();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                this._imageList = null;
            }
        }

        /// <summary>
        /// Assigns a safety controller to this view
        /// </summary>
        /// <param name="safetyControllerVM">Safety controller</param>
        internal void SetSafetyController(SafetyControllerVM safetyControllerVM)
        {
            // Unsubscribe from the old model first so a replaced controller no longer triggers
            // repaints of this view.
            if (_safetyControllerVM != null)
            {
                _safetyControllerVM.ModelUpdated -= modelUpdated;
                _safetyControllerVM = null;
            }

            _safetyControllerVM = safetyControllerVM;
            if (_safetyControllerVM != null)
            {
                // Init runs on the first non-null controller and again after a failed load; later
                // assignments reuse the loaded images.
                if (_imageList == null)
                {
                    Init();
                }

                _safetyControllerVM.ModelUpdated += modelUpdated;
            }
        }

        /// <summary>
        /// The model may update from a non-UI thread; Invalidate must then be marshalled to the
        /// control's thread.
        /// </summary>
        private void modelUpdated(object sender, EventArgs e)
        {
            Log.Msg(Log.Severity.Verbose, "ModelUpdated");

            if (InvokeRequired)
            {
                // BeginInvoke does not block the model's thread while the repaint is queued.
                BeginInvoke(new Handler(Invalidate));
            }
            else
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the overrides font.
        /// </summary>
        /// <value>The overrides font.</value>
        /// <exclude/>
        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value; }
        }

        /// <summary>
        /// Draw Graphics
        /// </summary>
        /// <param name="e">DrawEventArgs</param>
        /// <param name="rcClient">rcClient</param>
        protected override void DoDrawGraphics(DrawEventArgs e, Rectangle rcClient)
        {
            base.DoDrawGraphics(e, rcClient);

            // Ref
            if (_safetyControllerVM == null)
            {
                return;
            }

            // Prepare
            Graphics g = e.Graphics;
            // Leaves a 10-pixel margin on every side; all layout below uses the reduced rectangle.
            rcClient.Inflate(-10, -10);
            // Without a skin only a placeholder showing the type name is drawn.
            if (m_Skin == null)
            {
                if (Enabled)
                {
                    g.FillRectangle(GdiProxy.WhiteBrush, rcClient);
                }
                else
                {
                    g.FillRectangle(GdiProxy.LightGrayBrush, rcClient);
                }

                g.DrawString(GetType().Name, Font, GdiProxy.BlackBrush, rcClient);
                return;
            }

            if (Enabled)
            {
                if (!Transparent)
                {
                    g.FillRectangle(m_BackgroundBrush, rcClient);
                }
                else
                {
                    g.FillRectangle(m_Skin.GetBackground(false, TpuFocused), rcClient);
                }
            }
            else
            {
                g.Clear(Color.LightGray);
            }

            // Calculate
            int count = _safetyControllerVM.GetModeSwitchCount();
            // Each mode gets an equal column: for a 300-pixel width and 3 modes, subWidth is 100.
            // A count of 0 would divide by zero, and a count above 3 would index past the
            // three-element arrays.
            int subWidth = rcClient.Width / count;
            string currentControllerMode = _safetyControllerVM.ControllerMode.ToString();
            int x = 0;
            int y = 0;

            for (int i = 0; i < count; i++)
            {
                // Centres the image in its column: in column 1 with subWidth 100, a 64-pixel
                // image and rcClient.X 10, x = 10 + 100 + 18 = 128.
                x = rcClient.X + subWidth * i + ((subWidth - this._imgModes[i].Width) / 2);
                // y centres the image in rcClient's height, below its top edge.
                y = rcClient.Y + (rcClient.Height / 2) - (this._imgModes[i].Height / 2);
                Rectangle rcImage = new Rectangle(x, y, this._imgModes[i].Width, this._imgModes[i].Height);

                int margin = 5;
                Size szText = DRAVEVIO.Robotics.Paint.Drawing.Drawing.MeasureStringEx(g, this._txtModes[i], Font);
                x = rcClient.X + (subWidth * i) + ((subWidth - szText.Width) / 2) - margin;
                // The text frame sits directly under the image, padded by the margin on every
                // side.
                Rectangle rcTextframe = new Rectangle(x, rcImage.Bottom, margin + szText.Width + margin, margin + szText.Height + margin);
                Rectangle rcOuter = Rectangle.Empty;

                // If selected - highlight
                if (_controllerModes[i].Equals(currentControllerMode, StringComparison.CurrentCultureIgnoreCase))
                {
                    rcOuter = Rectangle.Union(rcImage, rcTextframe);
                    // The highlight extends 15 pixels beyond the image and text; the second, inner
                    // rectangle gives a shadow line.
                    rcOuter.Inflate(15, 15);
                    DRAVEVIO.Robotics.Paint.Drawing.Drawing.GradientFill(g, rcOuter, this._gradientFrom, this._gradientTo, FillDirection.FromTopLeftToBottomRight);
                    g.DrawRectangle(this._bluePen, rcOuter);
                    rcOuter.Inflate(-1, -1);
                    g.DrawRectangle(this._blueShadowPen, rcOuter);
                }

                g.DrawImage(this._imgModes[i], rcImage, 0, 0, this._imgModes[i].Width, this._imgModes[i].Height, GraphicsUnit.Pixel, m_ImageAttributes);
                DRAVEVIO.Robotics.Paint.Drawing.Drawing.DrawText(g, this._txtModes[i], Font, GdiProxy.BlackBrush, rcTextframe, this._stringFormatCenterCenter);

                if (_controllerModes[i].Equals(currentControllerMode, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (_safetyControllerVM.IsOPModeLocked())
                    {
                        // The lock overlaps the highlight's bottom-right corner: two thirds of its
                        // width and half its height lie inside. With a 32-pixel image, it starts
                        // 21 pixels left of the right edge and 16 pixels above the bottom.
                        // The image list hands out a new copy on each read, so one is read and disposed.
                        using (Image lockImage = _lockImage.Images[0])
                        {
                            Rectangle lockPosition = new Rectangle(rcOuter.Right - ((lockImage.Width / 3) * 2), rcOuter.Bottom - (lockImage.Height / 2), lockImage.Width, lockImage.Height);
                            g.DrawImage(lockImage, lockPosition, 0, 0, lockImage.Width, lockImage.Height, GraphicsUnit.Pixel, m_ImageAttributes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// OnResize
        /// </summary>
        /// <param name="e">Event args</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Layout depends on the width, so the whole control is repainted on resize.
            Invalidate();
        }

        /// <summary>
        /// Gets or sets BackColor
        /// </summary>
        /// <exclude/>
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }

            set
            {
                base.BackColor = value;
                // Keeps the non-transparent fill brush in step with the color; the old one is freed.
                m_BackgroundBrush?.Dispose();
                m_BackgroundBrush = new SolidBrush(value);
            }
        }

        private void InvalidateView()
        {
            Invalidate();
        }

        #endregion
    }
}
