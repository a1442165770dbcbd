// Stand-in for the robot controller API: the small controller-side helpers and codes (platform,
// controller address, console trace, device server, mastership resources, error codes).
using System;
using DRAVEVIO.Robotics.Simulation;

namespace DRAVEVIO.Robotics.Dcl
{
    /// <summary>The pendant platform. 0 stands for any platform other than SxTPU3.</summary>
    public enum DevicePlatform
    {
        SxTPU3 = 1,
    }

    public static class DclBase
    {
        public static DevicePlatform Platform
        {
            get { return Sim.Platform; }
        }

        /// <summary>The prefix of the controller's configuration paths.</summary>
        public static string ControllerUrl
        {
            get { return "sim://controller"; }
        }
    }

    public static class DclConsole
    {
        public static void WriteLine(string text)
        {
            Console.WriteLine(text);
        }
    }

    /// <summary>The connection to the pendant's device services; nothing to hold in the simulation.</summary>
    public class DeviceServer : IDisposable
    {
        public DeviceServer() { }
        public void Dispose() { }
    }

    public enum MastershipResource
    {
        Edit,
        Motion,
        ProgramPointer,
        ROBOT,
    }

    public enum DclControllerError
    {
        NotMaster = -1073445862,    // 0xC004841A
    }

    /// <summary>Return codes carried in GeneralException.HResult.</summary>
    public enum ReturnCodeRobAPI
    {
        Mastership = -1073445862,   // the same code as DclControllerError.NotMaster
        Panel_Di_IndependentNotSupported = unchecked((int)0xC004A40C),
    }
}
