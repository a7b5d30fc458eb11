using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using DRAVEVIO.Robotics.Paint.Controller.IRC5;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid;
using DRAVEVIO.Robotics.Paint.Controller.IRC5.Safety;
using DRAVEVIO.Robotics.Paint.Convert;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.Resources;
using DRAVEVIO.Robotics.Paint.TPU.Hardware;

namespace DRAVEVIO.Robotics.Paint.TPU.Screens.Safety
{
    /// <summary>
    /// The class responsible to create the TPU view model for Safety Controller TPU
    /// </summary>    
    internal class SafetyControllerVM
    {
        private object _timerLock = new object();
        private const string _CBC_ROUTINE_NAME = "CyclicBrakeCheck";
        private const string _CBC_MAINMODULE_NAME = "CBCMainModule";
        private const string _signalNameMOTLMP = "MOTLMP";
        private object _lockObject = new object();

        /// <summary>
        /// An object that represents the current singleton object
        /// </summary>
        private static SafetyControllerVM _current;

        /// <summary>
        /// An object that represents a IRC5 controller object
        /// </summary>
        private Controller.IRC5.Controller _controller;

        /// <summary>
        /// An event fired when the model is updated
        /// </summary>
        event EventHandler _modelUpdated;

        /// <summary>
        /// An event fired when the CBC state is updated
        /// </summary>
        event EventHandler<CyclicBrakeStateEventArgs> _cyclicBrakeStateUpdated;

        /// <summary>
        /// An event fired when the actual position of the robot is updated
        /// </summary>
        event EventHandler<PositionEventArgs> _actualPositionUpdated;

        /// <summary>
        /// An event fired when the supervision status is changed
        /// </summary>
        event EventHandler<SupervisionStatusEventArgs> _supervisionStatusChanged;

        /// <summary>
        /// An event fired when the motor lamp value is updated
        /// </summary>
        event Handler<double> _motorLampValueChanged;

        /// <summary>
        /// A boolean value because we don not want to fire 
        /// the event when we change the finecalibration state in GUI 
        /// and under the screen shot taking process
        /// </summary>
        private bool _suspendModelUpdatedEvent;

        /// <summary>
        /// An object that represents a resource object
        /// </summary>
        private Resources.Resources _resources;

        /// <summary>
        /// An object that represents a mechanical unit 
        /// </summary>
        private MechanicalUnit _mechanicalUnit;

        /// <summary>
        /// An object that represents a Timer object
        /// </summary>
        private Timer _timer;

        private Timer _cbcTimer;

        /// <summary>
        /// An object that represents a lazy initialized safety configuration
        /// </summary>
        private Lazy<SafetyConfiguration> _safetyConfiguration;

        /// <summary>
        /// An object that represents a lazy initialized safety configuration info
        /// </summary>
        private Lazy<RobScorchConfigInfo> _configInfo;

        /// <summary>
        /// An object that represents the selected drive module
        /// </summary>
        private DriveModule _selectedDriveModule;

        /// <summary>
        /// An object that represents the supervision status
        /// </summary>
        private SupervisionStatus _supervisionStatus;

        /// <summary>
        /// An object that represents the controller mode
        /// </summary>
        private ControllerMode _controllerMode;

        private int _modeSwitchCount = -1;

        private IOSystem.IOSignal _ioMotorLampSignal;

