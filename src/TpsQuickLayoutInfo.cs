/*
 * Fixed layout values exposed as static read-only properties; the border and the line share one
 * color from TpsControl, and both widths are 2.
 */
using System.Drawing;

namespace DRAVEVIO.Robotics.Tps.Controls
{	
	public class TpsQuickLayoutInfo
	{
        /// <summary>
        /// The private constructor blocks instances, so values are read only through the static
        /// properties.
        /// </summary>
        private TpsQuickLayoutInfo() { }
		
		public static int  BottomBias { get { return 5; } }
		
		public static int  TopBias { get { return 10; } }
		
		public static Color BorderColor { get { return DRAVEVIO.Robotics.Tps.Windows.Forms.TpsControl.DRAVEVIO_BG_Head_B; } }
		
		public static int  BorderWidth { get { return 2; } }
		
		public static Color LineColor { get { return DRAVEVIO.Robotics.Tps.Windows.Forms.TpsControl.DRAVEVIO_BG_Head_B; } }
		
		public static int  LineWidth { get { return 2; } }

		public static int  RightEdgeBias { get { return  10; } }

		public static int  BorderHoleHeight { get { return  10; } }
	}
}
