// Stand-in support: the pendant's joystick, a device. The start calls it for a deflection; the
// simulated controller then jogs the active unit (it moves nothing, but a jog that fails raises
// Jogging.JogError). Not part of the project.
namespace DRAVEVIO.Robotics.Simulation
{
    public static class SimJoystick
    {
        /// <summary>A deflection of the joystick: jogs the active unit in its motion mode.</summary>
        public static void Deflect()
        {
            Sim.Jog();
        }
    }
}
