// Stand-in for the robot controller API: the program domain (run mode, step mode, execution
// status, tasks and the task selection panel, tool and work-object data) with its events.
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Simulation;

namespace DRAVEVIO.Robotics.Dcl.Rapid
{
    public enum ExecutionMode
    {
        StepIn = 0, StepForward = StepIn,
        StepOver = 1,
        StepOut = 2,
        StepMove = 3, StepNextMoveInstruction = StepMove,
    }

    public enum ExecutionCycle
    {
        CONTINUOUS = 0,
        SIMPLE_CYCLE = 1,
    }

    public enum ExecutionState
    {
        Empty,
        NotRunning,
        Running,
        Stopped,
    }

    public enum ExecutionStatus
    {
        Running,
        Stopped,
        Empty,
    }

    public enum ExecutionEvent
    {
        ExecutionStop,
    }

    public enum TaskType
    {
        Normal,
        Semstat,
        Stat,
    }

    public enum TaskSelectionState
    {
        UserSelectable = 0,
        Active = 1,
    }

    public enum TaskTrustLevel
    {
        Trusted,
    }

    public enum SymbolType
    {
        Data,
    }

    public class Rapid : IDisposable
    {
        public Rapid()
        {
            Sim.Register(Sim.Rapids, this);
        }

        public void Dispose()
        {
            Sim.Unregister(Sim.Rapids, this);
        }

        /// <summary>Shared by all handles; writing it raises no event.</summary>
        public static ExecutionMode ExecutionMode
        {
            get { return Sim.StepMode; }
            set { Sim.StepMode = value; }
        }

        /// <summary>
        /// A change raises ExecutionCycleChanged. It fails when ROBOT mastership is held by another
        /// client and not requested here, and in Automatic when the settings restrict it.
        /// </summary>
        public ExecutionCycle ExecutionCycle
        {
            get { return Sim.Cycle; }
            set
            {
                if (Sim.RestrictCycleInAuto && Sim.Mode == Controller.OperatingModeType.Automatic)
                    throw SimError.Make(SimError.RestrictedInAuto, "The run mode cannot be changed in Automatic.");
                Sim.CheckNotHeldElsewhere(MastershipResource.ROBOT);
                if (Sim.Cycle == value) return;
                Sim.Cycle = value;
                ExecutionCycleEventArgs args = new ExecutionCycleEventArgs();
                foreach (Rapid r in Sim.Live(Sim.Rapids))
                {
                    ExecutionCycleEventHandler h = r.ExecutionCycleChanged;
                    if (h != null) h(r, args);
                }
            }
        }

        public ExecutionStatus Execution
        {
            get { return Sim.Execution; }
        }

        public TaskInfo[] Tasks
        {
            get
            {
                List<TaskInfo> list = new List<TaskInfo>();
                lock (Sim.Gate)
                    foreach (SimTask t in Sim.Tasks)
                        list.Add(new TaskInfo(t.Name));
                return list.ToArray();
            }
        }

        public TaskPanelItem[] GetTaskPanel(out bool userChangeAllowed)
        {
            userChangeAllowed = Sim.TaskChangeAllowed;
            List<TaskPanelItem> list = new List<TaskPanelItem>();
            lock (Sim.Gate)
                foreach (SimTask t in Sim.Tasks)
                    list.Add(new TaskPanelItem { Name = t.Name, State = t.Selected ? TaskSelectionState.Active : TaskSelectionState.UserSelectable });
            return list.ToArray();
        }

        /// <summary>
        /// Selects or deselects a task and raises TaskPanelChanged (and ExecutionStateChange while
        /// running). Fails for a task marked fixed (disable), and while running for a task marked
        /// sync (sync) or one that owns a mechanical unit (movement).
        /// </summary>
        public void SetTaskSelectionState(string taskName, TaskSelectionState state)
        {
            SimTask t = Sim.Task(taskName);
            bool select = state == TaskSelectionState.Active;
            if (t.Selected == select) return;
            if (t.Fixed)
                throw SimError.Make(SimError.TaskSelDisable, "Task " + t.Name + " cannot be deselected.");
            if (Sim.Execution == ExecutionStatus.Running)
            {
                if (t.Sync)
                    throw SimError.Make(SimError.TaskSelSync, "Task " + t.Name + " is in synchronized movement.");
                lock (Sim.Gate)
                    foreach (SimUnit u in Sim.Units)
                        if (u.Task == t.Name)
                            throw SimError.Make(SimError.TaskSelMovement, "Task " + t.Name + " controls moving units.");
            }
            t.Selected = select;

            TaskPanelEventArgs panelArgs = new TaskPanelEventArgs();
            foreach (Rapid r in Sim.Live(Sim.Rapids))
            {
                TaskPanelEventHandler h = r.TaskPanelChanged;
                if (h != null) h(r, panelArgs);
            }
            if (Sim.Execution == ExecutionStatus.Running)
            {
                ExecutionStateArgs stateArgs = new ExecutionStateArgs(new[] { new TaskExecutionState(t.Name, Sim.TaskState(t)) });
                foreach (Rapid r in Sim.Live(Sim.Rapids))
                    r.RaiseExecutionState(stateArgs);
            }
        }

