// Stand-in for the pendant's popups (DRAVEVIO.Robotics.Paint.TPU.Controls): panels laid over the
// screen; a press sets the popup's answer, closes it and calls the screen's TpuPopupFinished.
namespace DRAVEVIO.Robotics.Paint.TPU.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
    using DRAVEVIO.Robotics.Paint.TPU.ViewModelBase;

    /// <summary>Base of a popup: a text and a row of buttons over the screen.</summary>
    public class TpuPopupBase : UserControl
    {
        private readonly Label _text = new Label { Dock = DockStyle.Fill, Padding = new Padding(8), Font = new Font(FontFamily.GenericSansSerif, 9f) };
        private TpuWindowBaseRobot _owner;

        protected TpuPopupBase(string text)
        {
            _text.Text = text;
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = Color.LightYellow;
            ButtonRow = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            Controls.Add(_text);
            Controls.Add(ButtonRow);
        }

        public DialogResult DialogResult { get; protected set; }

        protected FlowLayoutPanel ButtonRow { get; private set; }

        protected string Message
        {
            set { _text.Text = value; }
        }

        /// <summary>Adds a button to the row; a press runs the action and closes the popup.</summary>
        protected Button AddButton(Control row, string text, Action press)
        {
            Button button = new Button { Text = text, AutoSize = true, UseVisualStyleBackColor = false };
            button.Click += delegate { press(); };
            row.Controls.Add(button);
            return button;
        }

        protected void Close()
        {
            Parent.Controls.Remove(this);
            _owner.TpuPopupFinished(this);
        }

        /// <summary>Lays the popup over the screen.</summary>
        internal void Show(TpuWindowBaseRobot owner)
        {
            _owner = owner;
            Dock = DockStyle.Fill;
            (owner.Parent ?? owner).Controls.Add(this);
            BringToFront();
        }
    }

    /// <summary>A message with one button per button flag; a press sets Result to that flag.</summary>
    public class TpuPopupMessage : TpuPopupBase
    {
        /// <summary>The buttons, right to left, with their texts (several flags have two names).</summary>
        private static readonly string[] Pressable = { "Retry", "Restart", "Cancel", "No", "Yes", "OK" };

        public TpuPopupMessage(string text, Buttons buttons, Buttons defaultButton)
            : this(text, buttons, defaultButton, null)
        {
        }

        public TpuPopupMessage(string text, Buttons buttons, Buttons defaultButton, object tag)
            : base(((buttons & Buttons.Warning) != 0 ? "Warning: " : (buttons & Buttons.Information) != 0 ? "Information: " : string.Empty) + text)
        {
            Tag = tag;
            foreach (string name in Pressable)
            {
                Buttons flag = (Buttons)Enum.Parse(typeof(Buttons), name);
                if ((buttons & flag) == 0)
                {
                    continue;
                }

                Button button = AddButton(ButtonRow, name, delegate
                {
                    Result = flag;
                    Close();
                });
                if (flag == defaultButton)
                {
                    button.Font = new Font(button.Font, FontStyle.Bold);
                }
            }
        }

        /// <summary>Gets the flag of the pressed button.</summary>
        public Buttons Result { get; private set; }
    }

    /// <summary>A text with an OK button.</summary>
    public class TpuPopupText : TpuPopupBase
    {
        public TpuPopupText(string text)
            : base(text)
        {
            AddButton(ButtonRow, "OK", delegate
            {
                DialogResult = DialogResult.OK;
                Close();
            });
        }
    }

    /// <summary>A number pad holding a value between Min and Max, with OK and Cancel.</summary>
    public class TpuPopupNumPad : TpuPopupBase
    {
        private static TpuPopupNumPad _instance;
        private readonly Label _display = new Label { Dock = DockStyle.Top, Height = 22, BackColor = Color.White, TextAlign = ContentAlignment.MiddleRight };
        private int _value;

        private TpuPopupNumPad()
            : base(string.Empty)
        {
            FlowLayoutPanel keys = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 130 };
            for (int digit = 1; digit <= 10; digit++)
            {
                int key = digit % 10;
                AddButton(keys, key.ToString(), delegate { Value = (Value * 10) + key <= Max ? (Value * 10) + key : Value; }).Width = 36;
            }

            AddButton(keys, "C", delegate { Value = Min; }).Width = 36;
            Controls.Add(keys);
            Controls.Add(_display);
            AddButton(ButtonRow, "Cancel", delegate { Finish(DialogResult.Cancel); });
            AddButton(ButtonRow, "OK", delegate { Finish(DialogResult.OK); });
        }

        /// <summary>Gets the number pad.</summary>
        public static TpuPopupNumPad Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new TpuPopupNumPad();
                }

                return _instance;
            }
        }

        public int Min { get; set; }

        public int Max { get; set; }

        public int Value
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
                _display.Text = value.ToString();
            }
        }

        /// <summary>Prepares the pad with a value and a prompt.</summary>
        public TpuPopupNumPad Set(int value, string text)
        {
            Value = value;
            Message = text;
            DialogResult = DialogResult.None;
            return this;
        }

        private void Finish(DialogResult result)
        {
            DialogResult = result;
            Close();
        }
    }
}
