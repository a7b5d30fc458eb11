// Stand-in for the pendant application's screen base class (DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase):
// a real UserControl that the pendant stand-in (TpuApplication) constructs, initialises, shows and
// hides, with its shortcut bar, popups and messages.
namespace DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase
{
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml;

    using DRAVEVIO.Robotics.Paint.Controller.IRC5;
    using DRAVEVIO.Robotics.Paint.TPU.Controls;

    /// <summary>Base of a pendant screen.</summary>
    public class TpuWindowBaseRobot : UserControl
    {
        /// <summary>The application that loaded the screen, set by TpuInitialize.</summary>
        protected ITpuApplication m_iTpuApplication;

        private Resources.Resources _resources;

        /// <summary>Takes the controller the pendant connects its screens to.</summary>
        public TpuWindowBaseRobot()
        {
            Controller = TpuApplication.CurrentController;
        }

        public Controller Controller { get; private set; }

        /// <summary>Gets the string table of the screen's assembly.</summary>
        public Resources.Resources Resources
        {
            get { return _resources ?? (_resources = new Resources.Resources(GetType().Assembly)); }
        }

        /// <summary>Gets the screen's shortcut bar, built by TpuInitialize.</summary>
        public TpuShortcutBar Menu { get; private set; }

        /// <summary>Gets a value indicating whether the pendant offers the screen.</summary>
        public virtual bool Valid
        {
            get { return Controller != null; }
        }

        public string GetString(string id)
        {
            return Resources.GetString(id);
        }

        public virtual void OnTpuCommand(TpuShortcutBar.TpuShortcut sender)
        {
        }

        /// <summary>Keeps the application and builds the shortcut bar from the screen's configuration node.</summary>
        protected internal virtual bool TpuInitialize(ITpuApplication iTpuApplication, XmlNode xmlConfiguration)
        {
            m_iTpuApplication = iTpuApplication;
            Menu = new TpuShortcutBar(this, xmlConfiguration.SelectNodes("Shortcut").Cast<XmlElement>());
            Menu.Enabled = Enabled;
            EnabledChanged += delegate { Menu.Enabled = Enabled; };
            return true;
        }

        protected internal virtual object TpuInitializeData()
        {
            return null;
        }

        protected internal virtual void TpuDeinitializeData()
        {
        }

        protected internal virtual void TpuActivate()
        {
        }

        protected internal virtual void TpuDeactivate()
        {
        }

        protected internal virtual void TpuPopupFinished(TpuPopupBase tpuPopup)
        {
        }

        protected void TpuShowPopup(TpuPopupBase popup)
        {
            popup.Show(this);
        }

        protected void TpuShowMessage(string text, enumIndicatorType indicator)
        {
            ((TpuApplication)m_iTpuApplication).ShowMessage(indicator + ": " + text);
        }

        /// <summary>Shows nothing for Ok and a message naming any other code.</summary>
        protected void TpuShowRobReturnCode(uint code)
        {
            if (code != ResultCode.Ok)
            {
                FieldInfo name = typeof(ResultCode).GetFields().FirstOrDefault(f => (uint)f.GetValue(null) == code);
                TpuShowMessage(string.Format("controller returned {0} (0x{1:X8})", name == null ? "an unknown code" : name.Name, code), enumIndicatorType.Error);
            }
        }

        protected void AddAccessibilityHandler(AccessibilityRestrictorControllerState restrictor)
        {
            restrictor.Attach(this);
        }
    }
}
