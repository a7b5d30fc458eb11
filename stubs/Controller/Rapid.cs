// Stand-in for the controller's RAPID domain (DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid): one
// task per mechanical unit's motion task, empty until a module is created in it (a new module holds
// the routine main), RAPID mastership, and the system service routine CyclicBrakeCheck, which runs
// the brake check when RAPID is started; it can be called only in a task that has a main routine.
namespace DRAVEVIO.Robotics.Paint.Controller.IRC5.Rapid
{
    using System.Collections.Generic;
    using System.Linq;

    using DRAVEVIO.Robotics.Paint.Controller.IRC5.Motion;
    using DRAVEVIO.Robotics.Paint.Logging;

    public enum RobExecutionType
    {
        Continuous,
        ForwardStep,
        BackwardStep,
    }

    public enum ExecutionState
    {
        Stopped,
        Running,
    }

    public enum RobExecutionLevel
    {
        None,
    }

    public enum ModuleAttributes
    {
        Local,
    }

    /// <summary>A RAPID task.</summary>
    public class Task
    {
        private const string BrakeCheckRoutine = "CyclicBrakeCheck";

        private readonly MotionDomain _motion;

        private readonly HashSet<string> _routines = new HashSet<string>();

        /// <summary>The service routine called and waiting for RAPID to start, or null.</summary>
        private string _calledRoutine;

        internal Task(string name, MotionDomain motion)
        {
            Name = name;
            _motion = motion;
        }

        public string Name { get; private set; }

        public ExecutionState ExecutionState { get; private set; }

        public RobExecutionType GetExecutionType()
        {
            return RobExecutionType.Continuous;
        }

        public void CancelRoutine()
        {
            _calledRoutine = null;
            ExecutionState = ExecutionState.Stopped;
        }

        public void ResetProgramPointer()
        {
        }

        /// <summary>Calls a system service routine; only CyclicBrakeCheck is known.</summary>
        public uint CallServiceRoutineByName(string name, RobExecutionLevel level)
        {
            if (name != BrakeCheckRoutine)
            {
                return ResultCode.InvalidArgument;
            }

            if (!RoutineExists("main"))
            {
                return ResultCode.IllegalState;
            }

            _calledRoutine = name;
            return ResultCode.Ok;
        }

        /// <summary>Leaves the called service routine.</summary>
        public uint AbortExecutionLevel()
        {
            if (_calledRoutine == null)
            {
                return ResultCode.IllegalState;
            }

            _calledRoutine = null;
            return ResultCode.Ok;
        }

        public bool RoutineExists(string name)
        {
            return _routines.Contains(name);
        }

        public void CreateModule(string name, ModuleAttributes attributes)
        {
            _routines.Add("main");
            Log.Msg(Log.Severity.WarnUser, "RAPID module " + name + " created in " + Name);
        }

        /// <summary>Runs the called service routine to its end.</summary>
        internal void Run()
        {
            if (_calledRoutine == BrakeCheckRoutine)
            {
                Log.Msg(Log.Severity.WarnUser, BrakeCheckRoutine + " executed in " + Name);
                _motion.RunBrakeCheck();
            }

            _calledRoutine = null;
        }
    }

    /// <summary>The RAPID domain of the controller.</summary>
    public class RapidDomain : Mastership
    {
        internal RapidDomain(MotionDomain motion)
            : base("RAPID")
        {
            Tasks = motion.Units.Select(u => u.Task).Where(t => !string.IsNullOrEmpty(t)).Distinct()
                .Select(t => new Task(t, motion)).ToArray();
        }

        public Task[] Tasks { get; private set; }

        /// <summary>Gets the named task, or null.</summary>
        public Task GetTask(string name)
        {
            return Tasks.FirstOrDefault(t => t.Name == name);
        }

        /// <summary>Starts RAPID: each task runs its called service routine.</summary>
        public uint Start()
        {
            foreach (Task task in Tasks)
            {
                task.Run();
            }

            return ResultCode.Ok;
        }
    }
}
