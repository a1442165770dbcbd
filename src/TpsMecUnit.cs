/*
 * Drives the quick bar button for the active mechanical unit and the floating form it opens. The
 * constructor subscribes to jogging events, and their handlers use _guiControl.Invoke to run the
 * button update and CheckCoordination on that control's thread. CheckCoordination turns an 800 ms
 * timer on or off depending on whether coordination exists. Each tick passes a static flag to the
 * form and to the parent's DrawCoordRect, then inverts it, so the coordination frame is drawn and
 * cleared in turn. CreateOption builds the form once and reuses it, CloseOption saves its unit
 * list and mode, and Dispose unsubscribes and releases everything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Class for handling events for Quick Bar button Tpsmec, for both SmallForm and BigForm
	/// Shows small form in quick bar and bigform as floating form
	/// </summary>
	internal class TpsMecUnit : TpsQuickObject
	{
		//This boolean is used is to handle how OnTimerEvent will update the Coordinated frame. 
		//The picture will change between 0.8 s.
		//Can't run two drawings of the frame on same time, because I get GDI errors.
		//Fix so that OnTimerEvent alwtays update one GDI drawing at the time.
		private static bool _updateOnTimerEvent = true;

		private DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager _tpsRM;

		/// <summary>
		/// Property UpdateOnTimerEvent.
		/// Examines if the timer is on -> "can be drawn" condition is true
		/// </summary>
		public static bool UpdateOnTimerEvent
		{
			// Shared by every instance because the backing field is static.
			get
			{
				return _updateOnTimerEvent;
			}
			set
			{
				// Setting it changes the phase of the next tick, since TimerEvent passes the
				// current value on before inverting it.
				_updateOnTimerEvent = value;
			}
		}

		/// <summary>
		/// Created by CreateOption and kept until Dispose; the active-unit handlers treat null as
		/// "no form yet" and skip their work.
		/// </summary>
		private TpsMecUnitForm _qfrm = null;
		private Robotics.Dcl.Controller _dclController;
		/// <summary>
		/// Passed to the form constructor in CreateOption and refreshed from the form's Mode in
		/// CloseOption.
		/// </summary>
		private TpsQuickSetBase.TpsQuickFormModes _displayMode = TpsQuickSetBase.TpsQuickFormModes.Small;

		private Robotics.Dcl.Jogging _dclJogging;
		private TpsCoordMechUnits _mecCoord;
		private Control _parentControl;
		private System.Windows.Forms.Timer _timer; // this timer is used to azitate the coord arrow in the mec button
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TpsControl _guiControl;

		/// <summary>
		/// Pen in _coordColor used by DrawCoordRect; owned here and disposed in Dispose.
		/// </summary>
		private Pen _penCoordRect;
		private Color _coordColor = Color.Green;

        /// <summary>
        /// Builds the helpers and a disabled timer before storing the arguments and subscribing
        /// last. GeneralException goes to ReThrowException, and any other exception goes to
        /// GenerateException.
        /// </summary>
        public TpsMecUnit(Robotics.Dcl.Jogging dclJogging, Robotics.Dcl.Controller dclController, Control parentControl)
			:
			base()
		{
			try
			{
				this._tpsRM = new DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager();
				this._guiControl = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsControl();
				this._penCoordRect = new Pen(_coordColor);
				this._mecCoord = new DRAVEVIO.Robotics.Dcl.Motion.TpsCoordMechUnits(dclJogging);
				this._timer = new System.Windows.Forms.Timer();
				// 800 ms per tick, so one full draw-and-clear cycle of the frame takes 1.6 s.
				this._timer.Interval = 800;
				this._timer.Tick += new EventHandler(TimerEvent);
				// Stays off until AddActiveUpAndDownImage or CheckCoordination finds that
				// coordination exists.
				this._timer.Enabled = false;

				this._dclJogging = dclJogging;
				this._dclController = dclController;
				this._parentControl = parentControl;
				
				// These handlers marshal through _guiControl.Invoke before touching the button.
				this._dclJogging.ActiveMechUnitChanged += new EventHandler(Jogging_ActiveMechUnitChanged);
				this._dclJogging.ActiveMechUnitDataChanged += new Robotics.Dcl.Motion.MechUnitDataEventHandler(Jogging_ActiveMechUnitDataChanged);
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(this, "TpsMechUnit", ge);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "TpsMechUnit", ex);
			}
		}

		/// <summary>
		/// Sets only the up image, chosen by the active unit type, and clears the down image.
		/// </summary>
		public override void AddActiveUpAndDownImage()
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				Robotics.Dcl.Motion.MechUnitInfo info = this._dclJogging.ActiveMechUnit;

				switch (info.Type)
				{
					case MechanicalUnitType.ExternalSingleAxis:
						base.UpImage = TpsMechUnitImage.ExtSingleAxisButtonImage(false);
						base.DownImage = null;
						break;
					case MechanicalUnitType.ExternalMultiAxis:
						base.UpImage = TpsMechUnitImage.ExtMultiAxisButtonImage(false);
						base.DownImage = null;
						break;
					case MechanicalUnitType.Robot:
					// Robot and any type not listed get the robot image.
					default:
						base.UpImage = TpsMechUnitImage.TCPRobotButtonImage(false);
						base.DownImage = null;
						break;
				}
				// Starts the blinking right away when coordination already exists, without waiting
				// for a jogging event.
				this._timer.Enabled = this._dclJogging.CoordinationExist;
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(this, "AddActiveUpAndDownImage", ge);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "AddActiveUpAndDownImage", ex);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

    	public override void Init()
    	{
    	}

    	public override TpsQuickSetBase CreateOption(Control sender, Control QuickB)
    	{
    		try
    		{
    			// The finally block restores the default cursor even when creation throws.
    			Cursor.Current = Cursors.WaitCursor;
    			// Create the new static form.
    			if (this._qfrm == null)
    			{
    				Rectangle r = new Rectangle(0, 0, 0, 0);
    				// qbarY is the vertical centre of the button measured from the quick bar's
    				// top. Example: button at screen Y 200, height 40, quick bar top 100 gives 200
    				// + 20 - 100 = 120.
    				r = sender.RectangleToScreen(sender.ClientRectangle);
    				int qbarY = r.Y + sender.Height / 2 - QuickB.Top;

    				TpsQuickSetBase.TpsQuickBarInfo quickBarInfo = new TpsQuickSetBase.TpsQuickBarInfo(qbarY, QuickB.Left, QuickB.Top, 384);
    				// The form receives this object's timer and coordinate helper, so enabling the
    				// timer from either side affects both.
    				this._qfrm = new TpsMecUnitForm(this._dclJogging, this._dclController, this._displayMode, quickBarInfo, this._mecCoord, this._timer);
    				// Lets this object clear the parent's frame when the form turns the shared
    				// timer off.
    				this._qfrm.TimerEnabledChanged += new EventHandler(_qfrm_TimerEnabledChanged);
    				this._qfrm.QuickBarButton = sender;
    			}
    		}
    		catch (GeneralException ge)
    		{
    			ExceptionHelp.ReThrowException(this, "CreateOption", ge);
    		}
    		catch (Exception ex)
    		{
    			ExceptionHelp.GenerateException(this, "CreateOption", ex);
    		}
    		finally
    		{
    			Cursor.Current = Cursors.Default;
    		}
    		// Every later call returns the same form instance.
    		return this._qfrm;
    	}

		/// <summary>
		/// Saves the form's unit list and keeps its mode before the base close; the form is not
		/// disposed here.
		/// </summary>
		public override void CloseOption()
		{
			try
			{
				if (this._qfrm != null)
				{
					this._qfrm.StoreMechUnitList();
					this._displayMode = this._qfrm.Mode;
				}
				base.CloseOption();
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(this, "CloseOption", ge);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "CloseOption", ex);
			}
		}

		/// <summary>
		/// Draws a two-pixel frame in place on the bitmap, with an outer rectangle on the edge and
		/// an inner one inset by one pixel. Example: a 40x30 image gets rectangles (0,0,39,28) and
		/// (1,1,37,26).
		/// </summary>
		public void DrawCoordRect(Bitmap img)
		{
			try
			{
				using (Graphics g = Graphics.FromImage(img))
				{
                    g.DrawRectangle(this._penCoordRect, 0, 0, img.Width - 1, img.Height - 2);
					g.DrawRectangle(this._penCoordRect, 1, 1, img.Width - 3, img.Height - 4);
				}
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(this, "DrawCoordRect", ge);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "DrawCoordRect", ex);
			}
		}

		/// <summary>
		/// Assigns null first so the out parameter is set even when an exception is handled. It
		/// then picks the unpressed image by the active unit type, using the robot image for any
		/// unlisted type.
		/// </summary>
		public void RestoreImage(out Image img)
		{
			img = null;
			try
			{
				Robotics.Dcl.Motion.MechUnitInfo info = this._dclJogging.ActiveMechUnit;

				switch (info.Type)
				{
					case MechanicalUnitType.ExternalSingleAxis:
						img = TpsMechUnitImage.ExtSingleAxisButtonImage(false);
						break;
					case MechanicalUnitType.ExternalMultiAxis:
						img = TpsMechUnitImage.ExtMultiAxisButtonImage(false);
						break;
					case MechanicalUnitType.Robot:
					default:
						img = TpsMechUnitImage.TCPRobotButtonImage(false);
						break;
				}
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(this, "RestoreImage", ge);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "RestoreImage", ex);
			}
		}
        
		// --------------------------------------------------------------------
		// Jogging events
		// --------------------------------------------------------------------

		/// <summary>
		/// Checks coordination, updates parentcontrol image and starts/stops the timer.
		/// CheckCoordination is called from two methodes, therefore moved to method.
		/// </summary>
		private void CheckCoordination()
		{
			try
			{
				// Nothing is drawn or timed while the parent has no mech unit picture button.
				if (((IMrsAdaptions)this._parentControl).GetMechUnitPicBtnRef() != null)
				{
					if (this._dclJogging.CoordinationExist)//Gets true if there exist a TCPRobot,ExternalAxis,SingleAxis in a coordination scenario 
					{
						((IMrsAdaptions)this._parentControl).DrawCoordRect(true);
						((IMrsAdaptions)this._parentControl).GetMechUnitPicBtnRef().IsCoordinated = true;
						// From here each timer tick alternates the frame on and off.
						this._timer.Enabled = true;
					}
					else
					{
						((IMrsAdaptions)this._parentControl).DrawCoordRect(false);
						((IMrsAdaptions)this._parentControl).GetMechUnitPicBtnRef().IsCoordinated = false;
						// With the timer stopped no tick will redraw the frame, so the
						// invalidation below repaints the whole button.
						this._timer.Enabled = false;
						((TpsControl)((IMrsAdaptions)this._parentControl).GetMechUnitPicBtnRef()).Invalidate();//draws the complete control, paints image and coordination frame
					}
				}
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(this, "CheckCoordination", ge);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "CheckCoordination", ex);
			}
		}

		/// <summary>
		/// Each tick passes the same flag value to the form, when open, and to the parent's small
		/// image, then inverts it. With the flag starting true, ticks go draw, clear, draw.
		/// Exceptions go to HandleException.
		/// </summary>
		private void TimerEvent(object sender, System.EventArgs e)
		{
			try
			{
				// this will shift the dravevio's collaboration picture from ordinary button to coordinated one
                if (this._qfrm != null)
				{
					this._qfrm.InvokeOnTimerEvent(_updateOnTimerEvent);	// check invokes in mechunitform
				}
				((IMrsAdaptions)this._parentControl).DrawCoordRect(_updateOnTimerEvent);//updates parentcontrol small image		
				// Inverting only after both calls keeps the form and the small image in the same
				// phase.
				_updateOnTimerEvent = !_updateOnTimerEvent;
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "TimerEvent", ex);
			}
		}

		/// <summary>
		/// Raised by the form when it changes the shared timer; if the timer ended up disabled, the
		/// parent's frame is cleared.
		/// </summary>
		private void _qfrm_TimerEnabledChanged(object sender, EventArgs e)
		{
			try
			{
				if (!this._timer.Enabled) //if just says the timer has been disable
					((IMrsAdaptions)this._parentControl).DrawCoordRect(false);
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(this, "_qfrm_TimerEnabledChanged", ge);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_qfrm_TimerEnabledChanged", ex);
			}
		}

		/// <summary>
		/// Does nothing until a form exists. Otherwise it stores up and down images for the new
		/// unit type, then runs the button update and coordination check through Invoke.
		/// </summary>
		private void Jogging_ActiveMechUnitChanged(object sender, System.EventArgs args)
		{
			try
			{
				if (this._qfrm != null)
				{
					Robotics.Dcl.Motion.MechUnitInfo unitInfo = this._dclJogging.ActiveMechUnit;

					// set the new button image
					switch (unitInfo.Type)
					{
						case Robotics.Controllers.MotionDomain.MechanicalUnitType.ExternalSingleAxis:
							this.UpImage = TpsMechUnitImage.ExtSingleAxisButtonImage(false);
							this.DownImage = TpsMechUnitImage.ExtSingleAxisButtonImage(true);
							break;
						case Robotics.Controllers.MotionDomain.MechanicalUnitType.ExternalMultiAxis:
							this.UpImage = TpsMechUnitImage.ExtMultiAxisButtonImage(false);
							this.DownImage = TpsMechUnitImage.ExtMultiAxisButtonImage(true);
							break;
						case Robotics.Controllers.MotionDomain.MechanicalUnitType.Robot:
						default:
							this.UpImage = TpsMechUnitImage.TCPRobotButtonImage(false);
							this.DownImage = TpsMechUnitImage.TCPRobotButtonImage(true);
							break;
					}

					// Control.Invoke waits until the delegate has run; the two null elements
					// become its sender and args.
					this._guiControl.Invoke(new EventHandler(_Jogging_ActiveMechUnitChanged), new object[2]);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "Jogging_ActiveMechUnitChanged", ex);
			}
		}

		/// <summary>
		/// Copies the stored images onto the quick bar button, cast to TpsCtrlPicButtonEx, and then
		/// rechecks coordination.
		/// </summary>
		private void _Jogging_ActiveMechUnitChanged(object sender, System.EventArgs args)
		{
			try
			{
				if (this._qfrm != null)
				{
					if (this.Button != null)
					{
						((TpsCtrlPicButtonEx)(this.Button)).UpImage = base.UpImage;
						((TpsCtrlPicButtonEx)(this.Button)).DownImage = base.DownImage;
					}

					//Check if coordinated axes, starts the timer.
					CheckCoordination();
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_Jogging_ActiveMechUnitChanged", ex);
			}
		}

		/// <summary>
		/// Only a change with reason Limit triggers a coordination check, and other reasons are
		/// ignored. Unlike the active-unit path, this does not require the form to exist.
		/// </summary>
		private void Jogging_ActiveMechUnitDataChanged(MechUnit sender, MechUnitDataEventArgs args)
		{
			try
			{
				if (args.Reason == Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason.Limit)
				{
					this._guiControl.Invoke(new EventHandler(_Jogging_ActiveMechUnitDataChanged), new object[2]);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Jogging_ActiveMechUnitDataChanged", ex);
			}
			finally
			{
				// The cursor is reset whether or not work was marshalled.
				Cursor.Current = Cursors.Default;
			}
		}

		private void _Jogging_ActiveMechUnitDataChanged(object sender, System.EventArgs args)
		{
			try
			{
				// The wait cursor shows while CheckCoordination updates the button.
				Cursor.Current = Cursors.WaitCursor;
				CheckCoordination();
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Jogging_ActiveMechUnitDataChanged", ex);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		// --------------------------------------------------------------------
		// Cleanup
		// --------------------------------------------------------------------

		public override void Dispose()
		{
			// Unsubscribes from jogging first so no handler runs against released objects, then
			// stops and detaches the timer before disposing it.
			try
			{
				if (this._dclJogging != null)
				{
					// A new delegate removes the earlier one because delegate equality compares
					// target and method.
					this._dclJogging.ActiveMechUnitChanged -= new EventHandler(Jogging_ActiveMechUnitChanged);
					this._dclJogging.ActiveMechUnitDataChanged -= new Robotics.Dcl.Motion.MechUnitDataEventHandler(Jogging_ActiveMechUnitDataChanged);
				}

				if (this._timer != null)
				{
					this._timer.Enabled = false;
					this._timer.Tick -= new EventHandler(TimerEvent);
					this._timer.Dispose();
				}

				if (this._mecCoord != null)
				{
					this._mecCoord.Dispose();
					this._mecCoord = null;
				}

				// The form shares _timer and _mecCoord, which are already released at this point.
				if (this._qfrm != null)
				{
					this._qfrm.Dispose();
					this._qfrm = null;
				}
				if (_penCoordRect != null)
				{
					_penCoordRect.Dispose();
					_penCoordRect = null;
				}
				// The jogging and controller objects are only dereferenced here, not disposed.
				this._dclJogging = null;
				this._dclController = null;
				if (this._guiControl != null)
				{
					this._guiControl.Dispose();
				}
				this._guiControl = null;
			}
			catch (GeneralException ge)
			{
				ExceptionHelp.ReThrowException(this, "Dispose", ge);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Dispose", ex);
			}
		}
	} // <-- CLASS
} // <-- NAMESPACE
