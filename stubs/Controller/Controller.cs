// Stand-in for the robot controller (DRAVEVIO.Robotics.Paint.Controller.IRC5): a plain state holder
// that starts from a settings file (stubs/Controller.xml) and raises the events the screens listen to.
namespace DRAVEVIO.Robotics.Paint.Controller.IRC5
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using DRAVEVIO.Robotics.Paint.Logging;

    using ConfigurationDomain = DRAVEVIO.Robotics.Paint.Controller.IRC5.Configuration.ConfigurationDomain;
    using MotionDomain = DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion.MotionDomain;
    using RapidDomain = DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid.RapidDomain;
    using SafetyDomain = DRAVEVIO.Robotics.Paint.Controller.IRC5.Safety.SafetyDomain;

    /// <summary>Operating mode of the controller.</summary>
    public enum ControllerMode
    {
        Init,
        Automatic,
        Manual,
        ManualFullSpeed,
        AutoChRev,
        AutoChUFS,
        CmdChRev,
        CmdChUFS,
    }

    /// <summary>State of the controller; restrictions combine states with |.</summary>
    [Flags]
    public enum ControllerState
    {
        Initialized = 1,
        MotorOff = 2,
        MotorOn = 4,
        Motoron = MotorOn,
        Motor_On = MotorOn,
        Guardstop = 64,
    }

    /// <summary>How the controller restarts.</summary>
    public enum RestartMode
    {
        ResetSystemParam,
    }

    /// <summary>A condition the controller asks for when its mode changes.</summary>
    public class AutoConditionRequest
    {
    }

    /// <summary>Result codes of the controller calls.</summary>
    public static class ResultCode
    {
        public const uint Ok = 0;
        public const uint UnitNotSynched = 0xC0048401;
        public const uint NullReference = 0xC0040005;
        public const uint InvalidArgument = 0xC0040006;
        public const uint AccessDenied = 0xC0040007;
        public const uint IllegalState = 0xC0040008;
    }

    /// <summary>The controller.</summary>
    public class Controller
    {
        private readonly string _internalFolder;
        private readonly string[] _options;
        private ControllerMode _mode;
        private ControllerState _state;

        /// <summary>Starts the controller from a settings file.</summary>
        public Controller(string settingsFile)
        {
            XElement root = XDocument.Load(settingsFile).Root;
            _internalFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(settingsFile)), (string)root.Attribute("internal"));
            _options = Words(root.Attribute("options"));
            _mode = Parse<ControllerMode>(root.Attribute("mode"));
            _state = Parse<ControllerState>(root.Attribute("state"));
            FileSystem = new FileSystem();
            UAS = new UAS(root.Element("User"));
            IOSystem = new IOSystem();
            IOSystem.GetSafetySignal("MOTLMP").Value = _state == ControllerState.MotorOn ? 1 : 0;
            Motion = new MotionDomain(root);
            Rapid = new RapidDomain(Motion);
            Safety = new SafetyDomain(this, root);
            Configuration = new ConfigurationDomain();
        }

        /// <summary>Raised when the operating mode changes.</summary>
        public event Handler<Controller, ControllerMode, AutoConditionRequest[]> ModeChanged;

        /// <summary>Raised when the state changes; the pendant's restrictions follow it.</summary>
        internal event Handler StateChanged;

        public FileSystem FileSystem { get; private set; }

        public SafetyDomain Safety { get; private set; }

        public MotionDomain Motion { get; private set; }

        public RapidDomain Rapid { get; private set; }

        public UAS UAS { get; private set; }

        public IOSystem IOSystem { get; private set; }

        public ConfigurationDomain Configuration { get; private set; }

        public ControllerMode Mode
        {
            get
            {
                return _mode;
            }

            internal set
            {
                _mode = value;
                ModeChanged?.Invoke(this, value, new AutoConditionRequest[0]);
            }
        }

        public ControllerState State
        {
            get
            {
                return _state;
            }

            internal set
            {
                _state = value;
                StateChanged?.Invoke();
            }
        }

        /// <summary>Replaces %INTERNAL% with the folder that stands for the controller's internal disk.</summary>
        public string TranslatePath(string path)
        {
            return path.Replace("%INTERNAL%", _internalFolder);
        }

        public bool IsOptionPresent(string name)
        {
            return _options.Contains(name);
        }

        /// <summary>Restarts the controller: the masters are freed and the safety configuration is loaded again.</summary>
        public uint ResetController(RestartMode mode)
        {
            Log.Msg(Log.Severity.WarnUser, "Controller restarted (" + mode + ")");
            Configuration.ReleaseMaster();
            Rapid.ReleaseMaster();
            Safety.ConfigurationLoaded();
            return ResultCode.Ok;
        }

        internal static string[] Words(XAttribute attribute)
        {
            return ((string)attribute ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal static T Parse<T>(XAttribute attribute)
        {
            return (T)Enum.Parse(typeof(T), (string)attribute);
        }
    }

    /// <summary>The controller's file system.</summary>
    public class FileSystem
    {
        public FileServices FileServices { get; } = new FileServices();
    }

    /// <summary>File access on translated paths.</summary>
    public class FileServices
    {
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public Stream Get(string path)
        {
            return File.OpenRead(path);
        }
    }

    /// <summary>User authorisation: the current user and the grants from the settings.</summary>
    public class UAS
    {
        private readonly string[] _grants;

        internal UAS(XElement user)
        {
            CurrentUser = new UASUser((string)user.Attribute("name"));
            _grants = Controller.Words(user.Attribute("grants"));
        }

        public UASUser CurrentUser { get; private set; }

        public bool CheckUASGrant(string grant)
        {
            return _grants.Contains(grant);
        }

        /// <summary>Same grants as CheckUASGrant: the stand-in has one user.</summary>
        public bool CheckUserGrant(string grant)
        {
            return CheckUASGrant(grant);
        }
    }

    /// <summary>A logged-in user.</summary>
    public class UASUser
    {
        internal UASUser(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>The I/O system with its safety signals.</summary>
    public class IOSystem
    {
        private readonly Dictionary<string, IOSignal> _signals = new Dictionary<string, IOSignal>();

        public IOSignal GetSafetySignal(string name)
        {
            IOSignal signal;
            if (!_signals.TryGetValue(name, out signal))
            {
                signal = new IOSignal();
                _signals.Add(name, signal);
            }

            return signal;
        }

        /// <summary>A signal; a change of its value raises ValueChanged.</summary>
        public class IOSignal
        {
            private double _value;

            public event Handler<IOSignal, double> ValueChanged;

            public double Value
            {
                get
                {
                    return _value;
                }

                internal set
                {
                    if (_value != value)
                    {
                        _value = value;
                        ValueChanged?.Invoke(this, value);
                    }
                }
            }
        }
    }

    /// <summary>Mastership of a controller domain: one holder at a time, freed by a restart.</summary>
    public class Mastership
    {
        private readonly string _domain;
        private bool _held;

        internal Mastership(string domain)
        {
            _domain = domain;
        }

        /// <summary>Gives the mastership unless it is already held.</summary>
        public bool RequestMaster()
        {
            if (_held)
            {
                return false;
            }

            _held = true;
            Log.Msg(Log.Severity.WarnUser, _domain + " master granted");
            return true;
        }

        public void ReleaseMaster()
        {
            _held = false;
        }
    }
}
