// Stand-in for the robot controller API: the one simulated controller that every handle
// (Controller, Jogging, MechUnit, Rapid, Cfg, IOSystem) reads and writes. It is built from
// SimSettings on first use and built again whenever SimSettings.Reloaded fires. Every event is
// raised synchronously on the calling thread before the write returns; nothing is raised while
// the lock is held. Not part of the API: internal, in a namespace the project never imports.
using System;
using System.Collections.Generic;
using System.Globalization;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using OpMode = DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType;
using CtrlState = DRAVEVIO.Robotics.Dcl.Controller.StateType;
using LockState = DRAVEVIO.Robotics.Dcl.Controller.OperatingModeLockStateType;

namespace DRAVEVIO.Robotics.Simulation
{
    /// <summary>Error codes the simulated controller uses besides the public error enums.</summary>
    internal static class SimError
    {
        public const int UserStepNotAvailable = -1073437691;      // 0xC004A405
        public const int AccessDenied = -1073445867;              // 0xC0048415
        public const int MasterError = -1073445859;               // 0xC004841D
        public const int ParamNameInvalid = -1073437689;          // 0xC004A407: unknown unit, task, tool, signal
        public const int ValueNotAllowed = unchecked((int)0xC004A403); // e.g. a motion mode the unit lacks
        public const int RestrictedInAuto = -2146233079;          // 0x80131509
        public const int TaskSelDisable = -1073445852;            // 0xC0048424
        public const int TaskSelSync = -1073445857;               // 0xC004841F
        public const int TaskSelMovement = -1073445846;           // 0xC004842A
        public const int FaultyPin = unchecked((int)0xC004AB13);  // low word 43795
        public const int ModeLocked = unchecked((int)0xC004F001); // low word >= 0xF000: "error code" text
        public const int StateNotAllowed = unchecked((int)0xC004F002);

        public static GeneralException Make(int code, string message)
        {
            return new GeneralException(code, message);
        }
    }

    internal sealed class SimUnit
    {
        public MechUnitInfo Info;
        public string Task;
        public MotionModeType[] ValidModes;
        public MotionModeType Mode;
        public CoordinateSystemType Coord;
        public string Tool = string.Empty, Wobj = string.Empty;
        public bool Supervision = true;
        public double UserAxis = 0.0005, UserLinear = 0.0005, UserReorient = 0.002;
        public MechUnit Sender;   // the sender of Jogging.ActiveMechUnitDataChanged

        public string Name { get { return Info.Name; } }

        public bool IsRobot
        {
            get
            {
                MechanicalUnitType t = Info.Type;
                return t == MechanicalUnitType.Robot || t == MechanicalUnitType.TcpRobot || t == MechanicalUnitType.TRACK_MOTION;
            }
        }
    }

    internal sealed class SimTask
    {
        public string Name;
        public TaskType Type;
        public bool Selected, Fixed, Sync;
    }

    internal sealed class SimData
    {
        public string Task, Name;
        public bool IsTool, BuiltIn, Local, Invalid;
    }

    internal static class Sim
    {
        internal static readonly object Gate = new object();

        // Client handles: each receives the events of the shared state until it is disposed.
        internal static readonly List<Dcl.Controller> Controllers = new List<Dcl.Controller>();
        internal static readonly List<Dcl.Jogging> Joggings = new List<Dcl.Jogging>();
        internal static readonly List<MechUnit> MechUnits = new List<MechUnit>();
        internal static readonly List<Dcl.Rapid.Rapid> Rapids = new List<Dcl.Rapid.Rapid>();

