// Stand-in for the robot controller API: mechanical units (the unit description, the unit handle
// with its motion mode, coordinate system, tool, work object, supervision and user increments,
// and its data-changed event) and the motion enums. All handles of one unit share its state, and
// a change made through any handle or through Jogging reaches every live handle of that unit.
using System;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Simulation;

namespace DRAVEVIO.Robotics.Dcl.Motion
{
    /// <summary>Compared by value. The default value has a null Name.</summary>
    public struct MechUnitInfo
    {
        private readonly string _name, _url;
        private readonly MechanicalUnitType _type;
        private readonly int _axes;

        internal MechUnitInfo(string name, string url, MechanicalUnitType type, int axes)
        {
            _name = name;
            _url = url;
            _type = type;
            _axes = axes;
        }

        public string Name { get { return _name; } }
        public string Url { get { return _url; } }
        public MechanicalUnitType Type { get { return _type; } }
        public int NoOfAxis { get { return _axes; } }

        public override bool Equals(object obj)
        {
            if (!(obj is MechUnitInfo)) return false;
            MechUnitInfo o = (MechUnitInfo)obj;
            return _name == o._name && _url == o._url && _type == o._type && _axes == o._axes;
        }

        public override int GetHashCode()
        {
            return _url == null ? 0 : _url.GetHashCode();
        }
    }

    /// <summary>
    /// Linear, reorient, the three axis groups and the arm mode, each under every name the code uses.
    /// </summary>
    public enum MotionModeType
    {
        TCPManualMove = 0, Linear = TCPManualMove, all = TCPManualMove,
        TCPManualReOrient = 1, Reorient = TCPManualReOrient, reorient = TCPManualReOrient,
        Axis123 = 2, Axis1Axis3 = Axis123, Axis1To3 = Axis123, joint_1_3 = Axis123, AXIS_123 = Axis123, JointsOne = Axis123, Jog1 = Axis123,
        Axis456 = 3, Axis4Axis6 = Axis456, Axis4To6 = Axis456, joint_4_6 = Axis456, AXIS_456 = Axis456, JointsTwo = Axis456,
        Axis789 = 4, Axis7Axis9 = Axis789, Axis7 = Axis789, joint_7_9 = Axis789, AXIS_SINGLE = Axis789, JointsThree = Axis789,
        Axis1to3 = 5, ArmLinear = Axis1to3, AdvancedJog = Axis1to3, Joint = Axis1to3,
    }

    /// <summary>0 stands for "not coordinated".</summary>
    public enum MechUnitStatus
    {
        Coordinated = 1,
    }

    public enum UserDefIncStepSizeMode
    {
        Axis,
        Linear,
        Reorient,
    }

    /// <summary>One increment preset: axis and reorient steps in radians, linear steps in metres.</summary>
    public class IncrStep
    {
        internal IncrStep(double axis, double linear, double reorient)
        {
            AxisStep = axis;
            LinearStep = linear;
            ReorientStep = reorient;
            AxisRevStep = axis;
            AxisPrisStep = linear;
        }

        public double AxisStep { get; private set; }
        public double LinearStep { get; private set; }
        public double ReorientStep { get; private set; }
        public double AxisRevStep { get; private set; }
        public double AxisPrisStep { get; private set; }
    }

    public class MechUnitDataEventArgs : EventArgs
    {
        internal MechUnitDataEventArgs(MechanicalUnitDataChangeReason reason) { Reason = reason; }
        public MechanicalUnitDataChangeReason Reason { get; private set; }
    }

    public delegate void MechUnitDataEventHandler(MechUnit sender, MechUnitDataEventArgs e);

    public enum JoggingError
    {
        NoActiveMechUnitFound = unchecked((int)0xC004A401),
    }

    public enum JogErrorState
    {
        Occurred = 1,
    }

    public class JogErrorArgs : EventArgs
    {
        internal JogErrorArgs(JogErrorState state) { State = state; }
        public JogErrorState State { get; private set; }
    }

    public class MechUnit : IDisposable
    {
        // User increment limits (inclusive): axis and reorient in radians, linear in metres.
        private const double MaxAxis = 0.0025, MaxLinear = 0.005, MaxReorient = 0.009, Slack = 1e-12;

        private readonly MechUnitInfo _info;
        private bool _live;

        /// <summary>A handle onto the named unit; throws when the controller has no such unit.</summary>
        public MechUnit(MechUnitInfo info)
        {
            Sim.Unit(info.Name);
            _info = info;
            _live = true;
            Sim.Register(Sim.MechUnits, this);
        }

        /// <summary>An unregistered handle, used as the sender of Jogging's events.</summary>
        internal MechUnit(MechUnitInfo info, bool live)
        {
            _info = info;
        }

        public void Dispose()
        {
            if (_live)
                Sim.Unregister(Sim.MechUnits, this);
            _live = false;
        }

        public event MechUnitDataEventHandler MechUnitDataChanged;

