// Stand-in for the pendant application (DRAVEVIO.Robotics.Paint.TPU) that loads the screens: one
// Windows Forms window with the list of offered screens, the current screen, its shortcut bar and a
// message line; plus the pendant hardware and the controller-state restriction.
namespace DRAVEVIO.Robotics.Paint.TPU
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml;

    using DRAVEVIO.Robotics.Paint.Controller.IRC5;
    using DRAVEVIO.Robotics.Paint.Logging;
    using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;

    /// <summary>Indicator of a message.</summary>
    public enum enumIndicatorType
    {
        Error,
    }

    /// <summary>The pendant application as the screens see it.</summary>
    public interface ITpuApplication
    {
        Hardware.Hardware Hardware { get; }
    }

    /// <summary>Disables a screen while the controller is in one of the given states.</summary>
    public class AccessibilityRestrictorControllerState
    {
        private readonly Controller _controller;
        private readonly ControllerState _states;

        public AccessibilityRestrictorControllerState(Controller controller, ControllerState states)
        {
            _controller = controller;
            _states = states;
        }

        internal void Attach(Control screen)
        {
            Action update = delegate { screen.Enabled = (_controller.State & _states) == 0; };
            _controller.StateChanged += delegate
            {
                if (screen.IsHandleCreated)
                {
                    screen.BeginInvoke(update);
                }
                else
                {
                    update();
                }
            };
            update();
        }
    }

    /// <summary>The pendant window.</summary>
    public class TpuApplication : Form, ITpuApplication
    {
        private readonly ListBox _screenList = new ListBox { Dock = DockStyle.Left, Width = 170, IntegralHeight = false };
        private readonly Panel _screenArea = new Panel { Location = new Point(180, 8), Size = new Size(320, 192), BackColor = Color.White };
        private readonly Panel _shortcutArea = new Panel { Location = new Point(180, 208), Size = new Size(460, 36) };
        private readonly Label _messageLine = new Label { Dock = DockStyle.Bottom, Height = 24, TextAlign = ContentAlignment.MiddleLeft, BorderStyle = BorderStyle.Fixed3D };
        private readonly List<TpuWindowBaseRobot> _screens = new List<TpuWindowBaseRobot>();
        private TpuWindowBaseRobot _current;

        /// <summary>Loads the screens that the screen configuration names and offers those that apply.</summary>
        public TpuApplication(Controller controller, string screenConfiguration)
        {
            Text = "Teach pendant";
            ClientSize = new Size(650, 280);
            Hardware = new Hardware.Hardware();
            Controls.Add(_screenArea);
            Controls.Add(_shortcutArea);
            Controls.Add(_screenList);
            Controls.Add(_messageLine);

            CurrentController = controller;
            XmlDocument configuration = new XmlDocument();
            configuration.Load(screenConfiguration);
            Assembly assembly = Assembly.Load(configuration.DocumentElement.GetAttribute("assembly"));
            foreach (XmlElement node in configuration.SelectNodes("/Screens/Screen"))
            {
                TpuWindowBaseRobot screen = (TpuWindowBaseRobot)Activator.CreateInstance(assembly.GetType(node.GetAttribute("class"), true));
                if (screen.TpuInitialize(this, node) && screen.Valid)
                {
                    screen.Text = node.GetAttribute("title");
                    _screens.Add(screen);
                    _screenList.Items.Add(screen.Text);
                }
                else
                {
                    Log.Msg(Log.Severity.WarnUser, screen.GetType().Name + " is not offered");
                    screen.Dispose();
                }
            }

            _screenList.SelectedIndexChanged += delegate { ShowScreen(_screens[_screenList.SelectedIndex]); };
        }

        /// <summary>Gets the controller that screens take when they are constructed.</summary>
        internal static Controller CurrentController { get; private set; }

        public Hardware.Hardware Hardware { get; private set; }

        /// <summary>Gets the offered screens.</summary>
        public IList<TpuWindowBaseRobot> Screens
        {
            get { return _screens.AsReadOnly(); }
        }

        /// <summary>Gets the text of the message line.</summary>
        public string Message
        {
            get { return _messageLine.Text; }
        }

        /// <summary>Leaves the current screen and shows the given one.</summary>
        public void ShowScreen(TpuWindowBaseRobot screen)
        {
            if (screen == _current)
            {
                return;
            }

            LeaveScreen();
            _current = screen;
            _screenList.SelectedIndex = _screens.IndexOf(screen);
            _screenArea.Controls.Add(screen);
            _shortcutArea.Controls.Add(screen.Menu);
            GC.KeepAlive(screen.Handle); // the handle exists before the screen initialises its data
            screen.TpuInitializeData();
            screen.TpuActivate();
        }

        internal void ShowMessage(string text)
        {
            _messageLine.Text = text;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_screens.Count > 0)
            {
                ShowScreen(_screens[0]);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            LeaveScreen();
            base.OnFormClosing(e);
        }

        private void LeaveScreen()
        {
            if (_current != null)
            {
                _current.TpuDeactivate();
                _current.TpuDeinitializeData();
                _screenArea.Controls.Clear();
                _shortcutArea.Controls.Clear();
                _current = null;
            }
        }
    }
}

namespace DRAVEVIO.Robotics.Paint.TPU.Hardware
{
    using DRAVEVIO.Robotics.Paint.Logging;

    /// <summary>The pendant's hardware.</summary>
    public class Hardware
    {
        public void Reset()
        {
            Log.Msg(Log.Severity.WarnUser, "Pendant hardware reset");
        }
    }
}

namespace DRAVEVIO.Robotics.Paint.TPU.ViewModelBase
{
    using System;

    /// <summary>Buttons and icon of a popup message; a pressed button is reported by its flag.</summary>
    [Flags]
    public enum Buttons
    {
        None = 0,
        OK = 1,
        Ok = OK,
        No = 2,
        Yes = 4,
        Cancel = 8,
        Restart = 16,
        Retry = 32,
        Information = 256,
        Info = Information,
        Warning = 512,
        ForceFocusIndex1 = 1024,
        BtnIndx2 = Yes,
        BtnIndx3 = No,
    }
}
