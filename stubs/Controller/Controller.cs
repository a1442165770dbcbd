// Stand-in for the robot controller API: the controller handle (operating mode, motors state,
// keyless mode lock, speed override, rights, options, mastership) with its nested state, argument
// and delegate types. Every handle shares the one simulated controller.
using System;
using DRAVEVIO.Robotics.Simulation;

namespace DRAVEVIO.Robotics.Dcl
{
    public class Controller : IDisposable
    {
        public Controller()
        {
            Sim.Register(Sim.Controllers, this);
        }

        public void Dispose()
        {
            Sim.Unregister(Sim.Controllers, this);
        }

        public static bool IsSoftSafety
        {
            get { return Sim.SoftSafety; }
        }

        public OperatingModeType OperatingMode
        {
            get { return Sim.Mode; }
        }

        public StateType State
        {
            get { return Sim.State; }
        }

        public OperatingModeLockStateType OperatingModeLockState
        {
            get { return Sim.Lock; }
        }

        /// <summary>Speed override in percent, 0..100. A change raises SpeedRatioChange.</summary>
        public int SpeedRatio
        {
            get { return Sim.Speed; }
            set { Sim.SetSpeed(value); }
        }

        public event StateChangeHandler StateChange;
        public event OperatingModeChangeHandler OperatingModeChange;
        public event SpeedChangeHandler SpeedRatioChange;

        internal void RaiseState(StateTypeArgs e) { StateChangeHandler h = StateChange; if (h != null) h(this, e); }
        internal void RaiseMode(OperatingModeTypeArgs e) { OperatingModeChangeHandler h = OperatingModeChange; if (h != null) h(this, e); }
        internal void RaiseSpeed(SpeedTypeArgs e) { SpeedChangeHandler h = SpeedRatioChange; if (h != null) h(this, e); }

        /// <summary>A grant when the user holds the right, otherwise null.</summary>
        public Grant CheckUASRights(string right)
        {
            return right != null && Sim.Rights.Contains(right) ? new Grant() : null;
        }

        public bool IsOptionPresent(string option)
        {
            return option != null && Sim.Options.Contains(option);
        }

        /// <summary>Counted and re-entrant; throws NotMaster when another client holds the resource.</summary>
        public void RequestMaster(MastershipResource resource)
        {
            Sim.RequestMaster(resource);
        }

        public void ReleaseMaster(MastershipResource resource)
        {
            Sim.ReleaseMaster(resource);
        }

        private static bool IsKeyMaster
        {
            get { return Sim.Rights.Contains("UAS_KL_MODE_SELECTOR"); }
        }

        /// <summary>0 on success, a negative code when the mode is locked or not selectable.</summary>
        public int SetOperationMode(OperatingModeType mode)
        {
            if (Sim.Lock == OperatingModeLockStateType.Locked || Sim.Lock == OperatingModeLockStateType.Permanent)
                return SimError.ModeLocked;
            if (mode != OperatingModeType.Automatic && mode != OperatingModeType.Manual && mode != OperatingModeType.ManualFullSpeed)
                return SimError.ValueNotAllowed;
            if (mode == Sim.Mode)
                return 0;
            if (Sim.Lock == OperatingModeLockStateType.PendingPermanent)
                Sim.Lock = OperatingModeLockStateType.Permanent;   // a pending lock takes hold at the next mode change
            Sim.ChangeMode(mode);
            return 0;
        }

        /// <summary>MotorsOn or MotorsOff; 0 on success, a negative code otherwise.</summary>
        public int SetControllerStateKeyLess(StateType state)
        {
            if (state == StateType.MotorsOn)
            {
                if (!Sim.CanTurnMotorsOn)
                    return SimError.StateNotAllowed;
                if (Sim.State != StateType.MotorsOn)
                    Sim.SetMotors(true);
                return 0;
            }
            if (state == StateType.MotorsOff)
            {
                if (Sim.State != StateType.MotorsOff && Sim.State != StateType.SystemFailure)
                    Sim.SetMotors(false);
                return 0;
            }
            return SimError.ValueNotAllowed;
        }

        /// <summary>Locks the operating mode with a PIN (1..9999); a permanent lock needs the key master right.</summary>
        public int LockOperationModeEx(uint pin, bool permanently)
        {
            if (pin == 0 || pin > 9999)
                return SimError.FaultyPin;
            if (Sim.Lock != OperatingModeLockStateType.Unlocked)
                return SimError.ModeLocked;
            if (permanently && !IsKeyMaster)
                return SimError.AccessDenied;
            Sim.Pin = pin;
            Sim.Lock = permanently ? OperatingModeLockStateType.Permanent : OperatingModeLockStateType.Locked;
            return 0;
        }

        /// <summary>Unlocks with the PIN used to lock, or with 0 for a key master; a wrong PIN gives 0x...AB13.</summary>
        public int UnLockOperationMode(uint pin)
        {
            if (Sim.Lock == OperatingModeLockStateType.Unlocked)
                return 0;
            if ((pin == 0 && IsKeyMaster) || (pin != 0 && pin == Sim.Pin))
            {
                Sim.Lock = OperatingModeLockStateType.Unlocked;
                return 0;
            }
            return SimError.FaultyPin;
        }

        public class Grant
        {
            internal Grant() { }
        }

        public enum StateType
        {
            Undefined = 0,
            MotorsOff = 1,
            MotorsOn = 2,
            GuardStop = 3,
            EmergencyStop = 4,
            EmergencyStopReset = 5,
            SystemFailure = 6, Uninitialized = SystemFailure,
            Running = 7,
        }

        public enum OperatingModeType
        {
            Undefined = 0,
            Automatic = 1, AUTO = Automatic, Auto = Automatic,
            Manual = 2, Man = Manual,
            ManualFullSpeed = 3, ManFS = ManualFullSpeed, ManF = ManualFullSpeed,
            EditRemote = 4,
            ExecRemote = 5,
            RemoteNonRapid = 6,
            Invalid = 7,
        }

        public enum OperatingModeLockStateType
        {
            Unlocked = 0,
            Locked = 1,
            Permanent = 2,
            PendingPermanent = 3,
        }

        public class StateTypeArgs : EventArgs
        {
            internal StateTypeArgs(StateType state) { State = state; }
            public StateType State { get; private set; }
        }

        public class OperatingModeTypeArgs : EventArgs
        {
            internal OperatingModeTypeArgs(OperatingModeType mode) { OperatingMode = mode; }
            public OperatingModeType OperatingMode { get; private set; }
        }

        public class SpeedTypeArgs : EventArgs
        {
            internal SpeedTypeArgs(int ratio) { SpeedRatio = ratio; }
            public int SpeedRatio { get; private set; }
        }

        public delegate void StateChangeHandler(object sender, StateTypeArgs e);
        public delegate void OperatingModeChangeHandler(object sender, OperatingModeTypeArgs e);
        public delegate void SpeedChangeHandler(object sender, SpeedTypeArgs e);
    }
}
