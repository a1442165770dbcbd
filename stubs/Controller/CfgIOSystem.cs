// Stand-in for the robot controller API: configuration reads (only the HoldToRun parameter exists)
// and the I/O system of the soft-safety operator panel (inputs VP_MODEKEY, VP_MOTOPB, VP_ENABLE,
// whose writes switch the operating mode and the motors).
using System;
using System.Collections;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Simulation;

namespace DRAVEVIO.Robotics.Dcl.Cfg
{
    public enum DclCfgError
    {
        DCLCFG_INSTANCE_NOT_FOUND = unchecked((int)0xC0049004),
    }

    public class Cfg : IDisposable
    {
        private const string HoldToRunPath = "/CONFIG/SYS/MASTER_BOOL/HoldToRun/Select";

        public Cfg() { }

        public void Dispose() { }

        /// <summary>
        /// The HoldToRun selection (settings key holdtorun); any other path, or an empty holdtorun,
        /// throws DCLCFG_INSTANCE_NOT_FOUND.
        /// </summary>
        public void ReadData(string url, out string value)
        {
            if (string.Equals(url, DclBase.ControllerUrl + HoldToRunPath, StringComparison.OrdinalIgnoreCase)
                && !string.IsNullOrEmpty(Sim.HoldToRun))
            {
                value = Sim.HoldToRun;
                return;
            }
            throw new GeneralException((int)DclCfgError.DCLCFG_INSTANCE_NOT_FOUND, "No configuration instance at " + url + ".");
        }
    }
}

namespace DRAVEVIO.Robotics.Dcl.IOSystem
{
    public enum IOFilterType
    {
        Input,
    }

    public class IODataInfo
    {
        internal IODataInfo(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class IODataInfoCollection : IEnumerable
    {
        private readonly List<IODataInfo> _items;

        internal IODataInfoCollection(List<IODataInfo> items) { _items = items; }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    public struct IOSignalState
    {
        internal IOSignalState(int value) : this() { Value = value; }
        public int Value { get; private set; }
    }

    /// <summary>
    /// The operator-panel inputs exist only with soft safety. VP_MODEKEY reads 1 in Automatic and
    /// writing it switches Automatic/Manual. The motors run while VP_MOTOPB and VP_ENABLE are both
    /// 1; when they stop, VP_MOTOPB drops to 0 and VP_ENABLE to 0 (Manual) or 1 (Automatic).
    /// </summary>
    public class IOSystem : IDisposable
    {
        private const string ModeKey = "VP_MODEKEY", MotorsOnButton = "VP_MOTOPB", Enable = "VP_ENABLE";

        public IOSystem() { }

        public void Dispose() { }

        public IODataInfoCollection GetSignals(IOFilterType filter)
        {
            List<IODataInfo> list = new List<IODataInfo>();
            if (Sim.SoftSafety && filter == IOFilterType.Input)
                foreach (string name in new[] { ModeKey, MotorsOnButton, Enable })
                    list.Add(new IODataInfo(name));
            return new IODataInfoCollection(list);
        }

        private static string Check(IODataInfo signal)
        {
            if (signal == null)
                throw new ArgumentNullException("signal");
            if (!Sim.SoftSafety || (signal.Name != ModeKey && signal.Name != MotorsOnButton && signal.Name != Enable))
                throw new GeneralException(SimError.ParamNameInvalid, "No signal named " + signal.Name + ".");
            return signal.Name;
        }

        public void ReadSignal(IODataInfo signal, out IOSignalState state)
        {
            string name = Check(signal);
            int value = name == ModeKey ? (Sim.Mode == Controller.OperatingModeType.Automatic ? 1 : 0)
                      : name == MotorsOnButton ? Sim.MotorButton : Sim.EnableSwitch;
            state = new IOSignalState(value);
        }

        public void WriteSignal(IODataInfo signal, int value)
        {
            string name = Check(signal);
            if (name == ModeKey)
            {
                Controller.OperatingModeType mode = value != 0 ? Controller.OperatingModeType.Automatic : Controller.OperatingModeType.Manual;
                if (mode != Sim.Mode)
                    Sim.ChangeMode(mode);
                return;
            }
            if (name == MotorsOnButton)
                Sim.MotorButton = value;
            else
                Sim.EnableSwitch = value;
            Sim.EvaluateMotorSignals();
        }
    }
}