        // State (rebuilt by Load).
        internal static List<SimUnit> Units;
        internal static SimUnit Active;
        internal static List<SimTask> Tasks;
        internal static List<SimData> Data;
        internal static List<string> CoordGroup;
        internal static HashSet<string> Singular;   // units that stand at a singular point
        internal static HashSet<string> Options, Rights;
        internal static HashSet<MastershipResource> HeldElsewhere;
        internal static Dictionary<MastershipResource, int> Held;
        internal static bool SoftSafety, Joystick, RestrictCycleInAuto, TaskChangeAllowed;
        internal static DevicePlatform Platform;
        internal static string HoldToRun;
        internal static OpMode Mode;
        internal static CtrlState State;
        internal static LockState Lock;
        internal static uint Pin;
        internal static int Speed, JogSpeed;
        internal static IncrementalModeType Increment;
        internal static ExecutionCycle Cycle;
        internal static ExecutionMode StepMode;
        internal static ExecutionStatus Execution;
        internal static int MotorButton, EnableSwitch;   // signals VP_MOTOPB and VP_ENABLE

        static Sim()
        {
            SimSettings.Get("state", null);   // the first read loads the file before we listen
            SimSettings.Reloaded += delegate { Load(); };
            Load();
        }

        #region Loading
        private static T Parse<T>(string text, T fallback) where T : struct
        {
            T value;
            return !string.IsNullOrEmpty(text) && Enum.TryParse(text.Trim(), true, out value) ? value : fallback;
        }

        private static bool Bool(string key, bool fallback)
        {
            string v = SimSettings.Get(key, string.Empty).Trim().ToLowerInvariant();
            if (v == "true" || v == "yes" || v == "on" || v == "1" || v == "active") return true;
            if (v == "false" || v == "no" || v == "off" || v == "0" || v == "inactive") return false;
            return fallback;
        }

