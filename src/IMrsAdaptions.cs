/*
 * Declares what an implementer provides to its caller: a mechanical-unit image, a picture button,
 * and a redraw of its coordinate rectangle.
 */
#region Using Directives

using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.GTPU.Windows.Forms;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Resources;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
#endregion Using Directives

namespace DRAVEVIO.Robotics.Tps.Controls
{
	public interface IMrsAdaptions
	{
		#region Methods (3) 

		System.Drawing.Image GetMechUnitImageRef();

		TpsCtrlPicButtonEx GetMechUnitPicBtnRef();

		/// <summary>
		/// The flag tells the implementer whether this redraw is triggered by a timer event.
		/// </summary>
		void DrawCoordRect(bool updateOnTimerEvent);
		#endregion Methods
	}
}
