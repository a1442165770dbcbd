/*
 * Declares a lookup that returns the MechUnit object matching a given MechUnitInfo description.
 */
#region Using Directives

using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;

#endregion Using Directives

namespace DRAVEVIO.Robotics.Tps.Controls
{
	internal interface IMechUnitsCached
	{
		#region Methods (1) 

        MechUnit GetMechUnit(MechUnitInfo mechInfo);
		#endregion Methods
	}
}