        public event ExecutionCycleEventHandler ExecutionCycleChanged;
        /// <summary>Raised with ExecutionStop when the program stops (SimStopButton.Press).</summary>
        public event ExecutionChangeHandler ExecutionChange;
        public event RapidExecutionStateChangeHandler ExecutionStateChange;
        public event TaskPanelEventHandler TaskPanelChanged;

        internal void RaiseStop(ExecutionStateArgs states)
        {
            ExecutionChangeHandler h = ExecutionChange;
            if (h != null) h(this, new ExecutionArgs(ExecutionEvent.ExecutionStop));
            RaiseExecutionState(states);
        }

        internal void RaiseExecutionState(ExecutionStateArgs states)
        {
            RapidExecutionStateChangeHandler h = ExecutionStateChange;
            if (h != null) h(this, states);
        }

        public class TaskPanelItem
        {
            public string Name { get; internal set; }
            public TaskSelectionState State { get; set; }
        }

        public class ExecutionArgs : EventArgs
        {
            internal ExecutionArgs(ExecutionEvent e) { ExecutionEvent = e; }
            public ExecutionEvent ExecutionEvent { get; private set; }
        }

        public class ExecutionCycleEventArgs : EventArgs
        {
            internal ExecutionCycleEventArgs() { }
        }

        /// <summary>One task's name and execution state.</summary>
        public class TaskExecutionState
        {
            internal TaskExecutionState(string name, ExecutionState state) { Name = name; State = state; }
            public string Name { get; private set; }
            public ExecutionState State { get; private set; }
        }

        public class ExecutionStateArgs : EventArgs
        {
            internal ExecutionStateArgs(TaskExecutionState[] tasks) { Task = tasks; }
            public TaskExecutionState[] Task { get; private set; }
        }

        public class TaskPanelEventArgs : EventArgs
        {
            internal TaskPanelEventArgs() { }
        }

        public delegate void ExecutionChangeHandler(object sender, ExecutionArgs e);
        public delegate void ExecutionCycleEventHandler(object sender, ExecutionCycleEventArgs e);
        public delegate void RapidExecutionStateChangeHandler(object sender, ExecutionStateArgs e);
        public delegate void TaskPanelEventHandler(object sender, TaskPanelEventArgs e);
    }

    public class TaskInfo
    {
        internal TaskInfo(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class Task : IDisposable
    {
        private readonly string _name;

        public Task(TaskInfo info)
        {
            _name = Sim.Task(info.Name).Name;
        }

        public void Dispose() { }

        public string Name { get { return _name; } }
        public TaskType Type { get { return Sim.Task(_name).Type; } }
        public ExecutionState ExecutionState { get { return Sim.TaskState(Sim.Task(_name)); } }
        /// <summary>
        /// Every task reports Trusted in this stub, whatever the settings hold; the real property
        /// gives the trust level set for the task on the controller.
        /// </summary>
        public TaskTrustLevel TrustLevel { get { return TaskTrustLevel.Trusted; } }
    }

    /// <summary>Browses program data; the simulation needs no connection for it.</summary>
    public class RapidDataBrowser : IDisposable
    {
        public RapidDataBrowser() { }
        public void Dispose() { }
    }

    /// <summary>A tool or work object of a task (settings keys tool and wobj).</summary>
    public class RapidDataInfo
    {
        internal readonly bool Invalid;

        internal RapidDataInfo(SimData d)
        {
            Name = d.Name;
            IsBuiltIn = d.BuiltIn;
            IsLocal = d.Local;
            Invalid = d.Invalid;
            // Dimensions is always an empty array and SymbolType always Data in this stub, so
            // every tool and work object looks like a plain data declaration, whereas the real
            // values follow how the data is declared.
            Dimensions = new int[0];
            SymbolType = SymbolType.Data;
        }

        public string Name { get; private set; }
        public int[] Dimensions { get; private set; }
        public SymbolType SymbolType { get; private set; }
        public bool IsLocal { get; private set; }
        public bool IsBuiltIn { get; private set; }
    }

    public class RapidData : IDisposable
    {
        private readonly RapidDataInfo _info;

        public RapidData(RapidDataInfo info)
        {
            _info = info;
        }

        public void Dispose() { }

        /// <summary>False for data marked invalid in the settings; component then names the faulty part.</summary>
        public bool IsValidValue(ValueType kind, ref string component)
        {
            // The kind argument is ignored in this stub. The result comes only from the invalid
            // flag in the settings, and a failure always sets component to "value", rather than
            // coming from a check of the stored value on the controller.
            if (!_info.Invalid) return true;
            component = "value";
            return false;
        }

        public enum ValueType
        {
            RcInitValue,
        }
    }
}
