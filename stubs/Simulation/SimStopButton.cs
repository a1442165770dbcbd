// Stand-in support: the pendant's Stop button, a device. The start calls it for F6; the simulated
// controller then stops a running program (and does nothing when none runs). Not part of the project.
namespace DRAVEVIO.Robotics.Simulation
{
    public static class SimStopButton
    {
        /// <summary>A press of the Stop button: stops the running program.</summary>
        public static void Press()
        {
            Sim.Stop();
        }
    }
}
