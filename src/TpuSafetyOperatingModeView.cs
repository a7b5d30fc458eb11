/*
 * Lets the operator see and change the safety controller's operating mode among Active,
 * Commissioning and Service. All state comes from a SafetyControllerVM, which the VM property
 * fetches again on each access. Activation labels the three radio buttons and subscribes to
 * ModelUpdated. It may also open a popup about a configuration mismatch or a mode error. Each
 * ModelUpdated then refreshes the radio buttons and shortcuts on the GUI thread. A shortcut press
 * opens a Yes/No popup tagged with the shortcut ID, and TpuPopupFinished reads that tag to choose
 * the VM call, including the chained forced-unlock then restart sequence.
 */
using System;
using System.Text;
using DRAVEVIO.Robotics.Paint.Resources;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
using DRAVEVIO.Robotics.Paint.TPU.ViewModelBase;
using DRAVEVIO.Robotics.Paint.TPU.Hardware;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Safety;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    /// <summary>
    /// TPU view for Safety Operating Mode
    /// </summary>
    public partial class TpuSafetyOperatingModeView : TpuWindowBaseRobot
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TpuSafetyOperatingModeView"/> class.
        /// </summary>
        public TpuSafetyOperatingModeView()
        {
            InitializeComponent();
            
            if (null != Controller)
            {
                // The restrictor is registered only when a controller is already available at
                // construction, and it is built from that controller and ControllerState.Motor_On.
                AddAccessibilityHandler(new AccessibilityRestrictorControllerState(Controller, ControllerState.Motor_On));
            }            
        }

        /// <summary>
        /// Initialize method
        /// </summary>
        protected override bool TpuInitialize(ITpuApplication iTpuApplication, System.Xml.XmlNode xmlConfiguration)
        {
            // Initialization succeeds only when the base initialization completes and the VM
            // reports the safety module option; an exception and a missing option both fall
            // through to the critical log entry and a false result.
            try
            {
                base.TpuInitialize(iTpuApplication, xmlConfiguration);

                if (VM.HasOptionSafetyModule())
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }

            Logging.Log.Msg(Logging.Log.Severity.CRITICAL, "CyclicBrakeCheck not configured.");
            return false;
        }


        internal SafetyControllerVM VM
        {
            get
            {
                // Nothing is cached here: each use of VM calls GetSafetyControllerVM again, so
                // subscribing in TpuActivate and unsubscribing in TpuDeactivate pair up only if
                // that call returns the same instance both times.
                return SafetyControllerVM.GetSafetyControllerVM(Controller, Resources);
            }
        }

        /// <summary>
        /// Signal if TPU is valid and should be shown in main view.
        /// If it is not valid it shall be made unaccessible.
        /// </summary>
        public override bool Valid
        {
            get
            {
                if (!base.Valid)
                {
                    return false;
                }

                return VM.HasOptionSafetyModule();
            }
        }

        /// <summary>
        /// Activate method
        /// </summary>
        protected override void TpuActivate()
        {
            base.TpuActivate();

            try
            {
                //Radiobutton text
                rbActiveMode.Text = VM.RobScorchSafetyModeToString(RobScorchSafetyMode.Active);
                // Each radio button shows a mode but is set not to take TPU focus; the mode
                // changes handled in this class go through the shortcut commands instead.
                rbActiveMode.SetTpuCanFocus(false);

                rbCommissioningMode.Text = VM.RobScorchSafetyModeToString(RobScorchSafetyMode.Commissioning);
                rbCommissioningMode.SetTpuCanFocus(false);

                rbServiceMode.Text = VM.RobScorchSafetyModeToString(RobScorchSafetyMode.Service);
                rbServiceMode.SetTpuCanFocus(false);

                // Subscribed on every activation and removed in TpuDeactivate; the checked and
                // enabled states are first filled in when ModelUpdated fires, not here.
                VM.ModelUpdated += new EventHandler(VM_ModelUpdated);

                // At most one popup is shown: a configuration mismatch takes precedence over a
                // safety mode error, and with neither no popup appears.
                TpuPopupMessage popup = null;

                //Config mismatch or forced unlocked
                if (VM.IsSafetyConfigMismatch())
                {
                    // With a mismatch and the lock granted, a Yes/No question tagged FORCED_UNLOCK
                    // is asked, which TpuPopupFinished answers by unlocking and then offering a
                    // controller restart; without the lock only an untagged Ok notice is shown.
                    if (VM.IsSafetyLockGranted)
                    {
                        popup = new TpuPopupMessage(this.GetString("FordecUnlockQuestion"), Buttons.Yes | Buttons.No | Buttons.Information | Buttons.ForceFocusIndex1, Buttons.BtnIndx3, "FORCED_UNLOCK");
                    }
                    else
                    {
                        popup = new TpuPopupMessage(this.GetString("SafetyLockMismatchInfo"), Buttons.Ok | Buttons.Information | Buttons.ForceFocusIndex1, Buttons.BtnIndx3);
                    }
                }
                else if (VM.IsSafetyModeError())  //Safety mode error
                {
                    // This Retry popup carries no tag, so in TpuPopupFinished it matches none of
                    // the tag branches and hr stays 0.
                    popup = new TpuPopupMessage(this.GetString("StatusErrorDialogue"), Buttons.Retry | Buttons.Warning, Buttons.Retry);
                }

                if (null != popup)
                {
                    TpuShowPopup(popup);
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
        }

        /// <summary>
        /// Deactivate method
        /// </summary>
        protected override void TpuDeactivate()
        {
            base.TpuDeactivate();

            try
            {
                // Removing a freshly created delegate works because delegate equality compares
                // target and method, so this detaches the handler added in TpuActivate.
                VM.ModelUpdated -= new EventHandler(VM_ModelUpdated);
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
        }

        private void VM_ModelUpdated(object sender, EventArgs e)
        {
            // The refresh is queued with BeginInvoke so the controls are touched only on the
            // thread that owns this view; checked states, then enabled states, then shortcuts are
            // updated before repainting.
            BeginInvoke(new GuiDelegate(() =>
            {
                //gui thread
                UpdateRadiobuttonsCheckedState();
                UpdateRadiobuttonsEnabledState();
                UpdateMenuItems();
                Invalidate();
            }));
        }

        private void UpdateMenuItems()
        {
            try
            {
                TpuShortcutBar.TpuShortcut activeModeShortcut = Menu.GetItem("Active");

                if (null != activeModeShortcut)
                {
                    // A mode's shortcut is enabled only if the VM allows that mode and it is not
                    // already the checked one; for example, Active enabled and checked gives true
                    // && false = false, so the current mode cannot be requested again.
                    activeModeShortcut.Enabled = VM.GetActiveModeEnabled() && !VM.GetActiveModeChecked();
                    activeModeShortcut.Invalidate();
                }

                TpuShortcutBar.TpuShortcut commissioningModeShortcut = Menu.GetItem("Commissioning");

                if (null != commissioningModeShortcut)
                {
                    commissioningModeShortcut.Enabled = VM.GetCommissioningModeEnabled() && !VM.GetCommissioningModeChecked();
                    commissioningModeShortcut.Invalidate();
                }

                TpuShortcutBar.TpuShortcut serviceModeShortcut = Menu.GetItem("Service");

                if (null != serviceModeShortcut)
                {
                    serviceModeShortcut.Enabled = VM.GetServiceModeEnabled() && !VM.GetServiceModeChecked();
                    serviceModeShortcut.Invalidate();
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
        }

        private void UpdateRadiobuttonsEnabledState()
        {
            rbActiveMode.Enabled = VM.GetActiveModeEnabled();
            rbCommissioningMode.Enabled = VM.GetCommissioningModeEnabled();
            rbServiceMode.Enabled = VM.GetServiceModeEnabled();
        }

        private void UpdateRadiobuttonsCheckedState()
        {
            rbActiveMode.Checked = VM.GetActiveModeChecked();
            rbCommissioningMode.Checked = VM.GetCommissioningModeChecked();
            rbServiceMode.Checked = VM.GetServiceModeChecked();
        }       

        /// <summary>
        /// OnTpuCommand method
        /// </summary>
        /// <param name="sender">Sender</param>
        public override void OnTpuCommand(TpuShortcutBar.TpuShortcut sender)
        {
            base.OnTpuCommand(sender);

            TpuPopupMessage popup = null;

            // The shortcut ID both picks the confirmation text and becomes the popup tag, so these
            // IDs must match the tag strings compared in TpuPopupFinished; any other ID opens no
            // popup.
            switch(sender.ID)
            {
                case "Active":
                    popup = new TpuPopupMessage(VM.GetChangeToActiveModeText(),
                            Buttons.Yes | Buttons.No | Buttons.Information | Buttons.ForceFocusIndex1, Buttons.BtnIndx3, sender.ID);
                        break;
                case "Commissioning":
                    popup = new TpuPopupMessage(VM.GetChangeToCommissioningModeText(),
                            Buttons.Yes | Buttons.No | Buttons.Information | Buttons.ForceFocusIndex1, Buttons.BtnIndx3, sender.ID);
                    break;
                case "Service":
                        popup = new TpuPopupMessage(VM.GetChangeToServiceModeText(),
                            Buttons.Yes | Buttons.No | Buttons.Information | Buttons.ForceFocusIndex1, Buttons.BtnIndx3, sender.ID);
                    break;
            }

            if (null != popup)
            {
                TpuShowPopup(popup);
            }
        }

        /// <summary>
        /// On popup finished method
        /// </summary>
        /// <param name="tpuPopup"></param>
        protected override void TpuPopupFinished(TpuPopupBase tpuPopup)
        {
            try
            {
                //base functionality
                base.TpuPopupFinished(tpuPopup);

                TpuPopupMessage tpuMessage = tpuPopup as TpuPopupMessage;

                if (null != tpuMessage)
                {
                    uint hr = 0;

                    // BtnIndx2 is taken as the confirming answer; every other result leaves the
                    // controller untouched and shows no return code.
                    if (tpuMessage.Result == Buttons.BtnIndx2)
                    {
                        // The tag set when the popup was created selects the action: a mode ID
                        // from OnTpuCommand, FORCED_UNLOCK from TpuActivate, or RESTART_CONTROLLER
                        // from ShowRestartDialogue.
                        if ((string)tpuMessage.Tag == "Active")
                        {
                            hr = VM.SetSafetyMode(RobScorchSafetyMode.Active);
                        }
                        else if ((string)tpuMessage.Tag == "Commissioning")
                        {
                            hr = VM.SetSafetyMode(RobScorchSafetyMode.Commissioning);
                        }
                        else if ((string)tpuMessage.Tag == "Service")
                        {
                            hr = VM.SetSafetyMode(RobScorchSafetyMode.Service);
                        }
                        else if ((string)tpuMessage.Tag == "FORCED_UNLOCK") 
                        {
                            hr = VM.SetUnLocked();
                            // The restart question opens right after the unlock call, and its
                            // answer comes back into this method under the RESTART_CONTROLLER tag,
                            // while the unlock's return code is displayed later through
                            // BeginInvoke.
                            ShowRestartDialogue();
                        }
                        else if ((string)tpuMessage.Tag == "RESTART_CONTROLLER")
                        {
                            hr = VM.RestartController(m_iTpuApplication.Hardware);
                        }
                       
                        // hr is captured by the lambda and shown on the GUI thread; any exception
                        // raised while displaying it is discarded.
                        BeginInvoke(new GuiDelegate(() =>
                            {
                                try
                                {
                                    //Gui Thread
                                    TpuShowRobReturnCode(hr);
                                }
                                catch
                                {
                                }
                            })
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
        }

        private void ShowRestartDialogue()
        {
            TpuPopupMessage popup = new TpuPopupMessage(this.GetString("PerformRestartQuestion"),
            Buttons.Yes | Buttons.No | Buttons.ForceFocusIndex1, Buttons.BtnIndx2, "RESTART_CONTROLLER");


            if (null != popup)
            {
                TpuShowPopup(popup);
            }
        }
    }
}