        private static int Int(string key, int fallback, int min, int max)
        {
            int v;
            if (!int.TryParse(SimSettings.Get(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                return fallback;
            return Math.Max(min, Math.Min(max, v));
        }

        private static bool HasFlag(string[] fields, int from, string flag)
        {
            for (int i = from; i < fields.Length; i++)
                if (string.Equals(fields[i], flag, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        private static void Load()
        {
            lock (Gate)
            {
                Platform = string.Equals(SimSettings.Get("platform", "SxTPU3"), "SxTPU3", StringComparison.OrdinalIgnoreCase)
                    ? DevicePlatform.SxTPU3 : default(DevicePlatform);
                State = Parse(SimSettings.Get("state", null), CtrlState.MotorsOff);
                Mode = Parse(SimSettings.Get("mode", null), OpMode.Manual);
                Lock = Parse(SimSettings.Get("modelock", null), LockState.Unlocked);
                uint pin;
                Pin = uint.TryParse(SimSettings.Get("modelockpin", "1234"), out pin) ? pin : 1234u;
                SoftSafety = Bool("softsafety", false);
                Joystick = Bool("joystick", true);
                RestrictCycleInAuto = Bool("restrictcycleinauto", false);
                TaskChangeAllowed = Bool("taskchange", true);
                HoldToRun = SimSettings.Get("holdtorun", string.Empty);
                Speed = Int("speed", 100, 0, 100);
                JogSpeed = Int("jogspeed", 100, 0, 100);
                Increment = Parse(SimSettings.Get("increment", null), IncrementalModeType.None);
                Cycle = Parse(SimSettings.Get("cycle", null), ExecutionCycle.CONTINUOUS);
                StepMode = Parse(SimSettings.Get("stepmode", null), ExecutionMode.StepIn);
                Execution = Parse(SimSettings.Get("execution", null), ExecutionStatus.Stopped);

                Options = new HashSet<string>(SimSettings.GetList("options"), StringComparer.OrdinalIgnoreCase);
                Rights = new HashSet<string>(SimSettings.GetList("rights"), StringComparer.OrdinalIgnoreCase);
                HeldElsewhere = new HashSet<MastershipResource>();
                foreach (string r in SimSettings.GetList("masterheld"))
                    HeldElsewhere.Add(Parse(r, MastershipResource.Edit));
                Held = new Dictionary<MastershipResource, int>();
                CoordGroup = new List<string>(SimSettings.GetList("coordinated"));
                Singular = new HashSet<string>(SimSettings.GetList("singular"), StringComparer.OrdinalIgnoreCase);

                Tasks = new List<SimTask>();
                foreach (string[] f in SimSettings.GetAll("task"))
                {
                    if (f.Length == 0) continue;
                    Tasks.Add(new SimTask
                    {
                        Name = f[0],
                        Type = Parse(f.Length > 1 ? f[1] : null, TaskType.Normal),
                        Selected = f.Length <= 2 || string.Equals(f[2], "true", StringComparison.OrdinalIgnoreCase),
                        Fixed = HasFlag(f, 3, "fixed"),
                        Sync = HasFlag(f, 3, "sync"),
                    });
                }

                Data = new List<SimData>();
                foreach (string kind in new[] { "tool", "wobj" })
                    foreach (string[] f in SimSettings.GetAll(kind))
                    {
                        if (f.Length < 2) continue;
                        Data.Add(new SimData
                        {
                            Task = f[0], Name = f[1], IsTool = kind == "tool",
                            BuiltIn = HasFlag(f, 2, "builtin"), Local = HasFlag(f, 2, "local"), Invalid = HasFlag(f, 2, "invalid"),
                        });
                    }

                Units = new List<SimUnit>();
                foreach (string[] f in SimSettings.GetAll("unit"))
                {
                    if (f.Length == 0) continue;
                    MechanicalUnitType type = Parse(f.Length > 1 ? f[1] : null, MechanicalUnitType.Robot);
                    int axes;
                    if (f.Length < 3 || !int.TryParse(f[2], out axes) || axes < 1)
                        axes = type == MechanicalUnitType.Robot || type == MechanicalUnitType.TcpRobot ? 6 : 1;
                    SimUnit u = new SimUnit { Info = new MechUnitInfo(f[0], "sim:/mechunits/" + f[0], type, axes) };
                    u.Task = f.Length > 3 ? f[3] : (Tasks.Count > 0 ? Tasks[0].Name : string.Empty);
                    u.ValidModes = ValidModes(u.IsRobot, axes);
                    u.Mode = u.ValidModes[0];
                    u.Coord = u.IsRobot || CoordGroup.Contains(u.Name) ? CoordinateSystemType.WorkObject : CoordinateSystemType.Base;
                    u.Tool = FirstData(u.Task, true);
                    u.Wobj = FirstData(u.Task, false);
                    u.Sender = new MechUnit(u.Info, false);
                    Units.Add(u);
                }
                Active = Units.Count > 0 ? Units[0] : null;

                MotorButton = State == CtrlState.MotorsOn ? 1 : 0;
                EnableSwitch = State == CtrlState.MotorsOn || Mode == OpMode.Automatic ? 1 : 0;
            }
        }

        /// <summary>Robots jog linear, reorient and axes 1-3, 4-6 (7-axis: also 7-9 and the arm
        /// mode); external units jog their axes in groups of three.</summary>
        private static MotionModeType[] ValidModes(bool robot, int axes)
        {
            List<MotionModeType> modes = new List<MotionModeType>();
            if (robot)
            {
                modes.Add(MotionModeType.Linear);
                modes.Add(MotionModeType.Reorient);
            }
            modes.Add(MotionModeType.Axis123);
            if (axes > 3) modes.Add(MotionModeType.Axis456);
            if (axes > 6) modes.Add(MotionModeType.Axis789);
            if (robot && axes > 6) modes.Add(MotionModeType.ArmLinear);
            return modes.ToArray();
        }

        private static string FirstData(string task, bool tool)
        {
            foreach (SimData d in Data)
                if (d.IsTool == tool && d.Task == task)
                    return d.Name;
            return string.Empty;
        }
        #endregion

        #region Lookups
        internal static T[] Live<T>(List<T> handles)
        {
            lock (Gate) return handles.ToArray();
        }

        internal static void Register<T>(List<T> handles, T handle)
        {
            lock (Gate) handles.Add(handle);
        }

        internal static void Unregister<T>(List<T> handles, T handle)
        {
            lock (Gate) handles.Remove(handle);
        }

        internal static SimUnit Unit(string name)
        {
            lock (Gate)
                foreach (SimUnit u in Units)
                    if (u.Name == name)
                        return u;
            throw SimError.Make(SimError.ParamNameInvalid, "No mechanical unit named '" + name + "'.");
        }

        internal static SimUnit ActiveUnit()
        {
            SimUnit u = Active;
            if (u == null)
                throw SimError.Make((int)JoggingError.NoActiveMechUnitFound, "No active mechanical unit.");
            return u;
        }

        internal static SimTask Task(string name)
        {
            lock (Gate)
                foreach (SimTask t in Tasks)
                    if (t.Name == name)
                        return t;
            throw SimError.Make(SimError.ParamNameInvalid, "No task named '" + name + "'.");
        }

        internal static RapidDataInfo[] DataOf(string task, bool tools)
        {
            List<RapidDataInfo> list = new List<RapidDataInfo>();
            lock (Gate)
                foreach (SimData d in Data)
                    if (d.IsTool == tools && d.Task == task)
                        list.Add(new RapidDataInfo(d));
            return list.ToArray();
        }

        internal static bool HasData(string task, bool tools, string name)
        {
            foreach (RapidDataInfo d in DataOf(task, tools))
                if (d.Name == name)
                    return true;
            return false;
        }

        internal static bool IsCoordinated(SimUnit u)
        {
            return CoordGroup.Count > 1 && CoordGroup.Contains(u.Name) && u.Coord == CoordinateSystemType.WorkObject;
        }

        internal static bool CoordinationExist()
        {
            return Active != null && CoordGroup.Count > 1 && CoordGroup.Contains(Active.Name);
        }

        internal static ExecutionState TaskState(SimTask t)
        {
            if (t.Type != TaskType.Normal) return ExecutionState.Running;   // background tasks always run
            if (Execution == ExecutionStatus.Empty) return ExecutionState.Empty;
            if (!t.Selected) return ExecutionState.NotRunning;
            return Execution == ExecutionStatus.Running ? ExecutionState.Running : ExecutionState.Stopped;
        }
        #endregion

        #region Mastership
        internal static void RequestMaster(MastershipResource r)
        {
            lock (Gate)
            {
                if (HeldElsewhere.Contains(r))
                    throw SimError.Make((int)DclControllerError.NotMaster, "Mastership of " + r + " is held by another client.");
                int n;
                Held.TryGetValue(r, out n);
                Held[r] = n + 1;
            }
        }

        internal static void ReleaseMaster(MastershipResource r)
        {
            lock (Gate)
            {
                int n;
                if (Held.TryGetValue(r, out n) && n > 0)
                    Held[r] = n - 1;
            }
        }

        /// <summary>A write that needs no requested mastership still fails when another client holds it.</summary>
        internal static void CheckNotHeldElsewhere(MastershipResource r)
        {
            lock (Gate)
            {
                int n;
                Held.TryGetValue(r, out n);
                if (n == 0 && HeldElsewhere.Contains(r))
                    throw SimError.Make(SimError.MasterError, "Mastership of " + r + " is held by another client.");
            }
        }
        #endregion

        #region Writes that raise events
        internal static void RaiseUnitData(SimUnit u, MechanicalUnitDataChangeReason reason)
        {
            MechUnitDataEventArgs args = new MechUnitDataEventArgs(reason);
            foreach (MechUnit m in Live(MechUnits))
                if (m.MechUnitInfo.Name == u.Name)
                    m.RaiseDataChanged(args);
            if (u == Active)
                foreach (Dcl.Jogging j in Live(Joggings))
                    j.RaiseActiveData(u.Sender, args);
        }

        internal static void SetActiveUnit(MechUnitInfo info)
        {
            SimUnit u = Unit(info.Name);
            if (u == Active) return;
            Active = u;
            foreach (Dcl.Jogging j in Live(Joggings))
                j.RaiseActiveUnitChanged();
        }

        internal static void SetMotionMode(SimUnit u, MotionModeType mode)
        {
            if (Array.IndexOf(u.ValidModes, mode) < 0)
                throw SimError.Make(SimError.ValueNotAllowed, "Motion mode " + mode + " is not valid for " + u.Name + ".");
            if (u.Mode == mode) return;
            u.Mode = mode;
            RaiseUnitData(u, MechanicalUnitDataChangeReason.MotionMode);
        }

        /// <summary>A joystick jog of the active unit: at a singular point a Cartesian jog fails and
        /// raises JogError on every live Jogging; any other jog changes nothing that is shown.</summary>
        internal static void Jog()
        {
            SimUnit u = Active;
            if (u == null || !Singular.Contains(u.Name) || (u.Mode != MotionModeType.Linear && u.Mode != MotionModeType.Reorient))
                return;
            JogErrorArgs args = new JogErrorArgs(JogErrorState.Occurred);
            foreach (Dcl.Jogging j in Live(Joggings))
                j.RaiseJogError(args);
        }

        /// <summary>The pendant's Stop button: a running program stops, and every live Rapid raises
        /// ExecutionChange (ExecutionStop) and ExecutionStateChange with the normal tasks' new states.</summary>
        internal static void Stop()
        {
            if (Execution != ExecutionStatus.Running) return;
            Execution = ExecutionStatus.Stopped;
            List<Dcl.Rapid.Rapid.TaskExecutionState> states = new List<Dcl.Rapid.Rapid.TaskExecutionState>();
            lock (Gate)
                foreach (SimTask t in Tasks)
                    if (t.Type == TaskType.Normal)
                        states.Add(new Dcl.Rapid.Rapid.TaskExecutionState(t.Name, TaskState(t)));
            Dcl.Rapid.Rapid.ExecutionStateArgs args = new Dcl.Rapid.Rapid.ExecutionStateArgs(states.ToArray());
            foreach (Dcl.Rapid.Rapid r in Live(Rapids))
                r.RaiseStop(args);
        }

        internal static void SetIncrement(IncrementalModeType value)
        {
            if (!Enum.IsDefined(typeof(IncrementalModeType), value))
                throw new ArgumentOutOfRangeException("value");
            Increment = value;
            foreach (Dcl.Jogging j in Live(Joggings))   // once per write, changed or not
                j.RaiseIncrementChanged();
        }

        internal static void SetSpeed(int value)
        {
            if (value < 0 || value > 100)
                throw new ArgumentOutOfRangeException("value", "The speed ratio is 0..100 %.");
            if (Speed == value) return;
            Speed = value;
            Dcl.Controller.SpeedTypeArgs args = new Dcl.Controller.SpeedTypeArgs(value);
            foreach (Dcl.Controller c in Live(Controllers))
                c.RaiseSpeed(args);
        }

        /// <summary>Changes the operating mode (lock already checked). Motors go off at a mode change.</summary>
        internal static void ChangeMode(OpMode mode)
        {
            Mode = mode;
            Dcl.Controller.OperatingModeTypeArgs args = new Dcl.Controller.OperatingModeTypeArgs(mode);
            foreach (Dcl.Controller c in Live(Controllers))
                c.RaiseMode(args);
            if (State == CtrlState.MotorsOn)
                SetMotors(false);
            else
                ResetSignals();
        }

        private static void ResetSignals()
        {
            MotorButton = State == CtrlState.MotorsOn ? 1 : 0;
            EnableSwitch = State == CtrlState.MotorsOn || Mode == OpMode.Automatic ? 1 : 0;
        }

        internal static bool CanTurnMotorsOn
        {
            get { return State != CtrlState.SystemFailure && State != CtrlState.EmergencyStop; }
        }

        internal static void SetMotors(bool on)
        {
            State = on ? CtrlState.MotorsOn : CtrlState.MotorsOff;
            ResetSignals();
            Dcl.Controller.StateTypeArgs args = new Dcl.Controller.StateTypeArgs(State);
            foreach (Dcl.Controller c in Live(Controllers))
                c.RaiseState(args);
        }

        /// <summary>Motors run while both the motors-on button and the enabling switch are high.</summary>
        internal static void EvaluateMotorSignals()
        {
            bool on = MotorButton == 1 && EnableSwitch == 1;
            if (on && State != CtrlState.MotorsOn && CanTurnMotorsOn)
                SetMotors(true);
            else if (!on && State == CtrlState.MotorsOn)
                SetMotors(false);
        }
        #endregion
    }
}