        /// <summary>
        /// A method to get the singleton object, it is created on the first call
        /// </summary>
        /// <param name="irc5Controller">The controller</param>
        /// <param name="resources">The resources</param>
        /// <returns>Returns the current view model</returns>
        public static SafetyControllerVM GetSafetyControllerVM(Controller.IRC5.Controller irc5Controller, Resources.Resources resources)
        {
            try
            {
                if (_current == null)
                {
                    // The singleton is created lazily without a lock, and later calls ignore their
                    // arguments. Concurrent first calls could create two instances.
                    _current = new SafetyControllerVM(irc5Controller, resources);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                throw;
            }

            return _current;
        }

        /// <summary>
        /// The contructor
        /// </summary>
        /// <param name="irc5Controller"></param>
        /// <param name="resources"></param>
        private SafetyControllerVM(Controller.IRC5.Controller irc5Controller, Resources.Resources resources)
        {
            _controller = irc5Controller;
            _resources = resources;
            _safetyConfiguration = new Lazy<SafetyConfiguration>(() =>
            {
                // The safety configuration file is read only on first access. The Lazy is
                // thread-safe, so a single instance is ever created.
                string file = _controller.TranslatePath("%INTERNAL%/options/sc/sc_cfg.xml");
                return new SafetyConfiguration(_controller, file);
            }, true);

            _configInfo = new Lazy<RobScorchConfigInfo>(() => _controller.Safety.GetSafetyConfigurationInfo(), true);
        }

        /// <summary>
        /// A method to get a corresponding localized string based by its id
        /// </summary>
        /// <param name="id">The id</param>
        private string GetString(string id)
        {
            if (_resources == null)
            {
                // A missing resource set or a failed lookup shows the id in quotes, so an
                // untranslated key stays visible, e.g. "Lock".
                return "\"" + id + "\"";
            }

            try
            {
                return _resources.GetString(id);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                return "\"" + id + "\"";
            }
        }

        /// <summary>
        /// A method that is executed when the event fired
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="value">An object that represents a safety mode</param>
        void Safety_SafetyModeStatusChanged(Controller.IRC5.Controller sender, RobScorchSafetyMode value)
        {
            FireModelUpdated();
        }

        /// <summary>
        /// An object that represents the current scorch config status
        /// </summary>
        public RobScorchConfigStatus ScorchConfigStatus
        {
            get
            {
                return _controller.Safety.GetConfigStatus();
            }
        }

        public uint SetSafetyMode(RobScorchSafetyMode robScorchSafetyMode)
        {
            uint result = _controller.Safety.SetSafetyMode(robScorchSafetyMode);
            FireModelUpdated();
            return result;
        }

        /// <summary>
        /// A method to set the configuration to be Locked
        /// </summary>
        /// <returns>Return an integer that is the result of set the configuration to be Locked</returns>
        private uint SetSafetyConfigurationLocked()
        {
            return _controller.Safety.SetSafetyConfigurationLocked(this._controller.UAS.CurrentUser.Name);
        }

        /// <summary>
        /// A method to set the configuration being Validated
        /// </summary>
        /// <returns>Return an integer that is the result of set the configuration to be Validated</returns>
        private uint SetSafetyConfigurationValidated()
        {
            return _controller.Safety.SetSafetyConfigurationValidated(_controller.UAS.CurrentUser.Name);
        }

        /// <summary>
        /// A method to stop the timer and removes the event triggered by the timer
        /// for the robots position
        /// </summary>
        private void RemovePositionEvents()
        {
            if (_controller != null && _timer != null)
            {
                lock (_timerLock)
                {
                    // Disposing and clearing the timer under _timerLock lets a callback already
                    // inside the lock finish its tick first. A later one sees null and skips the
                    // re-arm, which ends the polling loop.
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        /// <summary>
        /// A method to initialize timer and event for the CBC states
        /// </summary>
        private void ConnectToCBCEvents()
        {
            if (_controller != null)
            {
                if (_mechanicalUnit == null && this.SelectedDriveModule != null)
                {
                    _mechanicalUnit = _controller.Motion.GetMechanicalUnit(this.SelectedDriveModule.Robot.Name);
                }

                if (_mechanicalUnit != null)
                {
                    // The timer starts at once and then re-arms itself from the callback. The
                    // period given here only matters if a tick takes longer than the first re-arm.
                    _cbcTimer = new Timer(CBCTimerCallback, null, 0, 1000);
                }
            }
        }

        /// <summary>
        /// A method to stop the timer for the CBC states 
        /// </summary>
        private void RemoveCBCEvents()
        {
            if (_controller != null && _cbcTimer != null)
            {
                lock (_timerLock)
                {
                    // Disposing and clearing the timer under _timerLock lets a callback already
                    // inside the lock finish its tick first. A later one sees null and skips the
                    // re-arm, which ends the CBC polling loop.
                    _cbcTimer.Dispose();
                    _cbcTimer = null;
                }
            }
        }

        /// <summary>
        /// A method to initialize timer and event for the robots position
        /// </summary>
        private void ConnectToPositionEvents()
        {
            if (_controller != null)
            {
                if (_mechanicalUnit == null && this.SelectedDriveModule != null)
                {
                    _mechanicalUnit = _controller.Motion.GetMechanicalUnit(this.SelectedDriveModule.Robot.Name);
                }

                if (_mechanicalUnit != null)
                {
                    // The timer fires immediately and then every 500 ms. The callback re-arms it
                    // as one-shot after each tick.
                    _timer = new Timer(TimerCallback, null, 0, 500);
                }
            }
        }

        /// <summary>
        /// Event for cyclic brake check timer
        /// </summary>
        /// <param name="state">Timer state</param>
        private void CBCTimerCallback(object state)
        {
            try
            {
                lock (_timerLock)
                {
                    try
                    {
                        // The drive module Id is offset by one before it reaches the controller, so
                        // Id 1 maps to index 0. The callback holds _timerLock while it fires the
                        // event, so handlers run under the lock and must not block on it.
                        this.FireCyclicBrakeStateUpdated(_controller.Motion.GetCBCState(this.SelectedDriveModule.Id - 1));
                    }
                    finally
                    {
                        if (_cbcTimer != null)
                        {
                            // The timer is re-armed as one-shot for one second, also after a failed
                            // tick, only while the field is still set. Once RemoveCBCEvents nulls
                            // the field, the next tick stops polling.
                            _cbcTimer.Change(1000, Timeout.Infinite);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        /// <summary>
        /// Event for timer callback, to get robot position and supervision status
        /// </summary>
        /// <param name="state">Timer state</param>
        private void TimerCallback(object state)
        {
            try
            {
                lock (_timerLock)
                {
                    try
                    {
                        RobTypeJoint[] positions;
                        uint result = _mechanicalUnit.GetJointValues(out positions);
                        // Positions are published only when the unit reports it is synchronised.
                        // An unsynchronised unit still gets its supervision status refreshed below.
                        if (result != ResultCode.UnitNotSynched)
                        {
                            FireActualPositionUpdated(positions);
                        }

                        _supervisionStatus = _controller.Safety.GetSafetyViolationStatus(this.SelectedDriveModule.Id - 1, false);
                        FireSupervisionStatusChanged(_supervisionStatus);
                    }
                    finally
                    {
                        if (_timer != null)
                        {
                            // The timer is re-armed for another single 500 ms tick, also after a
                            // failed one. A slow controller call therefore delays the next poll
                            // instead of overlapping it.
                            _timer.Change(500, Timeout.Infinite);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        private void FireActualPositionUpdated(RobTypeJoint[] positions)
        {
            if (this._actualPositionUpdated != null)
            {
                Log.Msg(Log.Severity.EventInfo, "FireActualPositionUpdated", "Fire event!");
                this._actualPositionUpdated(this, new PositionEventArgs(positions));
            }
        }

        /// <summary>
        /// An event fired when the mode and the PIN Code Locked state is changed
        /// </summary>
        public event EventHandler ModelUpdated
        {
            add
            {
                // The controller events are subscribed only for the first subscriber, so the
                // controller holds a single handler however many views listen.
                if (_modelUpdated == null || _modelUpdated.GetInvocationList().Length < 1)
                {
                    _controller.Safety.SafetyModeStatusChanged += Safety_SafetyModeStatusChanged;
                    _controller.Safety.OPModePinCodeLockStateChanged += Safety_OPModePinCodeLockStateChanged;
                    _controller.ModeChanged += _controller_ModeChanged;
                }
                this._modelUpdated += value;
                // Every new subscriber causes a refresh at once, so all current listeners get a
                // model update as well.
                FireModelUpdated();
            }

            remove
            {
                this._modelUpdated -= value;
                if (this._modelUpdated == null || this._modelUpdated.GetInvocationList().Length < 1)
                {
                    _controller.Safety.SafetyModeStatusChanged -= Safety_SafetyModeStatusChanged;
                    _controller.Safety.OPModePinCodeLockStateChanged -= Safety_OPModePinCodeLockStateChanged;
                    _controller.ModeChanged -= _controller_ModeChanged;
                    // Resetting to null makes the next add see an empty list and subscribe to the
                    // controller again.
                    this._modelUpdated = null;
                }
            }
        }

        void Safety_OPModePinCodeLockStateChanged(Controller.IRC5.Controller sender, RobOPModeLockState value)
        {
            try
            {
                FireModelUpdated();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        void _controller_ModeChanged(Controller.IRC5.Controller sender, ControllerMode controllerMode, AutoConditionRequest[] autoConditionRequests)
        {
            try
            {
                _controllerMode = controllerMode;
                FireModelUpdated();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        /// <summary>
        /// Gets an object that represents a safety configuration object
        /// </summary>
        internal SafetyConfiguration SafetyConfiguration
        {
            get
            {
                return _safetyConfiguration.Value;
            }
        }

        /// <summary>
        /// Gets an object that represents a configuration info object
        /// </summary>
        private RobScorchConfigInfo ConfigInfo
        {
            get
            {
                try
                {
                    return _configInfo.Value;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    throw;
                }
            }
        }


        /// <summary>
        /// A synchronization point that gets the safe config info each time when suspending event is called
        /// This method is a workaround because provided changed state for the validated/locked properties and mode changes
        /// </summary>
        private void FireModelUpdated()
        {
            FireModelUpdated(true);
        }

        /// <summary>
        /// A synchronization point that gets the safe config info each time when suspending event is called
        /// This method is a workaround because provided changed state for the validated/locked properties and mode changes
        /// </summary>
        /// <param name="checkSuspended"></param>
        private void FireModelUpdated(bool checkSuspended)
        {
            if (checkSuspended)
            {
                // When updates are suspended, nothing is refreshed or raised. Passing false skips
                // this check.
                lock (_lockObject)
                {
                    if (_suspendModelUpdatedEvent)
                        return;
                }
            }

            lock (_lockObject)
            {
                try
                {
                    // The config info is rebuilt lazily on each update, so the next getter call
                    // reads fresh validated/locked state from the controller. Creating the Lazy
                    // does no controller call, so the catch only covers construction.
                    _configInfo = new Lazy<RobScorchConfigInfo>(() => _controller.Safety.GetSafetyConfigurationInfo(), true);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
            try
            {
                if (_modelUpdated != null)
                {
                    _modelUpdated(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        /// <summary>
        /// A method to check if any safety module option is present on the controller
        /// </summary>
        /// <returns>Returns true if a safety module option is present, otherwise returns false</returns>
        public bool HasOptionSafetyModule()
        {
            try
            {
                return _controller.IsOptionPresent("SAFEMOVEPRO") || _controller.IsOptionPresent("SAFEMOVEBASIC") || _controller.IsOptionPresent("PROFISAFEFD");
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return false;
        }

        /// <summary>
        /// A method to set the configuration to be not Validated
        /// </summary>
        /// <returns>Return an integer that is the result of the operation</returns>
        internal uint SetNotValidated()
        {
            uint result = 0;
            try
            {
                result = _controller.Safety.SetSafetyConfigurationNotValidated();
                FireModelUpdated();
                return result;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return result;
        }

        /// <summary>
        /// A method to set the configuration to be Locked
        /// </summary>
        /// <returns>Return an integer that is the result of the operation</returns>
        internal uint SetLocked()
        {
            uint result = 0;
            try
            {
                result = SetSafetyConfigurationLocked();
                FireModelUpdated();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return result;
        }

        /// <summary>
        /// A method to set the configuration to be Unlocked
        /// </summary>
        /// <returns>Return an integer that is the result of the operation</returns>
        internal uint SetUnLocked()
        {
            uint result = 0;
            try
            {
                result = _controller.Safety.SetSafetyConfigurationUnLocked();
                FireModelUpdated();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return result;
        }

        /// <summary>
        /// A method to set the configuration to be Validated
        /// </summary>
        /// <returns>Return an integer that is the result of the operation</returns>
        internal uint SetValidated()
        {
            uint result = 0;
            try
            {
                result = SetSafetyConfigurationValidated();
                FireModelUpdated();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return result;
        }

        /// <summary>
        /// A method to get the text of the validate action
        /// </summary>
        /// <returns>Return a localized string</returns>
        internal string GetValidateActionText()
        {
            if (!ConfigInfo.ValidationInfo.isValidated)
            {
                return GetString("Validate");
            }

            return GetString("Invalidate");
        }

        /// <summary>
        /// A method to get the text of the lock action
        /// </summary>
        /// <returns>Return a localized string</returns>
        internal string GetLockActionText()
        {
            if (!ConfigInfo.LockInfo.IsLocked)
            {
                return GetString("Lock");
            }

            return GetString("Unlock");
        }

        /// <summary>
        /// A method to check if the validate action is enabled
        /// </summary>
        internal bool GetValidateActionEnabled()
        {
            // Validation can only change while the configuration is unlocked.
            return !ConfigInfo.LockInfo.IsLocked;
        }

        /// <summary>
        /// A method to check if the lock action is enabled
        /// </summary>
        internal bool GetLockActionEnabled()
        {
            // Locking is offered only once the configuration is validated.
            return ConfigInfo.ValidationInfo.isValidated;
        }

        /// <summary>
        /// A method to get the localized text of the configuration status
        /// </summary>
        /// <returns>Return a localized string</returns>
        internal string GetConfigStatusText()
        {
            RobScorchConfigStatus configStatus = _controller.Safety.GetConfigStatus();
            return GetString(configStatus.ToString());
        }

        internal string GetConfigurationName()
        {
            return ConfigInfo.CreationInfo.ConfigurationName;
        }

        internal string GetConfigVersion()
        {
            // Major and minor are joined with a dot, e.g. 2 and 5 give "2.5".
            return string.Format("{0}.{1}", ConfigInfo.ConfigVersion.MajorVersion, ConfigInfo.ConfigVersion.MinorVersion);
        }

        internal string GetChecksum()
        {
            return ConfigInfo.Checksum.csum;
        }

        internal string GetCreatedBy()
        {
            return ConfigInfo.CreationInfo.CreatedBy;
        }

        internal string GetCreationDate()
        {
            // The date carries its UTC offset, e.g. 2020-01-02 13:04:05+01:00.
            return ConfigInfo.CreationInfo.CreationDate.ToString("yyyy-MM-dd HH:mm:sszzz");
        }

        internal string GetLockedBy()
        {
            return ConfigInfo.LockInfo.LockedBy;
        }

        internal string GetLockDateString()
        {
            return ConfigInfo.LockInfo.LockDate.ToString("yyyy-MM-dd HH:mm:sszzz");
        }

        internal bool IsLocked()
        {
            return ConfigInfo.LockInfo.IsLocked;
        }

        internal string GetValidatedBy()
        {
            return ConfigInfo.ValidationInfo.validatedBy;
        }

        internal string GetValidationDateString()
        {
            return ConfigInfo.ValidationInfo.validationDate.ToString("yyyy-MM-dd HH:mm:sszzz");
        }

        internal bool IsValidated()
        {
            return ConfigInfo.ValidationInfo.isValidated;
        }

        /// <summary>
        /// The actual position on the joints for the robot if one is selected
        /// </summary>
        internal RobTypeJoint[] JointValues
        {
            get
            {
                if (this.SelectedDriveModule != null)
                {
                    _mechanicalUnit = _controller.Motion.GetMechanicalUnit(this.SelectedDriveModule.Robot.Name);
                }

                RobTypeJoint[] positions;
                _mechanicalUnit.GetJointValues(out positions);
                return positions;
            }
        }

        /// <summary>
        /// Event that fires when the joint value for the robot changes
        /// </summary>
        internal event EventHandler<PositionEventArgs> ActualPositionUpdated
        {
            add
            {
                // Position polling starts only for the first subscriber. Removing the last one
                // stops it.
                if (_actualPositionUpdated == null)
                {
                    ConnectToPositionEvents();
                }
                _actualPositionUpdated += value;
            }

            remove
            {
                _actualPositionUpdated -= value;
                if (_actualPositionUpdated == null)
                {
                    RemovePositionEvents();
                }
            }
        }

        /// <summary>
        /// Event that fires when the supervision status changes
        /// </summary>
        internal event EventHandler<SupervisionStatusEventArgs> SupervisionStatusChanged
        {
            add
            {
                _supervisionStatusChanged += value;
                try
                {
                    // This throws when no drive module is selected; the exception is logged. The
                    // previous status is then reported to the new subscriber straight away.
                    _supervisionStatus = _controller.Safety.GetSafetyViolationStatus(this.SelectedDriveModule.Id - 1, false);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
                FireSupervisionStatusChanged(_supervisionStatus);
            }
            remove
            {
                _supervisionStatusChanged -= value;
            }
        }

        /// <summary>
        /// Event that fires when cyclic brake state changes
        /// </summary>
        internal event EventHandler<CyclicBrakeStateEventArgs> CyclicBrakeStateUpdated
        {
            add
            {
                // CBC polling starts only for the first subscriber. If no mechanical unit can be
                // resolved, no timer is created and the event never fires.
                if (_cyclicBrakeStateUpdated == null)
                {
                    ConnectToCBCEvents();
                }
                _cyclicBrakeStateUpdated += value;
            }

            remove
            {
                _cyclicBrakeStateUpdated -= value;
                if (_cyclicBrakeStateUpdated == null)
                {
                    RemoveCBCEvents();
                }
            }
        }

        private void FireCyclicBrakeStateUpdated(CBCState cbcState)
        {
            if (this._cyclicBrakeStateUpdated != null)
            {
                Log.Msg(Log.Severity.EventInfo, "FireCyclicBrakeStateUpdated", "Fire event!");
                this._cyclicBrakeStateUpdated(this, new CyclicBrakeStateEventArgs(cbcState));
            }
        }

        private void FireSupervisionStatusChanged(SupervisionStatus status)
        {
            if (this._supervisionStatusChanged != null)
            {
                Log.Msg(Log.Severity.EventInfo, "FireSupervisionStatusChanged", "Fire event!");
                this._supervisionStatusChanged(this, new SupervisionStatusEventArgs(status));
            }
        }

        /// <summary>
        /// A method to start the synchronization routine
        /// </summary>
        /// <returns>return an integer that is the result of the start synching</returns>
        internal uint SyncSoftware()
        {
            uint result = _controller.Safety.SyncSoftware(this.SelectedDriveModule.Id - 1);
            FireModelUpdated();
            return result;
        }

        /// <summary>
        /// An object that represents the selected drive module
        /// </summary>
        internal DriveModule SelectedDriveModule
        {
            get
            {
                // select the first if not present
                if (_selectedDriveModule == null)
                {
                    // The first drive module in the configuration is picked once and kept. If the
                    // list is empty this stays null and is looked up again on each call.
                    _selectedDriveModule = this.SafetyConfiguration.DriveModules.FirstOrDefault();
                }
                return _selectedDriveModule;
            }
        }

        /// <summary>
        /// A method to get the synch status text
        /// </summary>
        /// <returns>Return SynchStatus string from the _resources</returns>        
        internal string GetSynchStatusText()
        {
            return GetString("SynchStatus");
        }

        /// <summary>
        /// A method to get the drive id text
        /// </summary>
        /// <returns>Return the DriveId text in format from the _resources</returns>
        internal string GetDriveIdText()
        {
            return string.Format(GetString("DriveId"), this.SelectedDriveModule.Id);
        }

        /// <summary>
        /// A method to get the image of supervsion status is synchronized
        /// </summary>
        /// <returns>Returns a green ball image if supervision status is synchronized, otherwise a yellow ball image</returns>
        internal Image GetSupervisionStatusIsSynchronizedImage()
        {
            try
            {
                if (_imageGreen == null)
                {
                    _imageGreen = CreateBitmapFromManifestResourceStream("Resources", "BulletGreen16.gif");
                }
                if (_imageYellow == null)
                {
                    _imageYellow = CreateBitmapFromManifestResourceStream("Resources", "BulletYellow16.gif");
                }
                return _supervisionStatus.IsSynchronized ? _imageGreen : _imageYellow;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return null;
        }

        /// <summary>
        /// A method to create a bitmap from the manifest resource stream
        /// </summary>
        /// <param name="subfolder">A sub folder</param>
        /// <param name="filename">A filename</param>
        private Bitmap CreateBitmapFromManifestResourceStream(string subfolder, string filename)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The resource name is formed from this type's namespace, the subfolder and the file
            // name, e.g. "<namespace>.Resources.BulletGreen16.gif". A missing resource gives a
            // null stream, and the Bitmap constructor then throws.
            return new Bitmap(assembly.GetManifestResourceStream(string.Format("{0}.{1}.{2}", this.GetType().Namespace, subfolder, filename)));
        }

        /// <summary>
        /// An object that represents the current controller mode
        /// </summary>
        internal ControllerMode ControllerMode
        {
            get
            {
                // This returns the cached mode only when a delegate exists whose invocation list
                // is empty. Otherwise it asks the controller directly.
                if (_modelUpdated != null && _modelUpdated.GetInvocationList().Length < 1)
                {
                    return _controllerMode;
                }
                else
                {
                    return _controller.Mode;
                }
            }
        }

        /// <summary>
        /// A method to check if the sync button enabled or not
        /// </summary>
        internal bool GetSyncButtonEnabled()
        {
            return ControllerMode == ControllerMode.Manual;
        }

        /// <summary>
        /// Gets safety active mode check border and mode switch image enabled state
        /// </summary>
        /// <returns></returns>
        internal bool GetActiveModeEnabled()
        {
            if (IsSafetyModeError())
            {
                return false;
            }
            return this.IsSafetyServicesGranted && this.ControllerMode != ControllerMode.Init;
        }

        /// <summary>
        /// Gets safety active mode check border checked state
        /// </summary>
        /// <returns></returns>
        internal bool GetActiveModeChecked()
        {
            return GetSafetyMode() == RobScorchSafetyMode.Activemode;
        }

        /// <summary>
        /// Gets safety commission mode check border and mode switch image enabled state
        /// </summary>
        /// <returns></returns>
        internal bool GetCommissioningModeEnabled()
        {
            if (IsSafetyModeError())
            {
                return false;
            }
            return this.IsCommissioningModeGranted && this.IsSafetyServicesGranted && ControllerMode != ControllerMode.Init;
        }

        /// <summary>
        /// Gets safety commission mode check border checked state
        /// </summary>
        /// <returns></returns>
        internal bool GetCommissioningModeChecked()
        {
            return GetSafetyMode() == RobScorchSafetyMode.CommissioningMode;
        }

        /// <summary>
        /// Gets safety service mode check border switch image enabled state
        /// </summary>
        /// <returns></returns>
        internal bool GetServiceModeEnabled()
        {
            if (IsSafetyModeError())
            {
                return false;
            }
            return this.IsSafetyServicesGranted && ControllerMode == ControllerMode.Manual;
        }

        /// <summary>
        /// Gets safety service mode check border check state
        /// </summary>
        /// <returns></returns>
        internal bool GetServiceModeChecked()
        {
            return GetSafetyMode() == RobScorchSafetyMode.ServiceMode;
        }

        internal uint CallCyclicBrakeCheckServiceRoutine()
        {
            uint result = 0;

            try
            {
                // If no task can be resolved, NullReference is returned before any RAPID state is
                // changed.
                Task task = GetMotionTask(this.SelectedDriveModule.Robot.Name);

                if (task == null)
                {
                    return ResultCode.NullReference;
                }

                // Check if the main module exist on the tasks path
                // If not create it
                if (!RapidRoutineExists(task, "main"))
                {
                    CreateMainModule();
                }

                RobExecutionType executionType = task.GetExecutionType();
                // A task that is stepping or running has its current routine cancelled first, so
                // the service routine can be called from a reset program pointer.
                if (executionType == RobExecutionType.ForwardStep ||
                    executionType == RobExecutionType.BackwardStep ||
                    task.ExecutionState == ExecutionState.Running)
                {
                    task.CancelRoutine();
                }

                task.ResetProgramPointer();
                result = task.CallServiceRoutineByName(_CBC_ROUTINE_NAME, RobExecutionLevel.None);

                if (result != ResultCode.Ok)
                {
                    // A failed service-routine call aborts the execution level and returns its own
                    // code; RAPID is not started.
                    task.AbortExecutionLevel();
                    return result;
                }

                result = _controller.Rapid.Start();

                if (result != ResultCode.Ok)
                {
                    result = task.AbortExecutionLevel();
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return result;
        }

        private bool RapidRoutineExists(Task task, string routineName)
        {
            // The controller task with the same name as the given task is asked for the routine.
            foreach (Task currentTask in _controller.Rapid.Tasks)
            {
                if (currentTask.Name.Equals(task.Name))
                {
                    return currentTask.RoutineExists(routineName);
                }
            }

            return false;
        }
        /// <summary>
        /// A method to get the motion task for the unit name
        /// </summary>
        /// <param name="unitName">The unit name you want to have the motion task for</param>
        /// <returns>returns a task</returns>
        private Task GetMotionTask(string unitName)
        {
            string taskName = _controller.Motion.GetMechanicalUnit(unitName).Task;
            return _controller.Rapid.GetTask(taskName);
        }

        /// <summary>
        /// A method to create the main module
        /// </summary>
        private void CreateMainModule()
        {
            bool hadMasterShip = false;

            try
            {
                string taskName = GetMotionTaskName();

                if (string.IsNullOrEmpty(taskName))
                {
                    return;
                }

                // Create main module for cyclic brake check
                Task task = _controller.Rapid.GetTask(taskName);

                if (task != null)
                {
                    try
                    {
                        // The module can only be created while the RAPID master is held. If the
                        // request fails or throws, no module is created.
                        hadMasterShip = _controller.Rapid.RequestMaster();
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex);
                    }

                    if (hadMasterShip)
                    {
                        // Create the initialized module in the correct task.
                        task.CreateModule(_CBC_MAINMODULE_NAME + ".SYS", ModuleAttributes.Local);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                throw;
            }
            finally
            {
                // Release master if granted
                if (hadMasterShip)
                {
                    // The master is released in finally so it never stays held after an exception,
                    // and the exception is then rethrown.
                    _controller.Rapid.ReleaseMaster();
                }
            }
        }

        /// <summary>
        /// A method to get the scpecific task name to use
        /// </summary>
        /// <returns>Returns string of the task name</returns>
        private string GetMotionTaskName()
        {
            // The task name is available only after a mechanical unit has been resolved, either by
            // a polling subscription or by JointValues. Otherwise module creation is skipped.
            if (_mechanicalUnit != null)
            {
                return _mechanicalUnit.Task;
            }

            return null;
        }

        /// <summary>
        /// Check if cyclic brake check is configured in any drive module.
        /// </summary>
        /// <returns></returns>
        internal bool IsCBCConfigured()
        {
            if (this.SafetyConfiguration != null && this.SafetyConfiguration.DriveModules != null &&
                this.SafetyConfiguration.DriveModules.Count > 0)
            {
                foreach (DriveModule driveModule in this.SafetyConfiguration.DriveModules)
                {
                    if (driveModule.CyclicBrakeCheck != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Check if soft sync is enabled or not
        /// </summary>
        /// <returns></returns>
        internal bool IsSoftSyncEnabled()
        {
            return this.SafetyConfiguration != null && this.SafetyConfiguration.DriveModules != null &&
                this.SafetyConfiguration.DriveModules.Count > 0 && this.SelectedDriveModule != null &&
                this.SelectedDriveModule.SyncCheck != null && this.SelectedDriveModule.SyncCheck.IsSoftSyncEnabled;
        }

        /// <summary>
        /// A method to get the min expected control error text
        /// </summary>
        /// <returns>Return a string</returns>
        internal string GetMinExpectedControlErrorText()
        {
            return Convert.Convert.ToString(this.SelectedDriveModule.CyclicBrakeCheck.MinExpectedControlError);
        }

        /// <summary>
        /// A method to standstilltolerance of the cyclic brake check
        /// </summary>
        /// <returns>Return a string</returns>
        internal string GetStandstillToleranceCBCText()
        {
            return Convert.Convert.ToString(this.SelectedDriveModule.CyclicBrakeCheck.StandstillTolerance);
        }

        /// <summary>
        /// A method to get testinterval text
        /// </summary>
        /// <returns>Return a string</returns>
        internal string GetTestIntervalText()
        {
            return Convert.Convert.ToString(this.SelectedDriveModule.CyclicBrakeCheck.TestInterval);
        }

        /// <summary>
        /// A method to get prewarningtime text
        /// </summary>
        /// <returns>Return a string</returns>
        internal string GetPreWarningTimeText()
        {
            return this.SelectedDriveModule.CyclicBrakeCheck.PreWarningTime.ToString();
        }

        /// <summary>
        /// A method to get warningOnly text
        /// </summary>
        /// <returns>Return a string</returns>
        internal string GetWarningOnlyText()
        {
            return this.SelectedDriveModule.CyclicBrakeCheck.WarningOnly.ToString();
        }

        /// <summary>
        /// Check for state is motors on or not
        /// </summary>
        /// <returns></returns>
        internal bool IsMotorOnState()
        {
            return _controller.State == ControllerState.MotorOn;
        }

        /// <summary>
        /// Get CBC state by index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        internal CBCState GetCBCState(int index)
        {
            return _controller.Motion.GetCBCState(index);
        }

        /// <summary>
        /// Get cbc hours text
        /// </summary>
        /// <param name="testInterval"></param>
        /// <returns></returns>
        internal string GetCBCHoursText(int testInterval)
        {
            return string.Format(GetString("cbcHours"), testInterval);
        }

        /// <summary>
        /// Get cbc now text
        /// </summary>
        /// <returns></returns>
        internal string GetCbcNowText()
        {
            return GetString("cbcNow");
        }

        /// <summary>
        /// Get image based on CBCTestResult enum value
        /// </summary>
        /// <param name="testResult">CBCTestResult enum value</param>
        /// <returns>Image</returns>
        internal Image GetTestResultImage(CBCTestResult testResult)
        {
            try
            {
                if (_imageGreen == null)
                {
                    _imageGreen = CreateBitmapFromManifestResourceStream("Resources", "BulletGreen16.gif");
                }
                if (_imageYellow == null)
                {
                    _imageYellow = CreateBitmapFromManifestResourceStream("Resources", "BulletYellow16.gif");
                }
                if (_imageRed == null)
                {
                    _imageRed = CreateBitmapFromManifestResourceStream("Resources", "BulletRed16.gif");
                }

                switch (testResult)
                {
                    case CBCTestResult.Ok: return _imageGreen;
                    case CBCTestResult.NotTested: return _imageYellow;
                    case CBCTestResult.Fail:
                    case CBCTestResult.TimeOut:  
                    // Any other value falls through the switch and returns null with no image.
                    case CBCTestResult.Denied: return _imageRed;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            return null;
        }

        /// <summary>
        /// Get image based on CBCStatus enum value
        /// </summary>
        /// <param name="cbcStatus">CBCStatus enum value</param>
        /// <returns>Image</returns>
        internal Image GetStatusImage(CBCStatus cbcStatus)
        {
            try
            {
                if (_imageGreen == null)
                {
                    _imageGreen = CreateBitmapFromManifestResourceStream("Resources", "BulletGreen16.gif");
                }
                if (_imageYellow == null)
                {
                    _imageYellow = CreateBitmapFromManifestResourceStream("Resources", "BulletYellow16.gif");
                }
                if (_imageRed == null)
                {
                    _imageRed = CreateBitmapFromManifestResourceStream("Resources", "BulletRed16.gif");
                }

                switch (cbcStatus)
                {
                    case CBCStatus.Ok: return _imageGreen;
                    case CBCStatus.Warning: return _imageYellow;
                    case CBCStatus.Wait:
                    case CBCStatus.Failed:
                    // Any other value falls through the switch and returns null with no image.
                    case CBCStatus.Stop: return _imageRed;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            return null;
        }

        private Image _imageGreen;
        private Image _imageYellow;
        private Image _imageRed;

        /// <summary>
        /// Get cbc test result string based on CBCTestResult enum value
        /// </summary>
        /// <param name="cbcTestResult">CBCTestResult enum value</param>
        /// <returns>A string</returns>
        internal string GetTestResultText(CBCTestResult cbcTestResult)
        {
            return cbcTestResult.ToString();
        }

        /// <summary>
        /// Get cbc status string based on CBCStatus enum value
        /// </summary>
        /// <param name="cbcStatus">CBCStatus enum value</param>
        /// <returns>A string</returns>
        internal string GetStatusText(CBCStatus cbcStatus)
        {
            return cbcStatus.ToString();
        }

        /// <summary>
        /// An object that represents a state of the safety service is granted or not
        /// </summary>
        internal bool IsSafetyServicesGranted
        {
            get
            {
                try
                {
                    return _controller != null && _controller.UAS.CheckUASGrant("UAS_SAFETY_SERVICES");
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
                return false;
            }
        }

        /// <summary>
        /// An object that represents a state of the safety lock is granted or not
        /// </summary>
        internal bool IsSafetyLockGranted
        {
            get
            {
                try
                {
                    return _controller != null && _controller.UAS.CheckUASGrant("UAS_LOCK_SAFETY_CONFIG");
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }

                return false;
            }
        }

        /// <summary>
        /// An object that represents a state of the commissioning mode is granted or not
        /// </summary>
        internal bool IsCommissioningModeGranted
        {
            get
            {
                try
                {
                    return _controller != null && _controller.UAS.CheckUASGrant("UAS_SAFETY_COMMISSIONING_MODE");
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
                return false;
            }
        }

        /// <summary>
        /// Gets an object that represents the safety mode enum value
        /// </summary>
        /// <returns>Returns RobScorchSafetyMode that is an enum value</returns>
        internal RobScorchSafetyMode GetSafetyMode()
        {
            try
            {
                if (_controller != null)
                {
                    return _controller.Safety.GetSafeyModeStatus();
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            // If the controller is missing or the query throws, the mode falls back to the enum's
            // zero value.
            return 0;
        }

        /// <summary>
        /// A method to get the change to nactive mode text
        /// </summary>
        /// <returns>Returns a string that a question about the change of active mode</returns>
        internal string GetChangeToActiveModeText()
        {
            // The format gets the current mode name first and the target mode name second. An
            // unknown current mode shows as an empty string.
            return string.Format(GetString("ChangeModeQuestion"), RobScorchSafetyModeToString(GetSafetyMode()), RobScorchSafetyModeToString(RobScorchSafetyMode.Activemode));
        }

        /// <summary>
        /// A method to get the change to commissioning mode text.
        /// </summary>
        /// <returns></returns>
        internal string GetChangeToCommissioningModeText()
        {
            return string.Format(GetString("ChangeModeQuestion"), RobScorchSafetyModeToString(GetSafetyMode()), RobScorchSafetyModeToString(RobScorchSafetyMode.CommissioningMode));
        }

        /// <summary>
        /// A method to get the change to service mode text.
        /// </summary>
        /// <returns></returns>
        internal string GetChangeToServiceModeText()
        {
            return string.Format(GetString("ChangeModeQuestion"), RobScorchSafetyModeToString(GetSafetyMode()), RobScorchSafetyModeToString(RobScorchSafetyMode.ServiceMode));
        }

        /// <summary>
        /// A method to convert RobScorchSafetyMode to localized corresponding string
        /// </summary>
        /// <param name="mode">The value</param>
        /// <returns>Return a localized string that corresponding to the value</returns>
        internal string RobScorchSafetyModeToString(RobScorchSafetyMode mode)
        {
            switch (mode)
            {
                case RobScorchSafetyMode.Activemode:
                    return GetString("ActiveMode");

                case RobScorchSafetyMode.CommissioningMode:
                    return GetString("CommissioningMode");

                case RobScorchSafetyMode.ServiceMode:
                    return GetString("ServiceMode");

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A method to check if the configuration is dirty
        /// </summary>
        /// <returns>Returns true if configuration is dirty, otherwise returns false</returns>
        internal bool IsSafetyConfigMismatch()
        {
            try
            {
                RobScorchConfigStatus configStatus = _controller.Safety.GetConfigStatus();
                return configStatus == RobScorchConfigStatus.ConfigMismatch;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                // If the status cannot be read, a mismatch is assumed, so the UI shows the
                // configuration as not matching.
                return true;
            }
        }

        /// <summary>
        /// A method to restart the controller. Used in safety ctrl and cyclic brake check
        /// </summary>
        /// <param name="hw">An object that represent a hardware object</param>
        /// <returns>An ResultCode id of what has happened</returns>
        internal uint RestartController(Hardware.Hardware hw)
        {
            bool ownCfgMaster = false, ownRapidMaster = false;
            try
            {
                if (_controller == null)
                {
                    return ResultCode.NullReference;
                }

                // The configuration and RAPID masters are needed only outside the Initialized
                // state. In Initialized, the restart goes ahead without them.
                if (_controller.State != ControllerState.Initialized)
                {
                    try
                    {
                        ownCfgMaster = _controller.Configuration.RequestMaster();
                        ownRapidMaster = _controller.Rapid.RequestMaster();
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex);
                        this.ReleaseMasterIfGranted(ownCfgMaster, ownRapidMaster);
                        // Every failure path releases any master it got and reports NullReference,
                        // whatever the real cause was.
                        return ResultCode.NullReference;
                    }
                }

                // force restart
                try
                {
                    //Request master before restart controller if controller is not Init state
                    if (_controller.State != ControllerState.Initialized &&
                        (!ownCfgMaster || !ownRapidMaster))
                    {
                        this.ReleaseMasterIfGranted(ownCfgMaster, ownRapidMaster);
                        return ResultCode.NullReference;
                    }

                    uint result = _controller.ResetController(RestartMode.ResetSystemParam);
                    if (result == ResultCode.Ok)
                    {
                        // The hardware is reset only after a successful controller reset. On
                        // success the masters are not released here.
                        hw.Reset();
                        return result;
                    }
                    Log.Msg(Log.Severity.WarnUser, this.GetType().ToString() + "::ResetController::Controller.ResetController :  failed");
                    this.ReleaseMasterIfGranted(ownCfgMaster, ownRapidMaster);
                    return ResultCode.NullReference;

                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    this.ReleaseMasterIfGranted(ownCfgMaster, ownRapidMaster);
                    return ResultCode.NullReference;
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                this.ReleaseMasterIfGranted(ownCfgMaster, ownRapidMaster);
                return ResultCode.NullReference;
            }
        }

        /// <summary>
        /// Method to Release master if granted for configuration or rapid
        /// </summary>
        /// <param name="cfgMaster">Configuration master</param>
        /// <param name="rapidMaster">Rapid master</param>
        private void ReleaseMasterIfGranted(bool cfgMaster, bool rapidMaster)
        {
            try
            {
                if (cfgMaster)
                {
                    _controller.Configuration.ReleaseMaster();
                }

                if (rapidMaster)
                {
                    _controller.Rapid.ReleaseMaster();
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        /// <summary>
        /// A method to check if the configured safety mode is error
        /// </summary>
        /// <returns>Returns true if mode is error, otherwise returns false</returns>
        internal bool IsSafetyModeError()
        {
            return GetSafetyMode() == RobScorchSafetyMode.ErrorMode;
        }

        /// <summary>
        /// Gets an object that represents the last reported controller mode
        /// </summary>
        /// <returns>Returns the last reported ControllerMode</returns>
        internal ControllerMode GetControllerMode()
        {
            return _controllerMode;
        }

        internal int GetModeSwitchCount()
        {
            // -1 marks the value as not yet detected. When neither option is present, it stays -1
            // and detection runs again on every call.
            if (_modeSwitchCount == -1)
            {
                if (_controller.IsOptionPresent("KLMODESWITCH"))
                {
                    _modeSwitchCount = 3;
                }
                else if (_controller.IsOptionPresent("KLMODESWITCH2"))
                {
                    _modeSwitchCount = 2;
                }
            }
            return _modeSwitchCount;
        }

        internal string GetAutomaticModeText()
        {
            return _resources.GetString("Automatic");
        }

        internal string GetManualModeText()
        {
            return _resources.GetString("Manual");
        }

        internal string GetManualFullSpeedText()
        {
            return _resources.GetString("ManualFullSpeed");
        }

        internal bool GetShortcutEnabled(string shortcutName)
        {
            ControllerMode mode = _controller.Mode;
            switch (mode)
            {
                case ControllerMode.Manual:
                    // With a two-position switch, only Automatic can be reached from Manual. With
                    // three positions, ManualFullSpeed can be reached as well.
                    if (GetModeSwitchCount() == 2 && "Automatic" == shortcutName)
                    {
                        return true;
                    }
                    else if (GetModeSwitchCount() == 3)
                    {
                        switch (shortcutName)
                        {
                            case "Automatic":
                                return true;
                            case "ManualFullSpeed":
                                return true;
                        }
                    }
                    break;
                case ControllerMode.AutoChRev:
                case ControllerMode.AutoChUFS:
                    if ("Manual" == shortcutName)
                    {
                        return true;
                    }
                    break;
                case ControllerMode.CmdChRev:
                case ControllerMode.CmdChUFS:
                    switch (shortcutName)
                    {
                        case "Manual":
                            return true;
                    }
                    break;
            }
            return false;
        }

        internal string GetPINShortcutText()
        {
            if (IsOPModeLocked())
            {
                return GetString("Unlock");
            }
            else
            {
                return GetString("Lock");
            }
        }

        internal bool IsKeyLessUnlockOverrideGranted()
        {
            return _controller != null && _controller.UAS != null && _controller.UAS.CheckUserGrant("UAS_KL_MODE_SELECTOR");
        }

        internal bool IsOPModeLocked()
        {
            return _controller.Safety.GetOPModePinCodeLockState() == RobOPModeLockState.PinSet;
        }

        internal bool GetManualFullSpeedShortcutVisible()
        {
            return GetModeSwitchCount() == 3;
        }

        public IOSystem.IOSignal MotorLampSignal
        {
            get
            {
                if (_ioMotorLampSignal == null)
                {
                    _ioMotorLampSignal = _controller.IOSystem.GetSafetySignal(_signalNameMOTLMP);
                }
                return _ioMotorLampSignal;
            }
        }

        public event Handler<double> MotorLampChanged
        {
            add
            {
                // The signal handler is attached only for the first subscriber. A fresh delegate
                // instance is used on removal; it matches because delegate equality compares the
                // target and the method.
                if (_motorLampValueChanged == null || _motorLampValueChanged.GetInvocationList().Length < 1)
                {
                    this.MotorLampSignal.ValueChanged += new Handler<IOSystem.IOSignal, double>(MotorLampSignal_ValueChanged);
                }
                _motorLampValueChanged += value;
                // The current lamp value is pushed right away, so the new subscriber gets a value
                // before the first change occurs; existing subscribers get it too.
                MotorLampSignal_ValueChanged(this.MotorLampSignal, this.MotorLampSignal.Value);
            }

            remove
            {
                _motorLampValueChanged -= value;
                if (_motorLampValueChanged == null || _motorLampValueChanged.GetInvocationList().Length < 1)
                {
                    this.MotorLampSignal.ValueChanged -= new Handler<IOSystem.IOSignal, double>(MotorLampSignal_ValueChanged);
                    _motorLampValueChanged = null;
                }
            }
        }

        void MotorLampSignal_ValueChanged(IOSystem.IOSignal sender, double value)
        {
            // The signal's current Value is forwarded rather than the value argument.
            if (_motorLampValueChanged != null) _motorLampValueChanged(sender.Value);
        }

        internal bool SetOPMode(string controllerMode)
        {
            return (_controller.Safety.SetOPMode(controllerMode)) == ResultCode.Ok;
        }

        internal bool SetMotorsOnStateUsingKeyLess()
        {
            return _controller.Safety.SetMotorsOnStateUsingKeyLess() == ResultCode.Ok;
        }

        internal bool SetUnlockOPModePinCode(uint pin)
        {
            return _controller.Safety.SetUnlockOPModePinCode(pin) == ResultCode.Ok;

        }

        internal bool SetLockOPModePinCode(uint pin)
        {
            return (_controller.Safety.SetLockOPModePinCode(pin)) == ResultCode.Ok;
        }

        public delegate void GuiDelegate();
    }
}
