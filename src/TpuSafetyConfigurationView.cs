using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.ViewModelBase;
using DRAVEVIO.Robotics.Paint.TPU.Hardware;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;

using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Safety;


namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety {
  /// <summary>
  /// The Safety Configuration Viewer.
  /// </summary>
  public class TpuSafetyConfigurationView : TpuWindowBaseRobot {
    #region Container for components
    private System.ComponentModel.IContainer components;
    private TpuPropertyGrid tpuPropertyGrid;
    #endregion Container for components

    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    public TpuSafetyConfigurationView()
      : base() {
      //
      // Required for Windows Form Designer support
      //
      this.InitializeComponent();

      // Controller may be null at design time, hence the guard.
      if (this.Controller != null) {
        // Registers a restriction tied to the Motoron and Guardstop controller states.
        this.AddAccessibilityHandler(new AccessibilityRestrictorControllerState(
          this.Controller,
          ControllerState.Motoron | ControllerState.Guardstop));
      }
    }//TpuSafetyConfigurationView
    #endregion Constructors

    #region override methods
    /// <summary>
    /// The screen has be brought to front.
    /// </summary>
    protected override void TpuActivate() {
        // The base runs first; all VM checks below are inside the try so a failure only logs and
        // the screen still shows.
        base.TpuActivate();

        try {
            //listening for model updates
            this.VM.ModelUpdated += this.VM_ModelUpdated;

            TpuPopupMessage message = null;

            // A config mismatch takes precedence over a mode error; at most one popup is shown.
            if (this.VM.IsSafetyConfigMismatch()) {
                if (this.VM.IsSafetyLockGranted) {
                    // Force Unlock available
                    message = new TpuPopupMessage(
                    this.GetString("FordecUnlockQuestion"),
                    Buttons.OK | Buttons.No,
                    Buttons.No,
                    "FORCED_UNLOCK");
                } else {
                    // Warn the user that a restart is needed to deal with the mismatch
                    message = new TpuPopupMessage(
                    this.GetString("SafetyLockMismatchInfo"),
                    Buttons.OK | Buttons.Info,
                    Buttons.No);
                }
            } else if (this.VM.IsSafetyModeError())
              message = new TpuPopupMessage(
              this.GetString("StatusErrorDialogue"),
              Buttons.Restart | Buttons.Cancel,
              Buttons.Cancel);

            if (message != null)
                this.TpuShowPopup(message);
        } catch (Exception e) {
            Log.Exception(e);           
        }

    }//TpuActivate

    private void VM_ModelUpdated(object sender, EventArgs e) {
        // Model updates can come from a worker thread; grid and menu must only be touched on the
        // GUI thread.
        if (this.InvokeRequired) {
            this.BeginInvoke(new GuiDelegate(delegate { 
                this.BuildPropertyGrid();
                this.UpdateMenuItems();
            }));
        } else {
            this.BuildPropertyGrid();
            this.UpdateMenuItems();
        }
    }

    /// <summary>
    /// The screen has been hidden.
    /// </summary>
    protected override void TpuDeactivate() {
      base.TpuDeactivate();
      try{
        this.VM.ModelUpdated -= this.VM_ModelUpdated;
      } catch (Exception e) {
        Log.Exception(e);
      }
    }//TpuDeactivate
    #endregion override methods

    #region private methods
    /// <summary>
    /// Helper function that updates the shortcut buttons with corresponding 
    /// text and tag descriptions and enables them according to the current 
    /// operating mode state.
    /// </summary>
    private void UpdateMenuItems() {
      // Text is copied into Tag as well; a missing shortcut is skipped silently.
      TpuShortcutBar.TpuShortcut validate_shortcut = ((TpuShortcutBar)this.Menu).GetItem("ValidateAction");
      if (validate_shortcut != null) {
        string text = this.VM.GetValidateActionText();
        validate_shortcut.Text = text;
        validate_shortcut.Tag = text;
        validate_shortcut.Enabled = this.VM.GetValidateActionEnabled();
        validate_shortcut.Invalidate();
      }
      TpuShortcutBar.TpuShortcut lock_shortcut = ((TpuShortcutBar)this.Menu).GetItem("LockAction");
      if (lock_shortcut != null) {
        string text = this.VM.GetLockActionText();
        lock_shortcut.Text = text;
        lock_shortcut.Tag = text;
        lock_shortcut.Enabled = this.VM.GetLockActionEnabled();
        lock_shortcut.Invalidate();
      }
    }//UpdateMenuItems
    #endregion private methods

    #region private methods
    /// <summary>
    /// Helper function that builds the entire property grid view, from 
    /// time to time there may be a problem on some robots to read the details 
    /// i such a case no info/exception box shall be shown (cf dnr 185844.1).
    /// </summary>
    private void BuildPropertyGrid() {
      // The grid is cleared first, so an exception partway leaves a partial grid, logged without
      // any message box.
      try {
        //clean up
        this.tpuPropertyGrid.Items.Clear();
        ITpuPropertyItem item;

        // basic configuration and auto validation info
        this.BuildConfigurationInfo(out item);
        this.tpuPropertyGrid.Items.Add(item);

        //validation info
        this.BuildValidateInfo(out item);
        if (item != null) {
          this.tpuPropertyGrid.Items.Add(item);
        }

        //lock info
        this.BuildLockInfo(out item);
        if (item != null) {
          this.tpuPropertyGrid.Items.Add(item);
        }

        // Selecting the root after a rebuild resets the cursor, as the old items are gone.
        this.tpuPropertyGrid.SelectRoot();
        this.tpuPropertyGrid.Invalidate();
      } catch (Exception e) {
        Log.Exception(e);
      }
    }//BuildPropertyGrid

    /// <summary>
    /// A property grid item has been choosen.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="value"></param>
    private void tpuPropertyGrid_OnEnter(TpuPropertyGrid sender, ITpuPropertyItem value) {
      try {
        // Only items with a string Tag open a text popup; here that is the checksum item.
        if (!string.IsNullOrEmpty(value.Tag as string)) {
        this.BeginInvoke(new GuiDelegate(delegate {
          TpuPopupText popupText = new TpuPopupText(value.Tag as string);
          this.TpuShowPopup(popupText);
        }));
        }
      } catch (Exception e) {
        Log.Exception(e);
      }
    }//tpuPropertyGrid_OnEnter

    /// <summary>
    /// Helper function that builds the Lock specific information. 
    /// Based on what is returned my the VM  
    /// </summary>
    /// <param name="parent"></param>
    private void BuildLockInfo(out ITpuPropertyItem parent) {
        // An empty or null LockedBy means not locked, and no lock section is shown.
        if (!string.IsNullOrEmpty(this.VM.GetLockedBy())) {
            parent = this.CreateNewPropertyItem(this.GetString("LockedBy"), this.VM.GetLockedBy());
            ITpuPropertyItem item = this.CreateNewPropertyItem(this.GetString("DateAndTime"), this.VM.GetLockDateString());
            parent.Children.Add(item);
        } else {
            parent = null;
        }
    }//BuildLockInfo

    /// <summary>
    /// Helper function that builds the Validate specific information.
    /// Based on what is returned by the VM.
    /// </summary>
    /// <param name="parent"></param>
    private void BuildValidateInfo(out ITpuPropertyItem parent) {
        if (!string.IsNullOrEmpty(this.VM.GetValidatedBy())) {
            parent = this.CreateNewPropertyItem(this.GetString("ValidatedBy"), this.VM.GetValidatedBy());
            ITpuPropertyItem item = this.CreateNewPropertyItem(this.GetString("DateAndTime"), this.VM.GetValidationDateString());
            parent.Children.Add(item);
        } else {
            parent = null;
        }
    }//BuildValidateInfo

    /// <summary>
    /// Helper function that creates the basic information about the last configuration.
    /// Based on what is returned by the VM.
    /// </summary>
    /// <param name="parent"></param>
    private void BuildConfigurationInfo(out ITpuPropertyItem parent) {
        parent = this.CreateNewPropertyItem(this.GetString("ConfigStatus"), this.VM.GetConfigStatusText());
       
        ITpuPropertyItem item = this.CreateNewPropertyItem(this.GetString("UniqueName"), this.VM.GetConfigurationName());
        parent.Children.Add(item);
        item = this.CreateNewPropertyItem(this.GetString("Checksum"), this.VM.GetChecksum());
        // The Tag keeps the checksum string for the popup opened from tpuPropertyGrid_OnEnter.
        item.Tag = this.VM.GetChecksum(); //save the unformatted checksum
        parent.Children.Add(item);
        item = this.CreateNewPropertyItem(this.GetString("CreatedBy"), this.VM.GetCreatedBy());
        parent.Children.Add(item);
        item = this.CreateNewPropertyItem(this.GetString("ConfigVersion"), this.VM.GetConfigVersion());
        parent.Children.Add(item);
        item = this.CreateNewPropertyItem(this.GetString("DateAndTime"), this.VM.GetCreationDate());
        parent.Children.Add(item);
    }//BuildConfigurationInfo

    /// <summary>
    /// Helper function that creates a property item.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    private TpuPropertyItem CreateNewPropertyItem(string name, object value) {
      TpuPropertyItem item = new TpuPropertyItem(name, value, String.Empty);
      // Items start expanded so children show without user action.
      item.Expanded = true;
      return item;
    }
    #endregion private methods

    #region Private fields
    /// <summary>
    /// The current vm.
    /// </summary>
    internal SafetyControllerVM VM { get { return SafetyControllerVM.GetSafetyControllerVM(this.Controller, Resources); } }
    #endregion Private

    #region public properties
    /// <summary>
    /// Returns true if the widget should be visible in the system options dialog.
    /// </summary>
    public override bool Valid {
      get {
        if (!base.Valid) return false;

        // Besides the base check, the screen is offered only with the safety module option.
        return this.VM.HasOptionSafetyModule();
      }
    }
    #endregion public properties

    #region menu / button events
    /// <summary>
    /// The user pressed a shortcut/button.
    /// </summary>
    /// <param name="sender"></param>
    public override void OnTpuCommand(TpuShortcutBar.TpuShortcut sender) {
      base.OnTpuCommand(sender);

      TpuPopupMessage message = null;
      switch (sender.ID) {
        case "ValidateAction": {
          // The shortcut ID goes in as the popup tag, which TpuPopupFinished matches on.
          message = new TpuPopupMessage(
          this.GetString("PerformValidateQuestion"),
          (Buttons.OK | Buttons.No),
          Buttons.No,
          sender.ID);
            break;
        }
        case "LockAction": {
          message = new TpuPopupMessage(
          this.GetString("PerformLockQuestion"),
          (Buttons.OK | Buttons.No),
          Buttons.No,
          sender.ID);
            break;
        }
        default:
          break;
      }
      if (message != null) {
        this.TpuShowPopup(message);
      }
    }//OnTpuCommand

    /// <summary>
    /// The popup window has finished. 
    /// If the information is relevant for this widget, it can be treated here.
    /// </summary>
    /// <param name="tpuPopup"></param>
    protected override void TpuPopupFinished(TpuPopupBase tpuPopup) {
      try {
        base.TpuPopupFinished(tpuPopup);
        TpuPopupMessage msg = tpuPopup as TpuPopupMessage;
        uint HResult = 0;
        if (msg != null) {
          // Any answer but OK does nothing, including the default No.
          if (msg.Result == Buttons.OK) {
            if (msg.Tag as string == "ValidateAction") {
              // Each action toggles: validate or invalidate, lock or unlock, based on the state
              // read now.
              if (this.VM.IsValidated()) {
                HResult = this.VM.SetNotValidated();
              } else {
                HResult = this.VM.SetValidated();
              }
            } else if (msg.Tag as string == "LockAction") {
              if (this.VM.IsLocked()) {
                HResult = this.VM.SetUnLocked();
              } else {
                HResult = this.VM.SetLocked();
              }
            } else if (msg.Tag as string == "FORCED_UNLOCK") {
              HResult = this.VM.SetUnLocked();
              // After a forced unlock a restart is proposed; the unlock result still goes to the
              // return code display below.
              ShowRestartDialogue();
            } else if (msg.Tag as string == "RESTART_CONTROLLER") {
              // Shown only for the RESTART_CONTROLLER tag set by ShowRestartDialogue.
              HResult = this.VM.RestartController(this.m_iTpuApplication.Hardware);
            }
            //this will show a info box (or std HResult dialogue) but only if the command failed
            this.BeginInvoke(new GuiDelegate(delegate {
              try {
                this.TpuShowRobReturnCode(HResult);
              } catch {
              }
            }));
          }
        }
      } catch (Exception e) {
        Log.Exception(e);
      }
    }//TpuPopupFinished

    /// <summary>
    /// OK is the default button here, unlike the other confirmations, which default to No.
    /// </summary>
    private void ShowRestartDialogue() {
      TpuPopupMessage msg = new TpuPopupMessage(
      this.GetString("PerformRestartQuestion"), (Buttons.OK | Buttons.No), Buttons.OK, "RESTART_CONTROLLER");
      if (msg != null) {
        this.TpuShowPopup(msg);
      }
    }//ShowRestartDialogue
    #endregion menu / button events

    #region Inner classes
    /// <summary>
    /// Delegate used to marshal calls onto the GUI thread.
    /// </summary>
    public delegate void GuiDelegate();
    #endregion Inner classes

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
      this.tpuPropertyGrid = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPropertyGrid();
      this.SuspendLayout();
      // 
      // tpuPropertyGrid
      // 
      this.tpuPropertyGrid.AlwaysShowCursor = true;
      this.tpuPropertyGrid.BackColor = System.Drawing.Color.White;
      this.tpuPropertyGrid.Location = new System.Drawing.Point(0, 0);
      this.tpuPropertyGrid.Name = "tpuPropertyGrid";
      this.tpuPropertyGrid.Size = new System.Drawing.Size(320, 189);
      this.tpuPropertyGrid.TabIndex = 1;
      this.tpuPropertyGrid.WidthName = 110;
      this.tpuPropertyGrid.WidthType = 0;
      this.tpuPropertyGrid.OnEnter += new DRAVEVIO.Robotics.Paint.Handler<DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPropertyGrid, DRAVEVIO.Robotics.Paint.TPU.Controls.ITpuPropertyItem>(this.tpuPropertyGrid_OnEnter);
      // 
      // TpuSafetyConfigurationView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.Color.White;
      this.Controls.Add(this.tpuPropertyGrid);
      this.Name = "TpuSafetyConfigurationView";
      this.Size = new System.Drawing.Size(320, 189);
      this.ResumeLayout(false);

    }

    #endregion Windows Form Designer generated code
  }
}