        internal void RaiseDataChanged(MechUnitDataEventArgs e)
        {
            MechUnitDataEventHandler h = MechUnitDataChanged;
            if (h != null) h(this, e);
        }

        private SimUnit Unit
        {
            get { return Sim.Unit(_info.Name); }
        }

        public MechUnitInfo MechUnitInfo
        {
            get { return _info; }
        }

        /// <summary>The program task the unit belongs to.</summary>
        public string Task
        {
            get { return Unit.Task; }
        }

        public MotionModeType MotionMode
        {
            get { return Unit.Mode; }
            set { Sim.SetMotionMode(Unit, value); }
        }

        public MotionModeType[] GetValidMotionModes()
        {
            return (MotionModeType[])Unit.ValidModes.Clone();
        }

        public CoordinateSystemType CoordSystem
        {
            get { return Unit.Coord; }
            set
            {
                SimUnit u = Unit;
                if (!Enum.IsDefined(typeof(CoordinateSystemType), value))
                    throw new ArgumentOutOfRangeException("value");
                if (u.Coord == value) return;
                u.Coord = value;
                Sim.RaiseUnitData(u, MechanicalUnitDataChangeReason.CoordinateSystem);
            }
        }

        /// <summary>One of the task's tools; another name throws "parameter name invalid".</summary>
        public string ActiveToolName
        {
            get { return Unit.Tool; }
            set
            {
                SimUnit u = Unit;
                if (!Sim.HasData(u.Task, true, value))
                    throw SimError.Make(SimError.ParamNameInvalid, "No tool named '" + value + "' in task " + u.Task + ".");
                if (u.Tool == value) return;
                u.Tool = value;
                Sim.RaiseUnitData(u, MechanicalUnitDataChangeReason.ActiveTool);
            }
        }

        public string ActiveWorkObjectName
        {
            get { return Unit.Wobj; }
            set
            {
                SimUnit u = Unit;
                if (!Sim.HasData(u.Task, false, value))
                    throw SimError.Make(SimError.ParamNameInvalid, "No work object named '" + value + "' in task " + u.Task + ".");
                if (u.Wobj == value) return;
                u.Wobj = value;
                Sim.RaiseUnitData(u, MechanicalUnitDataChangeReason.WorkObject);
            }
        }

        /// <summary>Coordinated while the unit is in the settings' coordination group and jogs in WorkObject.</summary>
        public bool IsCoordinated
        {
            get { return Sim.IsCoordinated(Unit); }
        }

        public MechUnitStatus Status
        {
            get { return IsCoordinated ? MechUnitStatus.Coordinated : default(MechUnitStatus); }
        }

        public bool JogSupervisionEnabled
        {
            get { return Unit.Supervision; }
            set { Unit.Supervision = value; }
        }

        /// <summary>The system parameter that allows jog supervision: on for every simulated unit,
        /// whether JogSupervisionEnabled is switched on or off.</summary>
        public bool JogSupervisionStatus
        {
            get { return true; }
        }

        /// <summary>Axis steps exist for every unit, linear and reorient steps only for robot-like units.</summary>
        public double GetUserDefIncStepSize(UserDefIncStepSizeMode mode)
        {
            SimUnit u = Unit;
            if (mode == UserDefIncStepSizeMode.Axis) return u.UserAxis;
            if (!u.IsRobot)
                throw SimError.Make(SimError.UserStepNotAvailable, "Unit " + u.Name + " has no " + mode + " step.");
            return mode == UserDefIncStepSizeMode.Linear ? u.UserLinear : u.UserReorient;
        }

        /// <summary>
        /// Needs the right UAS_CFG_WRITE and Edit mastership not held by another client; limits
        /// 0..0.0025 rad (axis), 0..0.005 m (linear), 0..0.009 rad (reorient).
        /// </summary>
        public void SetUserDefIncStepSize(UserDefIncStepSizeMode mode, double value)
        {
            SimUnit u = Unit;
            double max = mode == UserDefIncStepSizeMode.Axis ? MaxAxis : mode == UserDefIncStepSizeMode.Linear ? MaxLinear : MaxReorient;
            if (double.IsNaN(value) || value < 0 || value > max + Slack)
                throw new ArgumentOutOfRangeException("value", value, "The step must lie in 0.." + max + ".");
            if (mode != UserDefIncStepSizeMode.Axis && !u.IsRobot)
                throw SimError.Make(SimError.ParamNameInvalid, "Unit " + u.Name + " has no " + mode + " step.");
            if (!Sim.Rights.Contains("UAS_CFG_WRITE"))
                throw SimError.Make(SimError.AccessDenied, "The right UAS_CFG_WRITE is missing.");
            Sim.CheckNotHeldElsewhere(Dcl.MastershipResource.Edit);
            if (mode == UserDefIncStepSizeMode.Axis) u.UserAxis = value;
            else if (mode == UserDefIncStepSizeMode.Linear) u.UserLinear = value;
            else u.UserReorient = value;
            Sim.RaiseUnitData(u, MechanicalUnitDataChangeReason.UserDefIncStepSize);
        }
    }
}
