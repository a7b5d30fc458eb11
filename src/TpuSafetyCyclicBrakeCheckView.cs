/*
 * A touch-screen view that shows the cyclic brake check schedule and result for the robot's drive
 * modules and lets the operator start a check. TpuInitialize rejects the screen unless the view
 * model reports the check as configured. While the screen is active it listens to two view-model
 * events and refreshes its labels on the UI thread. The Execute shortcut opens a confirmation
 * popup, and TpuPopupFinished runs the service routine and shows its return code. All controller
 * data comes from the VM property, which is fetched through GetSafetyControllerVM on every access.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.ViewModelBase;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    public class TpuSafetyCyclicBrakeCheckView : TpuWindowBaseRobot
    {
        private IContainer components;
        private TpuLabel lblDriveIdText;
        private TpuLabel lblInterval;
        private TpuLabel lblIntervalValue;
        private TpuLabel lblNextBrakeCheck;
        private TpuLabel lblNextBrakeCheckValue;
        private TpuLabel lblLastBrakeCheck;
        private TpuLabel lblStatus;
        private TpuPictureBox pbStatus;
        private TpuLabel lblStatusState;
        private TpuPictureBox pbLastBrakeCheck;
        private TpuLabel lblLastBrakeCheckState;

        public delegate void GuiDelegate();

        /// <summary>
        /// Returns true only when base initialisation does not throw and the check is configured.
        /// An exception or an unconfigured check falls through to the error log and returns false.
        /// </summary>
        protected override bool TpuInitialize(ITpuApplication iTpuApplication, System.Xml.XmlNode xmlConfiguration)
        {
            try
            {
                base.TpuInitialize(iTpuApplication, xmlConfiguration);
                if (VM.IsCBCConfigured())
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            Log.Msg(Log.Severity.Error, "CyclicBrakeCheck not configured.");
            return false;
        }

        public TpuSafetyCyclicBrakeCheckView()
        {
            InitializeComponent();
            // Controller can be null at construction, so the Guardstop accessibility restriction
            // is registered only when one exists.
            if (Controller != null)
            {
                AddAccessibilityHandler(new AccessibilityRestrictorControllerState(Controller, ControllerState.Guardstop));
            }
        }

        protected override void TpuActivate()
        {
            base.TpuActivate();
            try
            {
                // These subscriptions must stay paired with the removals in TpuDeactivate, or each
                // reactivation would attach another handler and repeat every update.
                VM.ModelUpdated += VM_ModelUpdated;
                VM.CyclicBrakeStateUpdated += VM_CyclicBrakeStateUpdated;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        private void VM_CyclicBrakeStateUpdated(object sender, CyclicBrakeStateEventArgs e)
        {
            // The event can be raised off the UI thread. BeginInvoke posts the refresh to the
            // control's thread without blocking the raiser.
            if (InvokeRequired)
            {
                BeginInvoke(new GuiDelegate(delegate
                {
                    UpdateCBCStates();
                }));
            }
            else
            {
                UpdateCBCStates();
            }
        }

        private void VM_ModelUpdated(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new GuiDelegate(delegate
                {
                    lblDriveIdText.Text = VM.GetDriveIdText();
                    // Invalidate forces a repaint after the drive id text changes.
                    Invalidate();
                }));
            }
            else
            {
                lblDriveIdText.Text = VM.GetDriveIdText();
                Invalidate();
            }
        }

        protected override void TpuDeactivate()
        {
            base.TpuDeactivate();
            try
            {
                VM.ModelUpdated -= VM_ModelUpdated;
                VM.CyclicBrakeStateUpdated -= VM_CyclicBrakeStateUpdated;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        internal SafetyControllerVM VM => SafetyControllerVM.GetSafetyControllerVM(Controller, Resources);

        public override bool Valid
        {
            get
            {
                if (!base.Valid)
                {
                    return false;
                }
                // The screen counts as valid only when the base check passes and the safety module
                // option is present.
                return VM.HasOptionSafetyModule();
            }
        }

        public override void OnTpuCommand(TpuShortcutBar.TpuShortcut sender)
        {
            base.OnTpuCommand(sender);
            if (sender.ID == "Execute")
            {
                TpuPopupMessage tpuPopupMessage;
                // With motors off, an OK-only warning is shown. With motors on, a confirmation
                // defaults to No so an accidental press does not start the check. The shortcut ID
                // is stored as the popup tag for TpuPopupFinished.
                if (!VM.IsMotorOnState())
                {
                    tpuPopupMessage = new TpuPopupMessage(GetString("CyclicBrakeCheckMotorsOnDialogue"), Buttons.OK | Buttons.Information | Buttons.Warning, Buttons.OK, sender.ID);
                }
                else
                {
                    tpuPopupMessage = new TpuPopupMessage(GetString("CyclicBrakeCheckExecuteDialogue"), Buttons.OK | Buttons.No | Buttons.Information, Buttons.No, sender.ID);
                }
                TpuShowPopup(tpuPopupMessage);
            }
        }

        protected override void TpuPopupFinished(TpuPopupBase tpuPopup)
        {
            try
            {
                base.TpuPopupFinished(tpuPopup);
                TpuPopupMessage tpuPopupMessage = tpuPopup as TpuPopupMessage;
                uint hr = 0u;
                if (tpuPopupMessage != null)
                {
                    // The service routine runs only when the popup result is OK and its tag is the
                    // Execute ID set in OnTpuCommand.
                    if (tpuPopupMessage.Result == Buttons.OK && tpuPopupMessage.Tag as string == "Execute")
                    {
                        hr = VM.CallCyclicBrakeCheckServiceRoutine();
                        // The routine's return code is shown later on the UI thread, and any
                        // exception from that display is discarded.
                        BeginInvoke(new GuiDelegate(delegate
                        {
                            try
                            {
                                TpuShowRobReturnCode(hr);
                            }
                            catch
                            {
                            }
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        private void UpdateCBCStates()
        {
            try
            {
                // Every configured module writes to the same labels, so the last module with both
                // a check configuration and a state decides what is shown. For example, if modules
                // 0 and 1 both qualify, module 1's values remain. The interval is written even
                // when the state is null.
                for (int i = 0; i < VM.SafetyConfiguration.DriveModules.Count; i++)
                {
                    DriveModule driveModule = VM.SafetyConfiguration.DriveModules[i];
                    if (driveModule == null || driveModule.CyclicBrakeCheck == null)
                    {
                        continue;
                    }
                    lblIntervalValue.Text = VM.GetCBCHoursText(driveModule.CyclicBrakeCheck.TestInterval);
                    CBCState cbcState = VM.GetCBCState(i);
                    if (cbcState != null)
                    {
                        // A remaining time of zero or less shows the "now" text. For example,
                        // NextCBC of 0 or -3 gives "now", while 5 is formatted as hours.
                        lblNextBrakeCheckValue.Text = ((cbcState.NextCBC <= 0) ? VM.GetCbcNowText() : VM.GetCBCHoursText(cbcState.NextCBC));
                        pbLastBrakeCheck.Image = VM.GetTestResultImage(cbcState.TestResult);
                        lblLastBrakeCheckState.Text = VM.GetTestResultText(cbcState.TestResult);
                        pbStatus.Image = VM.GetStatusImage(cbcState.Status);
                        lblStatusState.Text = VM.GetStatusText(cbcState.Status);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose, not during
            // finalisation.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The description labels stack down one column at x 15 in 20-pixel rows. Each 16×16 status
        /// image sits at x 15, beside its state label at x 37. Layout is suspended while properties
        /// are set and resumed once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblDriveIdText = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.lblInterval = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.lblIntervalValue = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.lblNextBrakeCheck = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.lblNextBrakeCheckValue = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.lblLastBrakeCheck = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.lblStatus = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.pbStatus = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPictureBox();
            this.lblStatusState = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.pbLastBrakeCheck = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPictureBox();
            this.lblLastBrakeCheckState = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            base.SuspendLayout();
            this.lblDriveIdText.Alignment = System.Drawing.StringAlignment.Far;
            this.lblDriveIdText.Location = new System.Drawing.Point(3, 3);
            this.lblDriveIdText.Name = "lblDriveIdText";
            this.lblDriveIdText.Size = new System.Drawing.Size(60, 20);
            this.lblDriveIdText.TabIndex = 10;
            this.lblDriveIdText.Transparent = true;
            this.lblInterval.Alignment = System.Drawing.StringAlignment.Near;
            this.lblInterval.BackColor = System.Drawing.Color.White;
            this.lblInterval.Location = new System.Drawing.Point(15, 26);
            this.lblInterval.Name = "lblInterval";
            this.lblInterval.Size = new System.Drawing.Size(120, 20);
            this.lblInterval.TabIndex = 0;
            this.lblInterval.Text = "Interval:";
            this.lblInterval.Transparent = true;
            this.lblIntervalValue.Alignment = System.Drawing.StringAlignment.Center;
            this.lblIntervalValue.BackColor = System.Drawing.Color.WhiteSmoke;
            this.lblIntervalValue.LineAlignment = System.Drawing.StringAlignment.Center;
            this.lblIntervalValue.Location = new System.Drawing.Point(15, 46);
            this.lblIntervalValue.Name = "lblIntervalValue";
            this.lblIntervalValue.Size = new System.Drawing.Size(120, 20);
            this.lblIntervalValue.TabIndex = 1;
            this.lblNextBrakeCheck.Alignment = System.Drawing.StringAlignment.Near;
            this.lblNextBrakeCheck.BackColor = System.Drawing.Color.White;
            this.lblNextBrakeCheck.Location = new System.Drawing.Point(15, 66);
            this.lblNextBrakeCheck.Name = "lblNextBrakeCheck";
            this.lblNextBrakeCheck.Size = new System.Drawing.Size(120, 20);
            this.lblNextBrakeCheck.TabIndex = 2;
            this.lblNextBrakeCheck.Text = "Next Brake Check:";
            this.lblNextBrakeCheck.Transparent = true;
            this.lblNextBrakeCheckValue.Alignment = System.Drawing.StringAlignment.Center;
            this.lblNextBrakeCheckValue.BackColor = System.Drawing.Color.WhiteSmoke;
            this.lblNextBrakeCheckValue.Location = new System.Drawing.Point(15, 86);
            this.lblNextBrakeCheckValue.Name = "lblNextBrakeCheckValue";
            this.lblNextBrakeCheckValue.Size = new System.Drawing.Size(120, 20);
            this.lblNextBrakeCheckValue.TabIndex = 3;
            this.lblLastBrakeCheck.Alignment = System.Drawing.StringAlignment.Near;
            this.lblLastBrakeCheck.BackColor = System.Drawing.Color.White;
            this.lblLastBrakeCheck.Location = new System.Drawing.Point(15, 106);
            this.lblLastBrakeCheck.Name = "lblLastBrakeCheck";
            this.lblLastBrakeCheck.Size = new System.Drawing.Size(120, 20);
            this.lblLastBrakeCheck.TabIndex = 4;
            this.lblLastBrakeCheck.Text = "Last Brake Check:";
            this.lblStatus.Alignment = System.Drawing.StringAlignment.Near;
            this.lblStatus.BackColor = System.Drawing.Color.White;
            this.lblStatus.Location = new System.Drawing.Point(15, 146);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(100, 20);
            this.lblStatus.TabIndex = 7;
            this.lblStatus.Text = "Status:";
            this.lblStatus.Transparent = true;
            this.pbStatus.Location = new System.Drawing.Point(15, 170);
            this.pbStatus.Name = "pbStatus";
            this.pbStatus.Size = new System.Drawing.Size(16, 16);
            this.pbStatus.TabIndex = 8;
            this.pbStatus.Transparent = true;
            this.lblStatusState.Alignment = System.Drawing.StringAlignment.Near;
            this.lblStatusState.Location = new System.Drawing.Point(37, 166);
            this.lblStatusState.Name = "lblStatusState";
            this.lblStatusState.Size = new System.Drawing.Size(120, 20);
            this.lblStatusState.TabIndex = 9;
            this.pbLastBrakeCheck.Location = new System.Drawing.Point(15, 130);
            this.pbLastBrakeCheck.Name = "pbLastBrakeCheck";
            this.pbLastBrakeCheck.Size = new System.Drawing.Size(16, 16);
            this.pbLastBrakeCheck.TabIndex = 5;
            this.pbLastBrakeCheck.Transparent = true;
            this.lblLastBrakeCheckState.Alignment = System.Drawing.StringAlignment.Near;
            this.lblLastBrakeCheckState.Location = new System.Drawing.Point(37, 126);
            this.lblLastBrakeCheckState.Name = "lblLastBrakeCheckState";
            this.lblLastBrakeCheckState.Size = new System.Drawing.Size(120, 20);
            this.lblLastBrakeCheckState.TabIndex = 6;
            base.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            base.Controls.Add(this.pbLastBrakeCheck);
            base.Controls.Add(this.lblLastBrakeCheckState);
            base.Controls.Add(this.pbStatus);
            base.Controls.Add(this.lblStatusState);
            base.Controls.Add(this.lblStatus);
            base.Controls.Add(this.lblLastBrakeCheck);
            base.Controls.Add(this.lblNextBrakeCheckValue);
            base.Controls.Add(this.lblNextBrakeCheck);
            base.Controls.Add(this.lblIntervalValue);
            base.Controls.Add(this.lblInterval);
            base.Controls.Add(this.lblDriveIdText);
            base.Name = "TpuSafetyCyclicBrakeCheckView";
            base.Size = new System.Drawing.Size(320, 189);
            base.ResumeLayout(false);
        }
    }
}
