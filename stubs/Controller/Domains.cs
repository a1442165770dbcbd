// Stand-in for the robot controller API: the motion and program domain enums (unit types, data
// change reasons, coordinate systems). The code spells one value several ways, so the aliases
// share a value; the groups stay distinct.
namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
    /// <summary>
    /// Robot, TcpRobot and TRACK_MOTION are robot-like units (linear and reorient jogging); the
    /// others are external axes. The increment form reads linear and reorient steps only for
    /// TcpRobot; the details view offers coordinate systems only for TRACK_MOTION.
    /// </summary>
    public enum MechanicalUnitType
    {
        Robot = 0,
        TcpRobot = 1,
        TRACK_MOTION = 2,
        ExternalSingleAxis = 3, SingleAxisMechUnit = ExternalSingleAxis, SingleAxis = ExternalSingleAxis,
        ExternalMultiAxis = 4, MultiAxisMechUnit = ExternalMultiAxis,
        External = 5,
    }

    public enum MechanicalUnitDataChangeReason
    {
        MotionMode = 0, MOTION_MODE_CHANGED = MotionMode,
        CoordinateSystem = 1, COORD_SYSTEM_CHANGED = CoordinateSystem,
        ActiveTool = 2,
        WorkObject = 3,
        Limit = 4,
        UserDefIncStepSize = 5,
    }
}

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    public enum CoordinateSystemType
    {
        World = 0, GLOBAL = World,
        Base = 1,
        Tool = 2,
        WorkObject = 3, Work = WorkObject, Wobj = WorkObject, Object = WorkObject,
    }
}
