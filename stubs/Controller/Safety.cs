// Stand-in for the controller's safety domain (DRAVEVIO.Robotics.Paint.Controller.IRC5.Safety):
// safety mode, configuration info with validation and lock, axis synchronisation, operating mode
// PIN lock and keyless mode switch, starting from the settings file.
namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Safety
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>Mode of the safety controller.</summary>
    public enum RobScorchSafetyMode
    {
        Activemode = 1,
        Active = Activemode,
        CommissioningMode = 2,
        Commissioning = CommissioningMode,
        ServiceMode = 3,
        Service = ServiceMode,
        ErrorMode = 4,
    }

    /// <summary>Status of the safety configuration; each name is a string id.</summary>
    public enum RobScorchConfigStatus
    {
        ConfigOk,
        ConfigMismatch,
    }

    /// <summary>PIN lock state of the operating mode.</summary>
    public enum RobOPModeLockState
    {
        OPMODE_CODE_UNLOCKED,
        OPMODE_CODE_LOCKED,
        PinSet = OPMODE_CODE_LOCKED,
    }

    /// <summary>Supervision status of a drive module.</summary>
    public struct SupervisionStatus
    {
        public bool IsSynchronized;
    }

    public struct RobScorchValidationInfo
    {
        public bool isValidated;
        public string validatedBy;
        public DateTime validationDate;
    }

    public struct RobScorchLockInfo
    {
        public bool IsLocked;
        public string LockedBy;
        public DateTime LockDate;
    }

    public struct RobScorchCreationInfo
    {
        public string ConfigurationName;
        public string CreatedBy;
        public DateTime CreationDate;
    }

    public struct RobScorchConfigVersion
    {
        public int MajorVersion;
        public int MinorVersion;
    }

    public struct RobScorchChecksum
    {
        public string csum;
    }

    /// <summary>A snapshot of the safety configuration's info.</summary>
    public class RobScorchConfigInfo
    {
        public RobScorchValidationInfo ValidationInfo;
        public RobScorchLockInfo LockInfo;
        public RobScorchCreationInfo CreationInfo;
        public RobScorchConfigVersion ConfigVersion;
        public RobScorchChecksum Checksum;

        internal RobScorchConfigInfo Copy()
        {
            return (RobScorchConfigInfo)MemberwiseClone();
        }
    }

    /// <summary>The safety domain of the controller.</summary>
    public class SafetyDomain
    {
        /// <summary>The code SyncSoftware returns once a drive module is synchronised.</summary>
        private const uint SyncDone = 0x00048000;

        private readonly Controller _controller;
        private readonly RobScorchConfigInfo _info = new RobScorchConfigInfo();
        private readonly List<bool> _synchronized;
        private RobScorchSafetyMode _mode;
        private RobScorchConfigStatus _configStatus;
        private RobOPModeLockState _lockState = RobOPModeLockState.OPMODE_CODE_UNLOCKED;
        private uint _pin;

        internal SafetyDomain(Controller controller, XElement root)
        {
            _controller = controller;
            XElement safety = root.Element("Safety");
            _mode = Controller.Parse<RobScorchSafetyMode>(safety.Attribute("mode"));
            _configStatus = Controller.Parse<RobScorchConfigStatus>(safety.Attribute("configStatus"));
            XElement info = safety.Element("ConfigInfo");
            string[] version = ((string)info.Attribute("version")).Split('.');
            _info.CreationInfo.ConfigurationName = (string)info.Attribute("name");
            _info.CreationInfo.CreatedBy = (string)info.Attribute("createdBy");
            _info.CreationInfo.CreationDate = (DateTime)info.Attribute("created");
            _info.ConfigVersion.MajorVersion = int.Parse(version[0]);
            _info.ConfigVersion.MinorVersion = int.Parse(version[1]);
            _info.Checksum.csum = (string)info.Attribute("checksum");
            _synchronized = root.Elements("DriveModule").Select(d => (bool)d.Attribute("synchronized")).ToList();
        }

        public event Handler<Controller, RobScorchSafetyMode> SafetyModeStatusChanged;

        public event Handler<Controller, RobOPModeLockState> OPModePinCodeLockStateChanged;

        public RobScorchConfigInfo GetSafetyConfigurationInfo()
        {
            return _info.Copy();
        }

        public RobScorchConfigStatus GetConfigStatus()
        {
            return _configStatus;
        }

        public RobScorchSafetyMode GetSafeyModeStatus()
        {
            return _mode;
        }

        public uint SetSafetyMode(RobScorchSafetyMode mode)
        {
            _mode = mode;
            SafetyModeStatusChanged?.Invoke(_controller, mode);
            return ResultCode.Ok;
        }

        public uint SetSafetyConfigurationValidated(string user)
        {
            _info.ValidationInfo = new RobScorchValidationInfo { isValidated = true, validatedBy = user, validationDate = DateTime.Now };
            return ResultCode.Ok;
        }

        public uint SetSafetyConfigurationNotValidated()
        {
            _info.ValidationInfo = new RobScorchValidationInfo();
            return ResultCode.Ok;
        }

        public uint SetSafetyConfigurationLocked(string user)
        {
            _info.LockInfo = new RobScorchLockInfo { IsLocked = true, LockedBy = user, LockDate = DateTime.Now };
            return ResultCode.Ok;
        }

        public uint SetSafetyConfigurationUnLocked()
        {
            _info.LockInfo = new RobScorchLockInfo();
            return ResultCode.Ok;
        }

        public SupervisionStatus GetSafetyViolationStatus(int index, bool reset)
        {
            return new SupervisionStatus { IsSynchronized = index >= 0 && index < _synchronized.Count && _synchronized[index] };
        }

        public uint SyncSoftware(int index)
        {
            if (index < 0 || index >= _synchronized.Count)
            {
                return ResultCode.InvalidArgument;
            }

            _synchronized[index] = true;
            return SyncDone;
        }

        public RobOPModeLockState GetOPModePinCodeLockState()
        {
            return _lockState;
        }

        /// <summary>Changes the operating mode to the named one, unless the mode is PIN-locked.</summary>
        public uint SetOPMode(string mode)
        {
            ControllerMode value;
            if (_lockState == RobOPModeLockState.PinSet)
            {
                return ResultCode.AccessDenied;
            }

            if (!Enum.TryParse(mode, out value))
            {
                return ResultCode.InvalidArgument;
            }

            _controller.Mode = value;
            return ResultCode.Ok;
        }

        public uint SetMotorsOnStateUsingKeyLess()
        {
            _controller.State = ControllerState.MotorOn;
            _controller.IOSystem.GetSafetySignal("MOTLMP").Value = 1;
            return ResultCode.Ok;
        }

        public uint SetLockOPModePinCode(uint pin)
        {
            if (_lockState == RobOPModeLockState.PinSet)
            {
                return ResultCode.IllegalState;
            }

            _pin = pin;
            return SetLockState(RobOPModeLockState.PinSet);
        }

        /// <summary>Unlocks with the PIN that locked, or with any PIN for a user granted the override.</summary>
        public uint SetUnlockOPModePinCode(uint pin)
        {
            if (_lockState != RobOPModeLockState.PinSet)
            {
                return ResultCode.IllegalState;
            }

            if (pin != _pin && !_controller.UAS.CheckUserGrant("UAS_KL_MODE_SELECTOR"))
            {
                return ResultCode.AccessDenied;
            }

            return SetLockState(RobOPModeLockState.OPMODE_CODE_UNLOCKED);
        }

        /// <summary>A restart loads the configuration that is on the controller, so a mismatch is gone.</summary>
        internal void ConfigurationLoaded()
        {
            _configStatus = RobScorchConfigStatus.ConfigOk;
        }

        private uint SetLockState(RobOPModeLockState state)
        {
            _lockState = state;
            OPModePinCodeLockStateChanged?.Invoke(_controller, state);
            return ResultCode.Ok;
        }
    }
}
