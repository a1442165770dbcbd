/*
 * Keeps the jogging details panel, the row of mechanical-unit panels and the controller's jogging
 * state in step. The constructor wires button events from the form and the details panel, and
 * Install must then run to find the active unit's panel, attach the Jogging events and restore
 * detailed mode if the shared static flag is set. Clicks change motion mode, coordinate system,
 * supervision, increment and speed on the controller, holding Motion mastership for mode,
 * coordinate and supervision writes. Controller events are marshaled onto the UI thread through
 * Invoke and refresh the panel, and Dispose detaches the Jogging handlers.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.GTPU;
using DRAVEVIO.Robotics.GTPU.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Settings;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	internal class DetailedViewMediator : IDisposable
	{
		/// <summary>
		/// Stores the collaborators and subscribes to form and details-panel button events; the
		/// Jogging events are attached later in Install, not here.
		/// </summary>
		public DetailedViewMediator(
			TpsMecUnitForm mecUnitForm,  
			ArrayList panels, 
			PanelDetails panelDetails,
			Jogging dclJogging,
			DRAVEVIO.Robotics.Dcl.Controller dclController,
			IMechUnitsCached mechUnits)
		{
			_iMechUnitsCache = mechUnits;
			_panels = panels;
			_panelDetails = panelDetails;
			_dclJogging = dclJogging;
			_mecUnitForm = mecUnitForm;
			_dclController = dclController;

			_tpsRM = new TpsResourceManager();

			_penWhiteLine = new Pen(Color.White);
			_guiControl = new TpsControl();
			_panelDetails.Paint += new PaintEventHandler(_panelDetails_Paint);
		
			_mecUnitForm.DetailsButtonClicked             += new EventHandler(_mecUnitForm_DetailsButtonClicked);
			_panelDetails.CoordSystemButtonClicked        += new PanelDetails.CoordSystemEventHandler(_coordinateButton_Clicked);
			_panelDetails.MotionModeButtonClicked         += new PanelDetails.MotionModeEventHandler(_motionModeButton_Clicked);
			_panelDetails.IncrementalModeButtonClicked    += new EventHandler(_panelDetails_IncrementalModeButtonClicked);
			
			_grantCFG = _dclController.CheckUASRights("UAS_CFG_WRITE");
			_fpSettings = new TpsFPSystemSettings(string.Empty); 
			_uasViewLevel = _fpSettings.GetProperty("UASViewLevel", "level");

			// Without collision detection the supervision button click has no handler in this
			// class.
			if (_panelDetails.CollisionDetectionInstalled)
			{
				_panelDetails.SupervisionButtonClicked    += new EventHandler(_panelDetails_SupervisionButtonClicked);
			}
			// _activeMechUnit is not assigned until Install runs, so in the constructor this block
			// is skipped; Install sets the jog supervision status.
			if (_activeMechUnit!=null)
			{
				MechUnit mechUnit = (mechUnits.GetMechUnit(_activeMechUnit.MechUnitInfo));
				bool jogSupervisionStatus = false;
				if(mechUnit != null)
				{
					jogSupervisionStatus = mechUnit.JogSupervisionStatus;
				}
				_panelDetails.JogSupervisionStatus = jogSupervisionStatus;		
			}
			_panelDetails.IncrJogSpeedButtonClicked += new EventHandler(_panelDetails_IncrJogSpeedButtonClicked);
			_panelDetails.DecrJogSpeedButtonClicked += new EventHandler(_panelDetails_DecrJogSpeedButtonClicked);
		}

		/// <summary>
		/// Detaches the three Jogging handlers that Install attached, drops every collaborator
		/// reference, and disposes the pen and the TpsControl used as the Invoke target.
		/// </summary>
		public void Dispose()
		{
			try
			{
				if (_dclJogging != null)
				{
					_dclJogging.IncrementalModeTypeChanged -= new System.EventHandler(Jogging_IncrementalModeChanged);
					_dclJogging.ActiveMechUnitDataChanged -= new Dcl.Motion.MechUnitDataEventHandler(Jogging_ActiveMechUnitDataChanged);
					_dclJogging.ActiveMechUnitChanged -= new EventHandler(_dclJogging_ActiveMechUnitChanged);
				}

				_dclJogging = null;
				_dclController = null;
				_panels = null;
				_activeMechUnit = null;
				_mecUnitForm = null;
				_panelDetails = null;
   
				if (_penWhiteLine != null)
				{
                    _penWhiteLine.Dispose();
                    _penWhiteLine = null;
				}

				if (_guiControl != null)
				{
					_guiControl.Dispose();
				}
				_guiControl = null;
			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "Dispose", ex);				
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Dispose", ex);				
			}
		}

		#region public Properties & methods

		/// <summary>
		/// Gets a value indicating whether Details are active in the GUI.
		/// </summary>

		public bool DetailsActive
		{
			get {return _detailsActive;}
		}

		/// <summary>
		/// The setter only mirrors state onto the panel and never writes to _dclJogging. INC_NONE
		/// is never kept as the default: it turns the panel's increment off and stores INC_SMALL,
		/// so the next press of the incremental button turns on INC_SMALL. Any other value becomes
		/// the default and marks incremental mode as active.
		/// </summary>
		public IncrementalModeType DefaultIncrementalMode
		{
			get { return _defaultIncrementalMode; }
			set
			{
				if(value == IncrementalModeType.INC_NONE)
				{
                    _defaultIncrementalMode = IncrementalModeType.INC_SMALL;
                    _incrementalModeActive  = false;
					_panelDetails.IncrementalMode = IncrementalModeType.INC_NONE;
				}
				else
				{
                    _defaultIncrementalMode = value;
                    _incrementalModeActive  = true;
					_panelDetails.IncrementalMode = _defaultIncrementalMode; 
				}
			}
		}

		/// <summary>
		/// Requires _panels to hold a PanelMechUnit whose MechUnitInfo.Url equals the Url of
		/// _dclJogging.ActiveMechUnit; that panel becomes _activeMechUnit and is marked Active.
		/// </summary>
		public void Install()
		{
			try
			{
				MechUnitInfo activeUnit = _dclJogging.ActiveMechUnit;
				_panelDetails.SpeedRatio = _dclJogging.SpeedRatio;

				_dclJogging.ActiveMechUnitChanged             += new System.EventHandler(_dclJogging_ActiveMechUnitChanged);
				_dclJogging.IncrementalModeTypeChanged        += new System.EventHandler(Jogging_IncrementalModeChanged);
				_dclJogging.ActiveMechUnitDataChanged         += new Dcl.Motion.MechUnitDataEventHandler(Jogging_ActiveMechUnitDataChanged);

				foreach (PanelMechUnit mechUnit in _panels)
				{
					if (mechUnit.MechUnitInfo.Url == activeUnit.Url)
					{
						_activeMechUnit        = mechUnit;
                        _activeMechUnit.Active = true;
					}
					
					// Every panel whose own motion mode is an axis mode hides its
					// coordinate-system button, whether or not it is the active one.
					if(mechUnit.IsAxisMode(mechUnit.MotionModeType))
					{
						mechUnit.HideCoordSystemButton();
					}
				}

				// If no panel Url matched, _activeMechUnit is still null here, and the resulting
				// NullReferenceException goes to the general catch.
				_panelDetails.SelectMotionMode(_activeMechUnit.MotionModeType);
  				_panelDetails.SelectCoordinateSystem(_activeMechUnit.CoordinateSystem);
				MechUnit jogUnit = _iMechUnitsCache.GetMechUnit(_activeMechUnit.MechUnitInfo);
				// A unit missing from the cache shows supervision status as false.
				_panelDetails.JogSupervisionStatus = jogUnit != null && jogUnit.JogSupervisionStatus;

				// Assigning through the property keeps the panel and _incrementalModeActive in
				// line with the controller's current increment.
				DefaultIncrementalMode = _dclJogging.ActiveIncrement;    

				// The flag is static and so shared by all PanelMechUnit instances; a mediator
				// installed while details are on goes straight back into detailed mode.
				if(PanelMechUnit._detailsActive)
				{
					GotoDetailedMode();
				}			
			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "Install", ex);				
			}
			catch(Exception ex)
			{
	   			ExceptionHelp.GenerateException(this, "Install", ex);				
			}
		}

		/// <summary>
		/// Sets both the instance and the static flags, switches every panel to its detailed layout
		/// and shrinks all except the active one.
		/// </summary>
		public void GotoDetailedMode()
		{
			try
			{
				_detailsActive                   = true;
				PanelMechUnit._detailsActive     = true;

				foreach (PanelMechUnit mechUnit in _panels)
				{
					mechUnit.GotoDetailedMode();

					if (mechUnit != _activeMechUnit)
					{
						mechUnit.ResizeInactiveMechUnit();
					}
				}

				// Non-track units never get coordinate buttons; _updateMotionModes applies the
				// same rule again and adds an axis-mode check.
				if (_activeMechUnit.MechUnitInfo.Type != MechanicalUnitType.TRACK_MOTION)
				{
					_panelDetails.HideCoordinateSystemButtons();
				}

				// Clearing the previous unit keeps _updateDetailsPanel from resizing a unit that
				// the loop above has already shrunk.
				_previousActiveMechUnit = null;
				_updateDetailsPanel();

				_panelDetails.Show();
			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "GotoDetailedMode", ex);				
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GotoDetailedMode", ex);				
			}
		}


		/// <summary>
		/// Reset from Details Mode.
		/// </summary>

		public void ReturnFromDetailedMode()
		{
			try
			{
				// Clearing the static flag as well stops a later Install from re-entering detailed
				// mode.
				_detailsActive               = false;
				PanelMechUnit._detailsActive = false;

				foreach (PanelMechUnit mechUnit in _panels)
				{
					mechUnit.ReturnFromDetailedMode();
				}

				_panelDetails.Hide();
			}
			catch(GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "ReturnFromDetailedMode", ex);				
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "ReturnFromDetailedMode", ex);				
			}
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Passes on only motion-mode and coordinate-system changes and ignores other reasons.
		/// Control.Invoke runs the inner handler on the thread that owns _guiControl, passing the
		/// original sender and args so that Reason can be read there. The method returns early once
		/// Dispose has nulled _dclJogging.
		/// </summary>
		private void Jogging_ActiveMechUnitDataChanged(Dcl.Motion.MechUnit sender, Dcl.Motion.MechUnitDataEventArgs args)
		{
			try
			{
				if (_dclJogging == null)
				{
					return;
				}

				if (args.Reason == MechanicalUnitDataChangeReason.MOTION_MODE_CHANGED || 
                    args.Reason == MechanicalUnitDataChangeReason.COORD_SYSTEM_CHANGED)
				{
					_guiControl.Invoke(new EventHandler(_Jogging_ActiveMechUnitDataChanged), new object[] {sender, args});
				}
			}
			catch(Exception e)
			{
				Dcl.ExceptionHelp.HandleException(this, "Jogging_ActiveMechUnitDataChanged", e);
			}
		}


		/// <summary>
		/// The new value is read from _dclJogging, not from args. _updateMotionModes then runs for
		/// both reasons, because a motion-mode change can enter or leave an axis mode and so change
		/// coordinate-button visibility.
		/// </summary>
		private void _Jogging_ActiveMechUnitDataChanged(object sender, EventArgs args)
		{
			try
			{
				MechanicalUnitDataChangeReason reason = ((Dcl.Motion.MechUnitDataEventArgs)args).Reason;

                switch(reason)
				{
					case MechanicalUnitDataChangeReason.MOTION_MODE_CHANGED:
						_panelDetails.SelectMotionMode(_dclJogging.ActiveMotionMode);
						break;

					case MechanicalUnitDataChangeReason.COORD_SYSTEM_CHANGED:
						_panelDetails.SelectCoordinateSystem(_dclJogging.ActiveCoord);
						break;
				}

				_updateMotionModes();

				_panelDetails.Invalidate();
			}
			catch(Exception e)
			{
				Dcl.ExceptionHelp.GenerateException(this, "_Jogging_ActiveMechUnitDataChanged", e);	
			}
		}

		/// <summary>
		/// The incremental button sets the flag before it writes ActiveIncrement, so the change
		/// event it triggers is consumed here once and the flag is cleared. Only changes made
		/// elsewhere re-read the increment on the UI thread. Invoke gets two null arguments, which
		/// the inner handler ignores.
		/// </summary>
		private void Jogging_IncrementalModeChanged(object sender, EventArgs args)
		{
			try
			{
                 if (_dclJogging == null)
                 {
                     return;
                 }
				 
				if(_iHavePressedIncrementalModeButton)
				{
					_iHavePressedIncrementalModeButton = false;
				}
				else
				{
					_guiControl.Invoke(new EventHandler(_Jogging_IncrementalModeChanged), new object[2]);
				}			
			}
			catch(Exception e)
			{
				Dcl.ExceptionHelp.HandleException(this, "Jogging_IncrementalModeChanged", e);	
			}	
		}

		private void _Jogging_IncrementalModeChanged(object sender, EventArgs args)
		{
			try
			{
				DefaultIncrementalMode = _dclJogging.ActiveIncrement;
			}
			catch(Exception e)
			{
				Dcl.ExceptionHelp.GenerateException(this, "_Jogging_IncrementalModeChanged", e);	
			}
		}

		// The method paints a white line above the active mechunit 
		private void _panelDetails_Paint(object sender, PaintEventArgs e)
		{

			try
			{
				System.Drawing.Graphics g = e.Graphics;
				// Worked example: ConnectionPoint.X 30, Left 100, Offset -20 gives 110, which is
				// inside 0..470, so the line is drawn.
				int xConnectionPoint = (_activeMechUnit.ConnectionPoint.X + _activeMechUnit.Left + _mecUnitForm.Offset);

				if(xConnectionPoint>=0 && xConnectionPoint<=470)
				{
					// The line lies on row 0 of the details panel and spans the unit's width less
					// 3, converted to panel coordinates by subtracting _panelDetails.Left. With
					// Left 100, Offset -20, Width 80 and a panel Left of 0, it runs from x 141 to
					// x 218.
					g.DrawLine(
						_penWhiteLine,
						_activeMechUnit.Left       + 1 + _mecUnitForm.Offset + 60 - _panelDetails.Left,
						0,
						_activeMechUnit.Left       + _mecUnitForm.Offset + 60 + _activeMechUnit.Width - _panelDetails.Left - 2,
						0
						);
				}
			}
			catch(Exception ex)
			{
				Dcl.ExceptionHelp.HandleException(this, "_panelDetails_Paint", ex);	
			}
		}

		/// <summary>
		/// Passed as the close callback of the error message boxes; closing a box triggers no
		/// further action.
		/// </summary>
		private void GTPUMessageBox_Closed_Event(object sender, MessageBoxEventArgs e) 
		{
		} // end of GTPUMessageBox_Closed_Event

		// Toggles the GUI to/from Details mode
		private void _mecUnitForm_DetailsButtonClicked(object sender, EventArgs e)
		{
			try
			{
				if (_detailsActive)
				{
					ReturnFromDetailedMode();
				}
				else
				{
					GotoDetailedMode();
				}
			}
			catch (Exception ex)
			{
				Dcl.ExceptionHelp.HandleException(this, "_mecUnitForm_DetailsButtonClicked", ex);	
			}
		}

		/// <summary>
		/// Does nothing when the cached unit already uses the requested system. Otherwise it writes
		/// the change to the controller, then mirrors it on the panel and the details panel.
		/// releaseMaster becomes true only after RequestMaster returns, so the finally block
		/// releases only mastership that was obtained, even if the write fails. A GeneralException
		/// shows a localized error box.
		/// </summary>
		private void _coordinateButton_Clicked(CoordinateSystemType type)
		{
			bool releaseMaster = false;
			CoordinateSystemType current;
			CoordinateSystemType requested = CoordinateSystemType.GLOBAL;

			try
			{
				MechUnit mechUnit = _iMechUnitsCache.GetMechUnit(_activeMechUnit.MechUnitInfo);
				current   = mechUnit.CoordSystem;
				requested = type;

				if (current != requested)
				{
					_dclController.RequestMaster(DRAVEVIO.Robotics.Dcl.MastershipResource.Motion);
					releaseMaster = true;

					mechUnit.CoordSystem = requested;
					_activeMechUnit.CoordinateSystem = requested;
					_panelDetails.SelectCoordinateSystem(requested);
				}

			} 
			catch (GeneralException gex)
			{
				Dcl.ExceptionHelp.TraceHandledSystemExceptions(this, "_coordinateButton_Clicked", gex);
				GTPUMessageBox.Show(_mecUnitForm, new MessageBoxEventHandler(GTPUMessageBox_Closed_Event),
					_tpsRM.GetString("QUICKSE_TXT_ERRCHANGECOORDSYSTEM"), _tpsRM.GetString("QUICKSE_TXT_MECHUNITCAPTION"),
					MessageBoxIcon.Hand, MessageBoxButtons.OK);
			}
			catch (Exception ex)
			{
				Dcl.ExceptionHelp.HandleException("TpsMecUnitForm.cs", "_coordinateButton_Clicked", ex);
			}
			finally
			{
				if (releaseMaster)
				{
					_dclController.ReleaseMaster(DRAVEVIO.Robotics.Dcl.MastershipResource.Motion);
				}
			}
		} // end of _coordinateButton_Clicked

		/// <summary>
		/// Follows the same mastership and error pattern as the coordinate handler. After a change,
		/// axis modes hide the coordinate buttons, and any other mode shows them and reselects the
		/// unit's stored coordinate system.
		/// </summary>
		private void _motionModeButton_Clicked(Dcl.Motion.MotionModeType type)
		{
			bool releaseMaster = false;
			Dcl.Motion.MotionModeType current;
			Dcl.Motion.MotionModeType requested = Dcl.Motion.MotionModeType.AXIS_123;

			try
			{
				MechUnit mechUnit = _iMechUnitsCache.GetMechUnit(_activeMechUnit.MechUnitInfo);
				current   = mechUnit.MotionMode;
				requested = type;

				if (current != requested)
				{
					_dclController.RequestMaster(DRAVEVIO.Robotics.Dcl.MastershipResource.Motion);
					releaseMaster = true;

					mechUnit.MotionMode = requested;
					_activeMechUnit.MotionModeType = requested;
					_panelDetails.SelectMotionMode(requested);

					if (IsAxisMode(_activeMechUnit.MotionModeType))
					{
						_panelDetails.HideCoordinateSystemButtons();
					}
					else
					{
						_panelDetails.ShowCoordinateSystemButtons();
						_panelDetails.SelectCoordinateSystem(_activeMechUnit.CoordinateSystem);
					}
				}
			}
			catch (GeneralException gex)
			{
				Dcl.ExceptionHelp.TraceHandledSystemExceptions(this, "_motionModeButton_Clicked", gex);
				GTPUMessageBox.Show(_mecUnitForm, new MessageBoxEventHandler(GTPUMessageBox_Closed_Event),
					_tpsRM.GetString("QUICKSE_TXT_ERRCHANGEMOTIONMODE"), _tpsRM.GetString("QUICKSE_TXT_MECHUNITCAPTION"),
					MessageBoxIcon.Hand, MessageBoxButtons.OK);
			}
			catch (Exception ex)
			{
				Dcl.ExceptionHelp.HandleException("TpsMecUnitForm.cs", "_motionModeButton_Clicked", ex);
			}
			finally
			{
				if (releaseMaster)
				{
					_dclController.ReleaseMaster(DRAVEVIO.Robotics.Dcl.MastershipResource.Motion);
				}
			}
		} // end of _motionModeButton_Clicked

		/// <summary>
		/// The panel and _dclJogging.ActiveIncrement are always written together. Turning
		/// increments on uses _defaultIncrementalMode, which the setter never leaves at INC_NONE.
		/// </summary>
		private void _panelDetails_IncrementalModeButtonClicked(object sender, EventArgs e)
		{
			try
			{
				_iHavePressedIncrementalModeButton = true;
				if (_incrementalModeActive)
				{
					_panelDetails.IncrementalMode = IncrementalModeType.INC_NONE;
					_dclJogging.ActiveIncrement = IncrementalModeType.INC_NONE; 
					_incrementalModeActive = false;
				}	
				else if(!_incrementalModeActive)
				{
					_panelDetails.IncrementalMode = _defaultIncrementalMode;
					_dclJogging.ActiveIncrement = _defaultIncrementalMode;
					_incrementalModeActive = true;
				}			
			}
			catch (Exception ex)
			{
				Dcl.ExceptionHelp.HandleException(this, "_panelDetails_IncrementalModeButtonClicked", ex);	
			}
		}

		/// <summary>
		/// The panel flag is written only after SetMotionSupervision, so an exception escaping it
		/// leaves the toggle unchanged. A GeneralException shows a localized error box.
		/// </summary>
		private void _panelDetails_SupervisionButtonClicked(object sender, EventArgs e)
		{
			try
			{
				if (_panelDetails.MotionSupervision)
				{
					this.SetMotionSupervision(false);
					_panelDetails.MotionSupervision = false;
				}
				else
				{
					this.SetMotionSupervision(true);
					_panelDetails.MotionSupervision = true;
				}
			}
			catch (GeneralException gex)
			{
				Dcl.ExceptionHelp.TraceHandledSystemExceptions(this, "_panelDetails_SupervisionButtonClicked", gex);
				GTPUMessageBox.Show(_mecUnitForm, new MessageBoxEventHandler(GTPUMessageBox_Closed_Event),
					_tpsRM.GetString("QUICKSE_TXT_ERRJOGSUPERVISION"), _tpsRM.GetString("QUICKSE_TXT_MECHUNITCAPTION"),
					MessageBoxIcon.Hand, MessageBoxButtons.OK);
			}
			catch (Exception ex)
			{
				Dcl.ExceptionHelp.HandleException(this, "_panelDetails_SupervisionButtonClicked", ex);	
			}
		}
	
		/// <summary>
		/// Shows a localized access-denied box with no close callback; failures are passed to
		/// HandleException with an extra message.
		/// </summary>
		private void _showUASDeniedMessage()
		{
			try
			{
				GTPUMessageBox.Show(_mecUnitForm, null,
					_tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG"), _tpsRM.GetString("VIEWUAS_TXT_ACCDENIED"),
					MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
			}
			catch(Exception ex)
			{
				Dcl.ExceptionHelp.HandleException(this, "_showUASDeniedMessage", ex," Failed to open UAS denied message! ");
			}
		}

		/// <summary>
		/// Holds Motion mastership for the write to JogSupervisionEnabled, then broadcasts
		/// JOGSUPON_CHANGED through TafReflector, with the value as "True" or "False" from
		/// bool.ToString and with the unit. Mastership is released in the finally block only if
		/// RequestMaster returned.
		/// </summary>
		private void SetMotionSupervision(bool value)
		{
			bool releaseMaster = false;
			try
			{
				_dclController.RequestMaster(DRAVEVIO.Robotics.Dcl.MastershipResource.Motion);
				releaseMaster = true;
				_iMechUnitsCache.GetMechUnit(_activeMechUnit.MechUnitInfo).JogSupervisionEnabled = value;
				TafReflectionMessage message = new TafReflectionMessage("JOGSUPON_CHANGED", value.ToString(),
					_iMechUnitsCache.GetMechUnit(_activeMechUnit.MechUnitInfo));
				TafReflector.SendTafReflectorMessage(message);
			}
			catch(GeneralException ex)
			{
	   			ExceptionHelp.ReThrowException(this, "SetMotionSupervision", ex);				
			}
			catch(Exception ex)
			{
	   			ExceptionHelp.GenerateException(this, "SetMotionSupervision", ex);				
			}
			finally
			{
				if (releaseMaster)
				{
					_dclController.ReleaseMaster(DRAVEVIO.Robotics.Dcl.MastershipResource.Motion);
				}
			}
		}
		
		/// <summary>
		/// Marshals onto the thread that owns _mecUnitForm; the two null arguments are ignored by
		/// the inner handler.
		/// </summary>
		private void _dclJogging_ActiveMechUnitChanged(object sender, EventArgs e)
		{
			try
			{
				_mecUnitForm.Invoke(new EventHandler(_handleActiveMechUnitChanged), new object[2]);	     
			}
			catch(GeneralException ex)
			{
	   			ExceptionHelp.ReThrowException(this, "_dclJogging_ActiveMechUnitChanged", ex);				
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_dclJogging_ActiveMechUnitChanged", ex);				
			}
		}

		/// <summary>
		/// Both the old and the new active panel must be non-null, or setting Active throws into
		/// the catch. Outside detailed mode only the Active flags change; inside it,
		/// _updateDetailsPanel shrinks the old panel and enlarges the new one.
		/// </summary>
		private void _handleActiveMechUnitChanged(object sender, EventArgs e)
		{
			try
			{
				_previousActiveMechUnit = _activeMechUnit;
				_activeMechUnit         = _getPanelMechUnit(_dclJogging.ActiveMechUnit);

                _previousActiveMechUnit.Active = false;
                _activeMechUnit.Active         = true;

				if (_detailsActive)
				{
					_updateDetailsPanel();
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_handleActiveMechUnitChanged", ex);				
			}
		}

		/// <summary>
		/// Returns the first non-null panel whose Url matches. An empty Url and a failed search are
		/// both thrown inside and handed by the method's own catch to GenerateException; in either
		/// case panel is still null at the return.
		/// </summary>
		private PanelMechUnit _getPanelMechUnit(MechUnitInfo mechUnitInfo)
		{
			PanelMechUnit panel = null;
			try
			{
				if (mechUnitInfo.Url == string.Empty)
				{
					throw new ArgumentException("mechUnitInfo has empty Url", "mechUnitInfo");
				}

				foreach (PanelMechUnit panelUnit in _panels)
				{
					if (panelUnit==null)
						continue;

					if (panelUnit.MechUnitInfo.Url == mechUnitInfo.Url)
					{
						panel = panelUnit;
						break;
					}
				}

				if (panel == null)
				{
					throw new ApplicationException("Could not find any PanelMechUnit for URL: " + mechUnitInfo.Url);
				}
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_getPanelMechUnit", ex);				
			}
			return panel;
		}

		/// <summary>
		/// Exactly AXIS_123, AXIS_456 and AXIS_SINGLE count as axis modes; any other mode returns
		/// false.
		/// </summary>
		private bool IsAxisMode(Dcl.Motion.MotionModeType mode)
		{			
			return (mode == Dcl.Motion.MotionModeType.AXIS_123) || (mode == Dcl.Motion.MotionModeType.AXIS_456) || (mode == Dcl.Motion.MotionModeType.AXIS_SINGLE);			
		}

		private void _updateDetailsPanel()
		{
			try
			{
				// The old unit is shrunk only when it differs from the active one, so reselecting
				// the same unit never shrinks the active panel.
				if (_previousActiveMechUnit != null
				    && _previousActiveMechUnit != _activeMechUnit)
				{
					_previousActiveMechUnit.ResizeInactiveMechUnit();
				}

				if (_activeMechUnit != null)
				{
					_activeMechUnit.ResizeActiveMechUnit();

					// Sets the list of valid motion modes before the active unit's mode is
					// selected further down.
					_panelDetails.ValidMotionModes(_activeMechUnit.MotionModes);

					_updateMotionModes();

				   	if (_panelDetails.ShowJogSupervision)
					{
                        // Supervision state is copied only when the panel shows that control and
                        // the unit is in the cache.
                        MechUnit unit = _iMechUnitsCache.GetMechUnit(_activeMechUnit.MechUnitInfo);
                        
                        if (unit != null)
                        {
                            _panelDetails.MotionSupervision = unit.JogSupervisionEnabled;
                        }
					}

					_panelDetails.SelectMotionMode(_activeMechUnit.MotionModeType);
				}

				// Invalidate schedules a repaint, so the Paint handler redraws the white line
				// under the new active unit.
				_panelDetails.Invalidate();
			}
			catch(GeneralException ex)
			{				
				ExceptionHelp.ReThrowException(this, "_updateDetailsPanel", ex);
			}
			catch(Exception ex)
			{				
				ExceptionHelp.GenerateException(this, "_updateDetailsPanel", ex);
			}
		}

		private void _updateMotionModes()
		{
			try
			{
				// Coordinate buttons show only for a TRACK_MOTION unit that is not in an axis
				// mode. For example, a track unit in AXIS_123 hides them, and a non-track unit
				// always hides them.
				if (_activeMechUnit.MechUnitInfo.Type != MechanicalUnitType.TRACK_MOTION || this.IsAxisMode(_dclJogging.ActiveMotionMode))
				{
					_panelDetails.HideCoordinateSystemButtons();
				}
				else
				{
					_panelDetails.ShowCoordinateSystemButtons();
					_panelDetails.SelectCoordinateSystem(_dclJogging.ActiveCoord);
				}
			}
			catch(GeneralException ex)
			{
				Dcl.ExceptionHelp.ReThrowException(this, "_updateMotionModes", ex);
			}
			catch(Exception ex)
			{
				Dcl.ExceptionHelp.GenerateException(this, "_updateMotionModes", ex);
			}
		}

		private void _panelDetails_IncrJogSpeedButtonClicked(object sender, EventArgs e)
		{
			try
			{              
				// Steps by 10 and caps at 100: 90 becomes 100, while 95 would give 105 and is
				// ignored, so 95 stays. The controller and the panel are updated together.
				int newSpeedRatio = (_dclJogging.SpeedRatio+10);
				if(newSpeedRatio<101)
				{
					_dclJogging.SpeedRatio = newSpeedRatio;
					_panelDetails.SpeedRatio = newSpeedRatio;
				}
			}
			catch (Exception ex)
			{
				Dcl.ExceptionHelp.HandleException(this, "_panelDetails_IncrJogSpeedButtonClicked", ex);	 
			}
		} // end of _panelDetails_IncrJogSpeedButtonClicked

		private void _panelDetails_DecrJogSpeedButtonClicked(object sender, EventArgs e)
		{
			try
			{             
				// The speed must stay above zero; for example, 10 minus 10 gives 0 and is ignored,
				// so 10 stays at 10, while 15 can still step down to 5.
				int newSpeedRatio = (_dclJogging.SpeedRatio-10);
				if(newSpeedRatio>0)
				{
   					_dclJogging.SpeedRatio = newSpeedRatio;
					_panelDetails.SpeedRatio = newSpeedRatio;
				}
			}
			catch (Exception ex)
			{
				Dcl.ExceptionHelp.HandleException(this, "_panelDetails_DecrJogSpeedButtonClicked", ex);	 
			}
		} // end of _panelDetails_DecrJogSpeedButtonClicked

        #endregion

        #region Private and protected members

        private ArrayList           _panels;
		private PanelDetails        _panelDetails;
		/// <summary>
		/// The panel matching Jogging.ActiveMechUnit; null until Install finds it, then replaced on
		/// each ActiveMechUnitChanged.
		/// </summary>
		private PanelMechUnit       _activeMechUnit;
		/// <summary>
		/// The panel that was active before the last change, set in _handleActiveMechUnitChanged
		/// and cleared in GotoDetailedMode; _updateDetailsPanel shrinks it.
		/// </summary>
		private PanelMechUnit       _previousActiveMechUnit;
		private Jogging             _dclJogging;
		private TpsMecUnitForm      _mecUnitForm;
		private Dcl.Controller      _dclController;
		private TpsResourceManager  _tpsRM;
		/// <summary>
		/// Never INC_NONE after the setter has run, because INC_SMALL takes its place.
		/// </summary>
		private IncrementalModeType _defaultIncrementalMode;

		/// <summary>
		/// True while the panel shows an increment other than INC_NONE; changed by the setter and
		/// by the incremental button.
		/// </summary>
		private bool                _incrementalModeActive;
		private bool                _detailsActive;
		/// <summary>
		/// One-shot flag that suppresses the single change event caused by the incremental button's
		/// own write.
		/// </summary>
		private bool                _iHavePressedIncrementalModeButton;
		/// <summary>
		/// Used only as the Invoke target for the motion-data and increment callbacks.
		/// </summary>
		private TpsControl          _guiControl;
		private Pen                 _penWhiteLine;
		private string              _uasViewLevel = string.Empty;
		private IMechUnitsCached    _iMechUnitsCache;
		private Dcl.Controller.Grant _grantCFG;
		private TpsFPSystemSettings _fpSettings;

		#endregion
	}
}
