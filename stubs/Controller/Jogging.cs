// Stand-in for the robot controller API: the jogging handle (active unit, motion mode, increment,
// coordinate system, tool and work object of the active unit, jog speed, coordination, tools and
// work objects per task, joystick status, increment presets) and its events.
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Simulation;

namespace DRAVEVIO.Robotics.Dcl
{
    public class Jogging : IDisposable
    {
        private Jogging()
        {
            Sim.Register(Sim.Joggings, this);
        }

        public static Jogging CreateDclJogging()
        {
            return new Jogging();
        }

        public void Dispose()
        {
            Sim.Unregister(Sim.Joggings, this);
        }

        public event EventHandler ActiveMechUnitChanged;
        public event MechUnitDataEventHandler ActiveMechUnitDataChanged;
        public event EventHandler IncrementalModeTypeChanged;
        /// <summary>Raised with JogErrorArgs when a jog fails (SimJoystick.Deflect at a singular point).</summary>
        public event EventHandler JogError;

        internal void RaiseActiveUnitChanged() { EventHandler h = ActiveMechUnitChanged; if (h != null) h(this, EventArgs.Empty); }
        internal void RaiseActiveData(MechUnit sender, MechUnitDataEventArgs e) { MechUnitDataEventHandler h = ActiveMechUnitDataChanged; if (h != null) h(sender, e); }
        internal void RaiseJogError(JogErrorArgs e) { EventHandler h = JogError; if (h != null) h(this, e); }
        internal void RaiseIncrementChanged() { EventHandler h = IncrementalModeTypeChanged; if (h != null) h(this, EventArgs.Empty); }

        /// <summary>Throws GeneralException NoActiveMechUnitFound when the controller has no unit.</summary>
        public MechUnitInfo ActiveMechUnit
        {
            get { return Sim.ActiveUnit().Info; }
            set { Sim.SetActiveUnit(value); }
        }

        public MotionModeType ActiveMotionMode
        {
            get { return Sim.ActiveUnit().Mode; }
            set { Sim.SetMotionMode(Sim.ActiveUnit(), value); }
        }

        /// <summary>Every write raises IncrementalModeTypeChanged once; no mastership is needed.</summary>
        public IncrementalModeType ActiveIncrement
        {
            get { return Sim.Increment; }
            set { Sim.SetIncrement(value); }
        }

        public CoordinateSystemType ActiveCoord
        {
            get { return Sim.ActiveUnit().Coord; }
        }

        public string ActiveTool
        {
            get { return Sim.ActiveUnit().Tool; }
        }

        public string ActiveWorkObject
        {
            get { return Sim.ActiveUnit().Wobj; }
        }

        /// <summary>Jog speed in percent, 0..100.</summary>
        public int SpeedRatio
        {
            get { return Sim.JogSpeed; }
            set
            {
                if (value < 0 || value > 100)
                    throw new ArgumentOutOfRangeException("value", "The jog speed is 0..100 %.");
                Sim.JogSpeed = value;
            }
        }

        /// <summary>True when the active unit belongs to the settings' coordination group.</summary>
        public bool CoordinationExist
        {
            get { return Sim.CoordinationExist(); }
        }

        public MechUnitInfo[] GetMechUnits()
        {
            List<MechUnitInfo> list = new List<MechUnitInfo>();
            lock (Sim.Gate)
                foreach (SimUnit u in Sim.Units)
                    list.Add(u.Info);
            return list.ToArray();
        }

        /// <summary>The coordination group, active unit included; empty when there is no coordination.</summary>
        public MechUnitInfo[] GetCoordinatedMechUnits()
        {
            List<MechUnitInfo> list = new List<MechUnitInfo>();
            if (Sim.CoordinationExist())
                foreach (string name in Sim.CoordGroup)
                    list.Add(Sim.Unit(name).Info);
            return list.ToArray();
        }

        /// <summary>The motion modes of the active unit.</summary>
        public MotionModeType[] GetMotionModes()
        {
            return (MotionModeType[])Sim.ActiveUnit().ValidModes.Clone();
        }

        public RapidDataInfo[] GetTools(string task)
        {
            return Sim.DataOf(task, true);
        }

        public RapidDataInfo[] GetWorkObjects(string task)
        {
            return Sim.DataOf(task, false);
        }

        /// <summary>Device 0 and whether the joystick is active (settings key joystick).</summary>
        public void GetJogStatus(ref int device, ref bool active)
        {
            device = 0;
            active = Sim.Joystick;
        }

        public IncrStep NoneIncrStep
        {
            get { return new IncrStep(0, 0, 0); }
        }

        public IncrStep SmallIncrStep
        {
            get { return new IncrStep(0.0001, 0.00005, 0.0005); }
        }

        public IncrStep MediumIncrStep
        {
            get { return new IncrStep(0.0004, 0.001, 0.004); }
        }

        public IncrStep LargeIncrStep
        {
            get { return new IncrStep(0.0025, 0.005, 0.009); }
        }
    }
}
