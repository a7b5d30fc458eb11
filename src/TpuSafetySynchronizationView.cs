/*
 * Shows, for the selected drive module, each joint's sync position beside its actual position in a
 * grid, together with drive ID text, sync status text and a status image. Activation rebuilds the
 * grid header and subscribes to three VM events. Each handler queues its work on the GUI thread
 * with BeginInvoke and discards any exception raised there. Position updates rebuild every data
 * row, status changes refresh the labels and image, and model updates enable or disable the Sync
 * shortcut. Pressing Sync asks for confirmation, and a confirming answer runs the software sync
 * and reports the result.
 */
using System;
using System.Text;
using DRAVEVIO.Robotics.Paint.Resources;
using DRAVEVIO.Robotics.Paint.TPU;
using DRAVEVIO.Robotics.Paint.TPU.Controls;
using DRAVEVIO.Robotics.Paint.TPU.Screens.RobotBase;
using DRAVEVIO.Robotics.Paint.TPU.ViewModelBase;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Safety;
using DRAVEVIO.Robotics.Paint.Math;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    /// <summary>
    /// Safety synchronization view
    /// </summary>
    public class TpuSafetySynchronizationView : TpuWindowBaseRobot
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TpuSafetySynchronizationView"/> class.
        /// </summary>
        public TpuSafetySynchronizationView()
        {
            InitializeComponent();
            
            if (null != Controller)
            {
                // Registered only when a controller exists at construction, built from that
                // controller and ControllerState.Motor_On.
                AddAccessibilityHandler(new AccessibilityRestrictorControllerState(Controller, ControllerState.Motor_On));
            }            
        }

        #region TpuWindowBaseRobot virtual method

        /// <summary>
        /// TpuActivate method
        /// </summary>
        protected override void TpuActivate()
        {
            base.TpuActivate();

            try
            {
                // The grid is rebuilt before the subscriptions, so the header row exists before
                // any position update adds data rows below it.
                BuildGrid();
                VM.ModelUpdated += new EventHandler(SafetyView_ModelUpdated);
                VM.ActualPositionUpdated += new EventHandler<PositionEventArgs>(VM_ActualPositionUpdated);
                VM.SupervisionStatusChanged += new EventHandler<SupervisionStatusEventArgs>(VM_SupervisionStatusChanged);
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
        }

        #endregion

        #region Properties

        internal SafetyControllerVM VM
        {
            get
            {
                // Each access fetches the VM again; the -= calls in TpuDeactivate detach the
                // handlers only if the same VM instance is returned as in TpuActivate.
                return SafetyControllerVM.GetSafetyControllerVM(Controller, Resources);
            }
        }

        #endregion

        private void VM_SupervisionStatusChanged(object sender, SupervisionStatusEventArgs e)
        {
            //gui thread
            BeginInvoke(new GuiDelegate(() =>
            {
                try
                {
                    // The event arguments are not read; the drive ID text, sync status text and
                    // status image are all re-queried from the VM.
                    lblDriveIdText.Text = VM.GetDriveIdText();
                    lblSyncStatusText.Text = VM.GetSynchStatusText();
                    pbStatus.Image = VM.GetSupervisionStatusIsSynchronizedImage();
                    Invalidate();
                }
                catch
                {
                }
            }));
        }

        private void UpdateSyncPositions(RobTypeJoint[] jointValues)
        {
            try
            {
                // Every call drops all rows below the header, so each update rebuilds the table
                // from scratch; with no selected drive module the grid is left with the header
                // only.
                gridJointPositions.Items.TruncRows(1);

                if (null == VM.SelectedDriveModule)
                {
                    return;
                }

                int row;

                foreach (SyncPosition syncPosition in VM.SelectedDriveModule.SyncCheck.SyncPositions)
                {
                    // The row index is AddRow's result minus one, and column 0 receives the joint
                    // ID.
                    row = gridJointPositions.Items.AddRow() - 1;
                    gridJointPositions.Items[0, row].Text = syncPosition.JointId.ToString();
                    // Sync positions pass through Math.Math.RadToDeg before formatting, while
                    // actual positions are formatted as received; "0.00 °" gives two decimals and
                    // a literal degree sign, so 12.3 becomes "12.30 °".
                    gridJointPositions.Items[1, row].Text = Math.Math.RadToDeg(syncPosition.Position).ToString("0.00 °");

                    if (null != jointValues)
                    {
                        // Joint IDs are used 1-based: joint 1 reads jointValues[0]. When no
                        // positions were passed, column 2 stays empty.
                        gridJointPositions.Items[2, row].Text = jointValues[syncPosition.JointId - 1].Value.ToString("0.00 °");
                    }
                }

                gridJointPositions.TpuInvalidate();
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
        }

        private void BuildGrid()
        {
            try
            {
                gridJointPositions.Items.Clear();
                // Three columns and a single row, which RowsHeader = 1 marks as the header row
                // that UpdateSyncPositions keeps when truncating.
                gridJointPositions.Items.SetSize(3, 1);
                gridJointPositions.RowsHeader = 1;

                gridJointPositions.Items.GetColumnInfo(0).Width = 70;
                gridJointPositions.Items.GetColumnInfo(1).Width = 130;
                gridJointPositions.Items.GetColumnInfo(2).Width = 130;

                // Header texts are looked up in the resources by key.
                gridJointPositions.Items[0, 0].Text = Resources.GetString("JointId");
                gridJointPositions.Items[1, 0].Text = Resources.GetString("SyncPositions");
                gridJointPositions.Items[2, 0].Text = Resources.GetString("ActualPositions");

                gridJointPositions.Items.GetColumnInfo(0).Alignment = TpuGrid.TpuGridColumnInfo.TextAlignment.Middle;
                gridJointPositions.Items.GetColumnInfo(1).Alignment = TpuGrid.TpuGridColumnInfo.TextAlignment.Middle;
                gridJointPositions.Items.GetColumnInfo(2).Alignment = TpuGrid.TpuGridColumnInfo.TextAlignment.Middle;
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
            try
            {
                // base.TpuDeactivate shares the try block with the unsubscriptions, so an
                // exception from it skips all three of them.
                base.TpuDeactivate();
                VM.ModelUpdated -= new EventHandler(SafetyView_ModelUpdated);
                VM.ActualPositionUpdated -= new EventHandler<PositionEventArgs>(VM_ActualPositionUpdated);
                VM.SupervisionStatusChanged -= new EventHandler<SupervisionStatusEventArgs>(VM_SupervisionStatusChanged);
            }
            catch (Exception ex)
            {
                Logging.Log.Exception(ex);
            }
        }

        #region EventHandlers

        private void SafetyView_ModelUpdated(object sender, EventArgs e)
        {
            BeginInvoke(new GuiDelegate(() =>
            {
                try
                {
                    //gui thread
                    Invalidate();
                    // The Sync shortcut follows VM.GetSyncButtonEnabled on every model update.
                    SetShortcutEnabled(VM.GetSyncButtonEnabled(), "Sync");
                }
                catch
                {
                }
            }));
        }

        private void SetShortcutEnabled(bool value, string tpuShortcutName)
        {
            // If the menu has no shortcut with that name, nothing changes.
            TpuShortcutBar.TpuShortcut shortcut = Menu.GetItem(tpuShortcutName);

            if (null != shortcut)
            {
                shortcut.Enabled = value;
            }
        }

        private void VM_ActualPositionUpdated(object sender, PositionEventArgs e)
        {
            // e is captured by the queued lambda, so the grid is rebuilt from this event's
            // positions once the GUI thread runs it.
            BeginInvoke(new GuiDelegate(() =>
            {
                try
                {
                    //gui thread
                    UpdateSyncPositions(e.Positions);
                }
                catch
                {
                }
            }));
        }

        #endregion

        #region ITpuAccessibility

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
        #endregion

        #region Tpu popup methods

        /// <summary>
        /// OnTpuCommand
        /// </summary>
        /// <param name="sender">Sender</param>
        public override void OnTpuCommand(TpuShortcutBar.TpuShortcut sender)
        {
            base.OnTpuCommand(sender);
            TpuPopupMessage popup;

            switch(sender.ID)
            {
                // Only the Sync shortcut opens a popup; its Yes/No question is tagged with the
                // shortcut ID, though TpuPopupFinished does not check the tag.
                case "Sync":
                    popup = new TpuPopupMessage(base.GetString("PerformSyncAxesQuestion"),
                        Buttons.Yes | Buttons.No | Buttons.ForceFocusIndex1, Buttons.BtnIndx3, sender.ID);

                    this.TpuShowPopup(popup);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// MessageBox Popup finished
        /// </summary>
        /// <param name="tpuPopup"></param>
        protected override void TpuPopupFinished(TpuPopupBase tpuPopup)
        {
            try
            {
                //Base functionality
                base.TpuPopupFinished(tpuPopup);

                TpuPopupMessage tpuMessage = tpuPopup as TpuPopupMessage;

                if (null != tpuMessage)
                {
                    // Any finished message popup whose result is BtnIndx2 starts a software sync,
                    // whatever its tag.
                    if (tpuMessage.Result == Buttons.BtnIndx2)
                    {
                        //Yes- clicked
                        uint hr = VM.SyncSoftware();

                        // SyncSoftware runs on the thread that finished the popup; only the
                        // display of its result is queued to the GUI thread.
                        BeginInvoke(new GuiDelegate(() =>
                        {
                            //gui thread
                            //Show sync ok popup
                            try
                            {
                                // Only this exact return code leads to the synchronized dialogue;
                                // any other value goes to TpuShowRobReturnCode.
                                if (hr == 0x00048000)
                                {
                                    tpuMessage = new TpuPopupMessage(base.GetString("SafetyControllerSynchronizedDialogue"),
                                            Buttons.Ok | Buttons.Information, Buttons.Ok);

                                    TpuShowPopup(tpuMessage);
                                }
                                else
                                {
                                    TpuShowRobReturnCode(hr);
                                }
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
                Logging.Log.Exception(ex);
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Container released by Dispose when disposing and it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The controls below are created and placed in InitializeComponent; the two labels and the
        /// status image sit in one row above the grid.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuGrid gridJointPositions;
        private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel lblSyncStatusText;
        private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel lblDriveIdText;
        private DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPictureBox pbStatus;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridJointPositions = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuGrid();
            this.lblSyncStatusText = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.lblDriveIdText = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuLabel();
            this.pbStatus = new DRAVEVIO.Robotics.Paint.TPU.Controls.TpuPictureBox();
            this.SuspendLayout();
            // 
            // gridJointPositions
            // 
            this.gridJointPositions.BackColor = System.Drawing.Color.White;
            this.gridJointPositions.Background = System.Drawing.Color.White;
            this.gridJointPositions.Column = 0;
            this.gridJointPositions.ColumnsHeader = 0;
            this.gridJointPositions.DoubleBuffered = true;
            this.gridJointPositions.Location = new System.Drawing.Point(0, 26);
            this.gridJointPositions.Name = "gridJointPositions";
            this.gridJointPositions.Row = 0;
            this.gridJointPositions.RowsHeader = 1;
            this.gridJointPositions.Size = new System.Drawing.Size(320, 166);
            this.gridJointPositions.TabIndex = 3;
            this.gridJointPositions.Transparent = true;
            this.gridJointPositions.WholeLineSelection = true;
            // 
            // lblSyncStatusText
            // 
            this.lblSyncStatusText.Alignment = System.Drawing.StringAlignment.Far;
            this.lblSyncStatusText.Location = new System.Drawing.Point(169, 3);
            this.lblSyncStatusText.Name = "lblSyncStatusText";
            this.lblSyncStatusText.Size = new System.Drawing.Size(60, 20);
            this.lblSyncStatusText.TabIndex = 0;
            // 
            // lblDriveIdText
            // 
            this.lblDriveIdText.Alignment = System.Drawing.StringAlignment.Far;
            this.lblDriveIdText.Location = new System.Drawing.Point(257, 3);
            this.lblDriveIdText.Name = "lblDriveIdText";
            this.lblDriveIdText.Size = new System.Drawing.Size(60, 20);
            this.lblDriveIdText.TabIndex = 2;
            // 
            // pbStatus
            // 
            this.pbStatus.Location = new System.Drawing.Point(235, 4);
            this.pbStatus.Name = "pbStatus";
            this.pbStatus.Size = new System.Drawing.Size(16, 16);
            this.pbStatus.TabIndex = 1;
            this.pbStatus.Transparent = true;
            // 
            // TpuSafetySynchronizationView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pbStatus);
            this.Controls.Add(this.lblDriveIdText);
            this.Controls.Add(this.lblSyncStatusText);
            this.Controls.Add(this.gridJointPositions);
            this.Name = "TpuSafetySynchronizationView";
            this.Size = new System.Drawing.Size(320, 192);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Gui thread delegate
        /// </summary>
        private delegate void GuiDelegate();

        #endregion
    }
}
