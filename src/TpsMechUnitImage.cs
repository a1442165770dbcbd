/*
 * Supplies the quick bar images for robot, external single-axis and external multi-axis units.
 * Each getter loads its PNG on first call through a lazily created resource manager and caches it
 * in a static field. After that, callers share one Image instance per type. Exceptions go through
 * ExceptionHelp with THIS as the source name, because there is no instance to pass.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Resources;

using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl;

using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Provides the quick bar button images for the mechanical unit types.
	/// </summary>
    internal static class TpsMechUnitImage
	{
		/// <summary>
		/// Source name passed to ExceptionHelp in place of an object reference.
		/// </summary>
		private const string THIS = "TpsCtrlQuickSet.TpsMechUnitForm.TpsMechUnitImage"; 

		private static Image _imageRobot;
		private static Image _imageExtSingleAxis;
		private static Image _imageExtMultiAxis;

		//Managerclass to find Images in Tps.Resources
		private static DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager _tpsRM;

		static TpsMechUnitImage()
		{
		}

		/// <summary>
		/// Creates the resource manager on first access and returns the same one afterwards.
		/// </summary>
		private static DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager TpsRM
		{
			get
			{
				try
				{
					if (_tpsRM == null)
					{
						_tpsRM = new DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager();
					}
				}
				catch (GeneralException ge)
				{
					ExceptionHelp.ReThrowException(THIS, "TpsRM", ge);
				}
				catch (Exception ex)
				{
					ExceptionHelp.GenerateException(THIS, "TpsRM", ex);
				}
				return _tpsRM;
			}
		}

		/// <summary>
		/// Returns the cached robot image, loading it on the first call.
		/// </summary>
		public static Image TCPRobotButtonImage(bool bPressed)
		{
		    Image img = null;

		    try
			{
				if (_imageRobot == null)
				{
					// If GetImage returns null, the field stays null and the load is retried on
					// the next call.
					_imageRobot = TpsRM.GetImage("TpsQuickSetMechUnitRobot.png");
				}
				img = _imageRobot;
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(THIS, "TCPRobotButtonImage", ge);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(THIS, "TCPRobotButtonImage", ex);
			}
			return img;
		}

		/// <summary>
		/// Same caching pattern as TCPRobotButtonImage, for the multi-axis image.
		/// </summary>
		public static Image ExtMultiAxisButtonImage(bool bPressed)
		{
		    Image img = null;

		    try
			{
				if (_imageExtMultiAxis == null)
				{
					_imageExtMultiAxis = TpsRM.GetImage("TpsQuickSetMechUnitExternalMulti.png");
				}
				img = _imageExtMultiAxis;
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(THIS, "ExtMultiAxisButtonImage", ge);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(THIS, "ExtMultiAxisButtonImage", ex);
			}
			return img;
		}

		/// <summary>
		/// Same caching pattern, for the single-axis image.
		/// </summary>
		public static Image ExtSingleAxisButtonImage(bool bPressed)
		{
		    Image img = null;

		    try
			{
				if (_imageExtSingleAxis == null)
				{
					_imageExtSingleAxis = TpsRM.GetImage("TpsQuickSetMechUnitExternalSingle.png");
				}
				img = _imageExtSingleAxis;
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(THIS, "ExtSingleAxisButtonImage", ge);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(THIS, "ExtSingleAxisButtonImage", ex);
			}
			return img;
		}
	}
}
