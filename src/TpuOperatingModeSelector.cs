/*
 * Shows a mode-switch panel and turns shortcut-bar commands into calls on the safety controller
 * view model. TpuInitializeData gives the view model to the embedded KeylessModeSwitchViewer and
 * subscribes to its motor-lamp and model-updated events. TpuDeinitializeData undoes both, so the
 * two calls must be paired. Lamp changes and model updates refresh the shortcut bar on the GUI
 * thread through BeginInvoke. PIN handling takes two steps: OnTpuCommand opens a numeric pad or an
 * override prompt, and TpuPopupFinished acts on the answer, locking or unlocking according to the
 * lock state at that moment.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.ViewModelBase;
using DRAVEVIO.Robotics.Paint.TPU.Hardware;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;

using DRAVEVIO.Robotics.Paint.Controller.IRC5.Safety;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety {
  /// <summary>
  /// The Safety Operating Mode selector. 
  /// Supports both the Keyless and Keyless2 safety boards.
  /// </summary>
  public class TpuOperatingModeSelector : TpuWindowBaseRobot {
    #region Container for components
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Child control covering the whole 320x192 screen; it gets the view model in TpuInitializeData
    /// and has it cleared in TpuDeinitializeData.
    /// </summary>
    private KeylessModeSwitchViewer keylessModeSwitchViewer;
    #endregion Container for components

    #region Private fields
    /// <summary>
    /// The current safety controller view model
    /// </summary>
    private SafetyControllerVM VM { get { return SafetyControllerVM.GetSafetyControllerVM(this.Controller, Resources); } }
    #endregion Private

    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    public TpuOperatingModeSelector()
      : base() {
      //
      // Required for Windows Form Designer support
      //
      this.InitializeComponent();
    }
    #endregion Constructors

    #region override methods
    //required method
    protected override object TpuInitializeData() {
      try {
        base.TpuInitializeData();
        this.keylessModeSwitchViewer.SetSafetyController(this.VM);
        // Each VM access calls GetSafetyControllerVM again, so the -= in TpuDeinitializeData
        // detaches these handlers only if that call yields the same object both times.
        this.VM.MotorLampChanged += this.VM_MotorLampChanged;
        this.VM.ModelUpdated += this.VM_ModelUpdated;
      } catch (Exception e) {
        Log.Exception(e);
      }
      // Returns null in every case, including after a logged exception.
      return null;
    }//TpuInitializeData


    // required method
    protected override void TpuDeinitializeData() {
      // Release all resources used by this package.         
      base.TpuDeinitializeData();
      // Handlers are removed after the base deinitialization has run; a failure here is logged,
      // not rethrown.
      try {
        this.VM.MotorLampChanged -= this.VM_MotorLampChanged;
        this.VM.ModelUpdated -= this.VM_ModelUpdated;
        this.keylessModeSwitchViewer.SetSafetyController(null);
      } catch (Exception e) {
        Log.Exception(e);
      }
    }//TpuDeinitializeData
    #endregion

    #region private methods
    /// <summary>
    /// SetMenuItems posts its work with BeginInvoke, so this handler never touches controls
    /// directly, whatever thread raises the event.
    /// </summary>
    private void VM_ModelUpdated(object sender, EventArgs e) {
      SetMenuItems();
    }
    #endregion private methods

    #region menu events
    /// <summary>
    /// The user pressed a shortcut/button.
    /// </summary>
    /// <param name="sender"></param>
    public override void OnTpuCommand(TpuShortcutBar.TpuShortcut sender) {
      base.OnTpuCommand(sender);

      // Shortcut IDs double as commands; an ID not listed gets only the base handling.
      switch (sender.ID) {

        case "Automatic":
        case "Manual":
        case "ManualFullSpeed": {
            // The ID is passed to SetOPMode unchanged, so these three shortcut IDs must be mode
            // names that method accepts; a false return shows an error indicator.
            if (!this.VM.SetOPMode(sender.ID)) {
              base.TpuShowMessage(this.GetString("FailedToSetOpMode"), enumIndicatorType.Error);
            }
            break;
          }
        case "Motor": {
            // The shortcut's Selected state is not changed here; it follows the lamp through
            // VM_MotorLampChanged.
            if (!this.VM.SetMotorsOnStateUsingKeyLess()) {
              base.TpuShowMessage(this.GetString("FailedToSetMotorOnState"), enumIndicatorType.Error);
            }
            break;
          }
        case "PIN": {
            // When the mode is locked and an unlock override is granted, an OK/No prompt (default
            // No) replaces the PIN pad; its answer is handled in the message branch of
            // TpuPopupFinished.
            if (this.VM.IsOPModeLocked()) {
              if (this.VM.IsKeyLessUnlockOverrideGranted()) {
                TpuPopupMessage msg = new TpuPopupMessage(this.GetString("EnterUnlockOverride"), (Buttons.OK | Buttons.No), Buttons.No);
                base.TpuShowPopup(msg);
              } else {
                // Shared pad instance, reset to 0 with a range of 0 to 9999, so a PIN has at most
                // four digits.
                TpuPopupNumPad numPad = TpuPopupNumPad.Instance.Set(0, this.GetString("EnterUnlockPIN"));
                numPad.Min = 0;
                numPad.Max = 9999;
                base.TpuShowPopup(numPad);
              }
            } else {
              // When the mode is unlocked, the same pad collects the PIN that will lock it.
              TpuPopupNumPad numPad = TpuPopupNumPad.Instance.Set(0, this.GetString("EnterLockPIN"));
              numPad.Min = 0;
              numPad.Max = 9999;
              base.TpuShowPopup(numPad);
            }
            break;
          }
      }
    } //OnTpuCommand

    /// <summary>
    /// Event Handler for Motors On Signal Changed
    /// </summary>
    /// <param name="value"></param>
    private void VM_MotorLampChanged(double value) {
      // The update is posted and not awaited; a value of 0 clears Selected, and any other value,
      // such as 1.0, sets it.
      this.BeginInvoke(new GuiDelegate(delegate {
        try {
          // Menu must be a TpuShortcutBar; a failed cast is caught and logged, and a missing item
          // is skipped.
          TpuShortcutBar.TpuShortcut shortcut = ((TpuShortcutBar)this.Menu).GetItem("Motor");
          if (shortcut != null) {
            shortcut.Selected = (value != 0);
          }
        } catch (Exception e) {
          Log.Exception(e);
        }
      }));
    }//VM_MotorLampChanged

    /// <summary>
    /// Helper function that turns on and of the shortcut buttons corresponding 
    /// to the current Safety Operating mode.
    /// </summary>
    private void SetMenuItems() {
      this.BeginInvoke(new GuiDelegate(delegate {
        try {
          // Each mode shortcut is enabled through GetShortcutEnabled with the same ID that
          // OnTpuCommand passes to SetOPMode.
          TpuShortcutBar.TpuShortcut auto_shortcut = ((TpuShortcutBar)this.Menu).GetItem("Automatic");
          TpuShortcutBar.TpuShortcut mansp_shortcut = ((TpuShortcutBar)this.Menu).GetItem("Manual");
          TpuShortcutBar.TpuShortcut manfs_shortcut = ((TpuShortcutBar)this.Menu).GetItem("ManualFullSpeed");
          TpuShortcutBar.TpuShortcut pin_shortcut = ((TpuShortcutBar)this.Menu).GetItem("PIN");
          if (auto_shortcut != null) {
            auto_shortcut.Enabled = this.VM.GetShortcutEnabled("Automatic");
          }
          if (mansp_shortcut != null) {
            mansp_shortcut.Enabled = this.VM.GetShortcutEnabled("Manual");
          }
          if (manfs_shortcut != null) {
            manfs_shortcut.Enabled = this.VM.GetShortcutEnabled("ManualFullSpeed");
          }

          // The PIN caption is recomputed from the view model on every update and redrawn;
          // ManualFullSpeed can be hidden entirely, not just disabled.
          pin_shortcut.Text = this.VM.GetPINShortcutText();
          pin_shortcut.Invalidate();
          manfs_shortcut.Visible = this.VM.GetManualFullSpeedShortcutVisible();
        } catch (Exception e) {
          Log.Exception(e);
        }
      }));
    }//SetMenuItems
    #endregion

    #region popup events
    /// <summary>
    /// This handler is called when a popup window has exited.
    /// </summary>
    /// <param name="tpuPopup">Returns the popup window that sent the event.</param>
    protected override void TpuPopupFinished(TpuPopupBase tpuPopup) {
      base.TpuPopupFinished(tpuPopup);
      // Popups are told apart by type: a numeric pad means PIN entry, and a message means the
      // override prompt.
      TpuPopupNumPad num_pad = tpuPopup as TpuPopupNumPad;
      if (num_pad != null) {
        if (num_pad.DialogResult == DialogResult.OK) {
          // The lock state is read again here rather than remembered from when the pad opened, so
          // the PIN unlocks if the mode is locked now and locks otherwise.
          if (this.VM.IsOPModeLocked()) {
            if (!this.VM.SetUnlockOPModePinCode((uint)num_pad.Value)) {
              base.TpuShowMessage(this.GetString("FailedToSetUnlockOPModePinCode"), enumIndicatorType.Error);
            }
          } else {
            if (!this.VM.SetLockOPModePinCode((uint)num_pad.Value)) {
              base.TpuShowMessage(this.GetString("FailedToSetLockOPModePinCode"), enumIndicatorType.Error);
            }
          }
        }
      } else {
        TpuPopupMessage msg = tpuPopup as TpuPopupMessage;
        if (msg != null) {
          // Only OK acts; No, the default, leaves the lock state unchanged.
          if (msg.Result == Buttons.OK) {
            // The controller call runs on a thread-pool thread, off the GUI thread, and its
            // exceptions are logged there because nothing else would catch them.
            ThreadPool.QueueUserWorkItem(delegate {
              try {
                // Reads the lock state directly from Controller.Safety, bypassing the view model,
                // and toggles it with a PIN argument of 0; any other state is left as is.
                switch (this.Controller.Safety.GetOPModePinCodeLockState()) {
                  case RobOPModeLockState.OPMODE_CODE_LOCKED:
                    this.Controller.Safety.SetUnlockOPModePinCode(0);
                    break;
                  case RobOPModeLockState.OPMODE_CODE_UNLOCKED:
                    this.Controller.Safety.SetLockOPModePinCode(0);
                    break;
                }
              } catch (Exception e) {
                Log.Exception(e);
              }
            });
          }
        }
      }
    }//TpuPopupFinished
    #endregion override methods

    #region public properties
    /// <summary>
    /// Returns true if the widget should be visible in the system options dialog.
    /// </summary>
    public override bool Valid {
      get {
        // The screen is offered only if the base allows it and the controller has either the
        // KLMODESWITCH or the KLMODESWITCH2 option.
        if (!base.Valid) return false;
        return this.Controller.IsOptionPresent("KLMODESWITCH")
            || this.Controller.IsOptionPresent("KLMODESWITCH2");
      }
    }//Valid
    #endregion public properties

    #region Inner classes
    /// <summary>
    /// Helper class for events to the GUI by means of an Invoke.
    /// See the CodeGurus article for a more complete description:
    /// http://www.codeproject.com/dotnet/WinFormsThreadSafeUIUpdate.asp
    /// </summary>
    public delegate void GuiDelegate();
    #endregion Inner class definition

    #region Windows Form Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (this.components != null)) {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// This method is required for Designer support
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TpuOperatingModeSelector));
      this.keylessModeSwitchViewer = new KeylessModeSwitchViewer();
      this.SuspendLayout();
      // 
      // keylessModeSwitchViewer
      // 
      this.keylessModeSwitchViewer.BackColor = System.Drawing.Color.White;
      this.keylessModeSwitchViewer.Location = new System.Drawing.Point(0, 0);
      this.keylessModeSwitchViewer.Name = "keylessModeSwitchViewer";
      this.keylessModeSwitchViewer.Size = new System.Drawing.Size(320, 192);
      this.keylessModeSwitchViewer.TabIndex = 0;
      this.keylessModeSwitchViewer.Text = "This it the Keyless Mode Switch Viewer";
      this.keylessModeSwitchViewer.Transparent = false;
      // 
      // TpuOperatingModeSelector
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.Color.WhiteSmoke;
      this.Controls.Add(this.keylessModeSwitchViewer);
      this.Name = "TpuOperatingModeSelector";
      this.Size = new System.Drawing.Size(320, 192);
      this.ResumeLayout(false);
    }
    #endregion Windows Form Designer generated code
  }
}
