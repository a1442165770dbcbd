// Stand-in support: the pendant's jogging view, another view of the pendant and the host's part.
// The start calls it for F7 and F8: as that view would, it selects the active unit's next tool or
// work object through the controller API and tells the other views by the reflector. Not part of
// the project.
using System;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;

namespace DRAVEVIO.Robotics.Simulation
{
    public static class SimJoggingView
    {
        /// <summary>
        /// Selects the next tool (or work object) of the active unit's task, after the last the
        /// first, and sends JOGGING_SETTINGS TOOL_CHANGED (or WORKOBJECT_CHANGED). No unit: nothing.
        /// </summary>
        public static void SelectNext(bool tool)
        {
            using (Jogging jogging = Jogging.CreateDclJogging())
            {
                if (jogging.GetMechUnits().Length == 0) return;
                using (MechUnit unit = new MechUnit(jogging.ActiveMechUnit))
                {
                    RapidDataInfo[] data = tool ? jogging.GetTools(unit.Task) : jogging.GetWorkObjects(unit.Task);
                    if (data.Length == 0) return;
                    string active = tool ? unit.ActiveToolName : unit.ActiveWorkObjectName;
                    string next = data[(Array.FindIndex(data, d => d.Name == active) + 1) % data.Length].Name;
                    if (tool)
                        unit.ActiveToolName = next;
                    else
                        unit.ActiveWorkObjectName = next;
                }
            }
            TafReflector.SendTafReflectorMessage(new TafReflectionMessage("JOGGING_SETTINGS", tool ? "TOOL_CHANGED" : "WORKOBJECT_CHANGED"));
        }
    }
}
