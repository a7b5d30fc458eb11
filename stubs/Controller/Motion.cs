// Stand-in for the controller's motion domain (DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion):
// the mechanical units with their joint values and each drive module's cyclic brake check state,
// from the settings file.
namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    public enum CBCTestResult
    {
        Ok,
        NotTested,
        Fail,
        TimeOut,
        Denied,
    }

    public enum CBCStatus
    {
        Ok,
        Warning,
        Wait,
        Failed,
        Stop,
    }

    /// <summary>A snapshot of a drive module's cyclic brake check state.</summary>
    public class CBCState
    {
        /// <summary>Gets the hours to the next check.</summary>
        public int NextCBC { get; internal set; }

        public CBCTestResult TestResult { get; internal set; }

        public CBCStatus Status { get; internal set; }

        /// <summary>Gets the hours between two checks.</summary>
        internal int Interval { get; set; }
    }

    /// <summary>A joint value in degrees.</summary>
    public struct RobTypeJoint
    {
        public double Value;
    }

    /// <summary>A mechanical unit and the RAPID task that moves it.</summary>
    public class MechanicalUnit
    {
        private readonly RobTypeJoint[] _joints;

        internal MechanicalUnit(XElement unit)
        {
            Name = (string)unit.Attribute("name");
            Task = (string)unit.Attribute("task");
            _joints = Controller.Words(unit.Attribute("joints"))
                .Select(v => new RobTypeJoint { Value = double.Parse(v, CultureInfo.InvariantCulture) }).ToArray();
        }

        internal string Name { get; private set; }

        /// <summary>Gets the name of the unit's motion task.</summary>
        public string Task { get; private set; }

        public uint GetJointValues(out RobTypeJoint[] joints)
        {
            joints = (RobTypeJoint[])_joints.Clone();
            return ResultCode.Ok;
        }
    }

    /// <summary>The motion domain of the controller.</summary>
    public class MotionDomain
    {
        private readonly List<MechanicalUnit> _units;

        /// <summary>Per drive module: its brake check state, or null without a brake check.</summary>
        private readonly List<CBCState> _brakeChecks;

        internal MotionDomain(XElement root)
        {
            _units = root.Elements("MechanicalUnit").Select(u => new MechanicalUnit(u)).ToList();
            _brakeChecks = root.Elements("DriveModule").Select(d => d.Element("BrakeCheck")).Select(b => b == null ? null : new CBCState
            {
                Interval = (int)b.Attribute("interval"),
                NextCBC = (int)b.Attribute("next"),
                TestResult = Controller.Parse<CBCTestResult>(b.Attribute("result")),
                Status = Controller.Parse<CBCStatus>(b.Attribute("status")),
            }).ToList();
        }

        internal IEnumerable<MechanicalUnit> Units
        {
            get { return _units; }
        }

        /// <summary>Gets the named unit, or null.</summary>
        public MechanicalUnit GetMechanicalUnit(string name)
        {
            return _units.FirstOrDefault(u => u.Name == name);
        }

        /// <summary>Gets a drive module's brake check state, or null when it has none.</summary>
        public CBCState GetCBCState(int index)
        {
            CBCState state = index >= 0 && index < _brakeChecks.Count ? _brakeChecks[index] : null;
            return state == null ? null : new CBCState { NextCBC = state.NextCBC, TestResult = state.TestResult, Status = state.Status };
        }

        /// <summary>Runs the brake check: each check passes and the next one is a full interval away.</summary>
        internal void RunBrakeCheck()
        {
            foreach (CBCState check in _brakeChecks.Where(c => c != null))
            {
                check.NextCBC = check.Interval;
                check.TestResult = CBCTestResult.Ok;
                check.Status = CBCStatus.Ok;
            }
        }
    }
}
