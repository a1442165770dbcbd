// Stand-in for the robot controller API: the jog increment kinds. The code spells one value several
// ways, so the aliases share a value.
namespace DRAVEVIO.Robotics.Controllers.MotionDomain
{
    public enum IncrementalModeType
    {
        None = 0, Off = None, INC_NONE = None,
        Small = 1, INC_SMALL = Small,
        Medium = 2,
        Large = 3,
        User = 4, UserDefined = User,
    }
}
