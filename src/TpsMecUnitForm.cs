/*
 * Shows one panel per mechanical unit reported by the Jogging service and lets the user pick the
 * active unit and change its motion mode, coordinate system, tool and work object through in-form
 * dialogs, with Motion mastership requested around each write. The constructor sizes the form,
 * builds the controls and a CoordinationMediator, then Install creates the panels and draws a
 * connector line from the active panel to the quick bar. Controller events, reflector messages and
 * execution stops are marshalled to the GUI thread and refresh panels through Jogging_Update and
 * UpdateCoordinationIndication. MechUnit objects are cached by name and shared with the mediator,
 * which switches coordination off and back on.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;

namespace DRAVEVIO.Robotics.Tps.Controls 
{
	/// <summary>
	/// Quick-set form for mechanical units. Through IMechUnitsCached it hands out cached MechUnit
	/// objects to its helpers, and through IPendingEventHandlerObjects it keeps a locked list of
	/// objects that other code registers while event handling is pending.
	/// </summary>
	internal class TpsMecUnitForm : TpsQuickSetBase,
		IDisposable, DRAVEVIO.Robotics.Tps.Controls.IMechUnitsCached, IPendingEventHandlerObjects
	{

		/// <summary>
		/// Raised at the end of every UpdateCoordinationIndication call, after the blink timer's
		/// Enabled flag has been set, whether or not the flag actually changed.
		/// </summary>
		public event EventHandler TimerEnabledChanged;
		/// <summary>
		/// Raised by _detailsButton_Click after the form has been resized and the details button
		/// relabelled. That handler reads PanelMechUnit._detailsActive but does not change it.
		/// </summary>
		public event EventHandler DetailsButtonClicked;
		/// <summary>
		/// Raised by _coordinationButton_Click. The CoordinationMediator subscribes to it in its
		/// constructor and toggles coordination off and on in response.
		/// </summary>
		public event EventHandler CoordinationButton_Clicked;

		/// <summary>
		/// Vertical offset subtracted when placing the scroll arrows. With a form height of 320 and
		/// an arrow height of 40, the Y position is 80 - 20 - 40 + 20 = 40.
		/// </summary>
		private const int ANCHOR_Y = 40;
		/// <summary>
		/// Also used outside the X axis: it is the minimum margin ShowDialog leaves around a
		/// dialog, and the height that each added panel contributes when sort buttons are present.
		/// </summary>
		private const int X_PADDING = 20;

		/// <summary>
		/// Width the form returns to in Small mode after a dialog or a message box closes. The
		/// handlers widen it to LARGE_WIDTH or to the dialog width beforehand.
		/// </summary>
		private const int SmallWidth = 250;
		/// <summary>
		/// Top coordinate for the tool and work object lists. Those lists are centred only
		/// horizontally.
		/// </summary>
		private const int ListTop = 105;

		#region Member variables

		/// <summary>
		/// Created in InitializeComponent, because it needs the coordination button and the Jogging
		/// and Controller objects. It is disposed in Dispose before the MechUnit cache is emptied.
		/// </summary>
		private CoordinationMediator _coordinationMediator;
		private TpsResourceManager _tpsRM;

		/// <summary>
		/// Fixed-size viewport that clips _mrsCtrlMechUnits. Scrolling moves the inner strip, not
		/// this panel.
		/// </summary>
		private Panel _panelMechUnits;
		/// <summary>
		/// Strip that holds the PanelMechUnit controls at 155-pixel steps. Its Left becomes
		/// negative as the user scrolls right, and that value is exposed through Offset.
		/// </summary>
		private TpsControl _mrsCtrlMechUnits;
		/// <summary>
		/// Panel whose button opened the current selection dialog. The Closed handlers write the
		/// chosen mode, system, tool or work object back to this panel and to its MechUnit.
		/// </summary>
		private PanelMechUnit _panelMechUnitSelection;
		private TpsCtrlScrollButton _tpsCtrlScrollButtonLeft;
		private TpsCtrlScrollButton _tpsCtrlScrollButtonRight;

		/// <summary>
		/// Either Large or Small. It decides the viewport width, whether the strip is centred, and
		/// whether dialogs and message boxes temporarily change the form width.
		/// </summary>
		private TpsQuickSetBase.TpsQuickFormModes _mode;

		private DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo _activeMechUnit;
		/// <summary>
		/// Unit the connector line was last drawn to. _DrawLineAndErasePrev repaints that path in
		/// BackColor before drawing the new one.
		/// </summary>
		private DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo _prevMechUnit;

		private Jogging _dclJogging;
		private Controller _dclController;
		private DRAVEVIO.Robotics.Dcl.Motion.TpsCoordMechUnits _mecCoord;
		/// <summary>
		/// Timer passed in by the caller. This form only switches its Enabled flag, and
		/// InvokeOnTimerEvent applies the blink state to the panels.
		/// </summary>
		private System.Windows.Forms.Timer _blinkTimer;


		/// <summary>
		/// At most one dialog is open at a time. ShowDialog does nothing while this is set, and
		/// only TpsUserControlActiveDialog_Closed clears it.
		/// </summary>
		private TpsControl _tpsUserControlActiveDialog;

		private DRAVEVIO.Robotics.Dcl.Rapid.RapidDataBrowser _dataBrowser;
		/// <summary>
		/// PanelMechUnit objects in left-to-right display order. The move-arrow handlers reorder
		/// it, and StoreMechUnitList saves it by name.
		/// </summary>
		private ArrayList _panels;
		private DRAVEVIO.Robotics.Dcl.Rapid.Rapid _rapid;
		/// <summary>
		/// Enabled flags of the form's child controls, in Controls order, captured before a dialog
		/// is added. They are restored by position, so the Controls collection must be in the same
		/// order when the dialog closes.
		/// </summary>
		private List<bool> _enableStates;

		// buttons
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _detailsButton;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _coordinationButton;

		// Details panel
		private PanelDetails _panelDetails;

		// Details view Manager
		private DetailedViewMediator _dvManager;

		/// <summary>
		/// Created lazily by GetMechUnit and keyed by MechUnitInfo.Name, so every caller asking for
		/// the same name gets the same MechUnit object. All entries are disposed in Dispose.
		/// </summary>
		private System.Collections.Hashtable _htMechUnits = null;

		/// <summary>
		/// Persistent settings store for the panel order. It is used only when there are more than
		/// three mechanical units.
		/// </summary>
		private DRAVEVIO.Robotics.Tps.Settings.FPQuickSetSysSettings _fpSysSettings = null;

		// Object holders for IPendingEventHandlerObjects
		private ArrayList _pendingObjects;

		// Coordinate systems of the coordinated mech units before coordination was switched off
		private static DRAVEVIO.Robotics.Controllers.RapidDomain.CoordinateSystemType[] previousMechUnitsCoordSystem;


		#endregion //member

		/// <summary>
		/// Carries the GTPUMessageBox.Show arguments across BeginInvoke, so that ShowMsgAsynch can
		/// show the box later on the GUI thread.
		/// </summary>
		private class MsgEventArgs : EventArgs
		{
			public Control Parent;
			public MessageBoxEventHandler Handler;
			public string Msg;
			public string Caption;
			public MessageBoxIcon Icon;
			public MessageBoxButtons Buttons;

			public MsgEventArgs(Control parent, MessageBoxEventHandler handler, string msg, string caption, MessageBoxIcon icon, MessageBoxButtons buttons)
			{
				Parent = parent;
				Handler = handler;
				Msg = msg;
				Caption = caption;
				Icon = icon;
				Buttons = buttons;
			}
		}
		#region Properties


		/// <summary>
		/// Left edge of the panel strip inside the viewport. It is 0 when unscrolled, -155 after
		/// one click on the right arrow, and can be positive when the strip is centred in Large
		/// mode.
		/// </summary>
		public int Offset
		{
			get { return this._mrsCtrlMechUnits.Left; }
		}

		#endregion // properties

		#region Methods

		// IMechUnitsCached Members
		public DRAVEVIO.Robotics.Dcl.Motion.MechUnit GetMechUnit(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechInfo)
		{
			const string SRCFILE = "TpsMechUnitForm.cs";
			const string SRCFUNC = "GetMechUnit";

			DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechunit = null;

			try
			{
				
				// The cache is built on the first lookup, so lookups made before Install, such as
				// those from the CoordinationMediator constructor, also populate it.
				if (_htMechUnits == null)
				{
					_htMechUnits = new System.Collections.Hashtable();
				}

				// The lookup uses the name alone: two MechUnitInfo values with the same Name share
				// one MechUnit. A missing name creates and stores a new MechUnit.
				if (_htMechUnits.Contains(mechInfo.Name))
				{
					mechunit = (DRAVEVIO.Robotics.Dcl.Motion.MechUnit)_htMechUnits[mechInfo.Name];
				}
				else
				{
					mechunit = new DRAVEVIO.Robotics.Dcl.Motion.MechUnit(mechInfo);
					_htMechUnits.Add(mechInfo.Name, mechunit);
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(SRCFILE, SRCFUNC, ex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(SRCFILE, SRCFUNC, ex);
			}
			return mechunit;
		}
		#endregion 

		#region IPendingEventHandlerObjects
		// Guards _pendingObjects.
		private System.Object _lockPendingObjects = new System.Object();

		/// <summary>
		/// Adds under the lock and creates the list on the first call. ArrayList.Add accepts
		/// duplicates, so one object added twice needs two removals.
		/// </summary>
		void IPendingEventHandlerObjects.AddPendingObject(Object obj)
		{
			lock (_lockPendingObjects)
			{
				if (_pendingObjects == null)
				{
					_pendingObjects = new ArrayList();
				}
				_pendingObjects.Add(obj);
			}
		}

		/// <summary>
		/// Removes only the first matching entry. If nothing was ever added, the list is still null
		/// and the call does nothing.
		/// </summary>
		void IPendingEventHandlerObjects.RemovePendingObject(Object obj)
		{
			lock (_lockPendingObjects)
			{
				if (_pendingObjects != null)
				{
					_pendingObjects.Remove(obj);
				}
			}
		}

		#endregion

		#region Init

		/// <summary>
		/// Order matters here. SetSize runs before InitializeComponent because the button positions
		/// are computed from Width and Height, and InitializeComponent creates _dvManager and the
		/// mediator, which Install relies on. Event subscriptions come last, so no controller event
		/// reaches a form without panels.
		/// </summary>
		public TpsMecUnitForm(Jogging dclJogging, Controller dclController, TpsQuickFormModes mode, TpsQuickBarInfo qBarInfo,
            TpsCoordMechUnits mecCoord, System.Windows.Forms.Timer timer)
			: base(mode, qBarInfo)
		{
			const string SRCFUNC = "TpsMecUnitForm";

			try
			{
				// Make local copies of resource managers
				this._tpsRM = new TpsResourceManager();

				// Remember the dll's
				this._dclController = dclController;
				this._dclJogging = dclJogging;

				//	Init the member variables
				this._dataBrowser = new DRAVEVIO.Robotics.Dcl.Rapid.RapidDataBrowser();
				this._mecCoord = mecCoord;
				this._blinkTimer = timer;
				this._panels = new ArrayList();

				this._rapid = new DRAVEVIO.Robotics.Dcl.Rapid.Rapid();

				this._fpSysSettings = new DRAVEVIO.Robotics.Tps.Settings.FPQuickSetSysSettings();

				// The Large layout is chosen when there are several units or when the static
				// details flag shared through PanelMechUnit is already on. Install may switch
				// _mode back to Small for a single unit.
				if (this._mecCoord.NrOfMechUnits > 1 || PanelMechUnit._detailsActive)
				{
					this._mode = TpsQuickFormModes.Large;
					SetSize(TpsQuickFormModes.Large);
				}
				else
				{
					this._mode = TpsQuickFormModes.Small;
					SetSize(TpsQuickFormModes.Small);
				}

				//	Initialize the gui components in the form
				this.InitializeComponent();

				// Init the form first time
				this.Init();

				//	Install and update the form
				this.Install();

				// Connect line to active mech unit
				_prevMechUnit = GetActiveMechUnit();
				// Both arguments name the active unit, so the same path is painted first in
				// BackColor and then in BorderColor, which leaves the connector drawn to the
				// active panel.
				_DrawLineAndErasePrev(_prevMechUnit, GetActiveMechUnit());

				// install the tafreflectoreventhandler
				TafReflector.SubscribeCategory(this, new TafReflectorEventHandler(TafReflector_TafReflectorMessage),
					new string[] { "JOGGING_SETTINGS" });

				//	Append event handlers
				this._dclJogging.ActiveMechUnitChanged += new EventHandler(this.Jogging_ActiveMechUnitChanged);
				// These controller events can arrive off the GUI thread. The handlers check
				// IsDisposed and marshal their work with Invoke.
				this._dclJogging.ActiveMechUnitDataChanged += new MechUnitDataEventHandler(this.Jogging_ActiveMechUnitDataChanged);
				// Only ExecutionStop is acted on. It triggers a refresh of the active unit's
				// panel.
				this._rapid.ExecutionChange += new Rapid.ExecutionChangeHandler(this._OnRapid_ExecutionChange);


			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Places controls from the Width and Height already set by SetSize. The details button
		/// sits 8 pixels from the bottom-right corner, and the coordination button sits 6 pixels to
		/// its left (Width - 204 - 204 - 14). The mediator is created here and fills the MechUnit
		/// cache for every unit. _dvManager receives the _panels list by reference while it is
		/// still empty, and Install fills it later. BringToFront keeps the details panel and both
		/// buttons above the mech unit viewport.
		/// </summary>
		private void InitializeComponent()
		{
			const string SRCFUNC = "InitializeComponent";
			try
			{
				this.CmdHalfOrDoubleVisible = false;

				this._panelMechUnits = new Panel();
				this._mrsCtrlMechUnits = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsControl();
				this._tpsCtrlScrollButtonLeft = new TpsCtrlScrollButton();
				this._tpsCtrlScrollButtonRight = new TpsCtrlScrollButton();
				this._detailsButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
				this._coordinationButton = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();


				this._panelDetails = new PanelDetails(this._dclController);

				//	Location
				this._tpsCtrlScrollButtonLeft.Location = new Point(2, (this.Height / 4) - (this._tpsCtrlScrollButtonLeft.Height / 2) - ANCHOR_Y + X_PADDING);
				this._tpsCtrlScrollButtonLeft.ScrollDirection = TpsCtrlScrollButton.Direction.Left;
				this._tpsCtrlScrollButtonLeft.Click += new EventHandler(this._tpsCtrlScrollButtonLeft_Click);

				this._tpsCtrlScrollButtonRight.Location = new Point(518, (this.Height / 4) - (this._tpsCtrlScrollButtonRight.Height / 2) - ANCHOR_Y + X_PADDING);
				this._tpsCtrlScrollButtonRight.ScrollDirection = TpsCtrlScrollButton.Direction.Right;
				this._tpsCtrlScrollButtonRight.Click += new EventHandler(this._tpsCtrlScrollButtonRight_Click);

				this._panelMechUnits.Location = new Point(60, 15);
				this._panelMechUnits.BackColor = Color.White;
				this._panelMechUnits.Controls.Add(this._mrsCtrlMechUnits);
				this._panelMechUnits.Size = new Size(470, 281);

				this._mrsCtrlMechUnits.Location = new Point(0, 0);
				this._mrsCtrlMechUnits.Size = new Size(450, 281);


				_detailsButton.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
				_detailsButton.Size = new Size(204, 40);
				_detailsButton.Location =
					new Point(this.Width - _detailsButton.Width - 8, this.Height - _detailsButton.Height - 8);
				_detailsButton.Click += new EventHandler(this._detailsButton_Click);

				_coordinationButton.Font = DRAVEVIO.Robotics.Tps.Windows.Forms.TpsFont.Font12b;
				_coordinationButton.Size = new Size(204, 40);
				_coordinationButton.Location = new Point(this.Width - _detailsButton.Width - _coordinationButton.Width - 14,
					this.Height - _detailsButton.Height - 8);
				_coordinationButton.Text = this._tpsRM.GetString("QUICKSE_TXT_COORDOFF");
				_coordinationButton.Click += new EventHandler(this._coordinationButton_Click);
				_coordinationButton.Visible = false;

				this._coordinationMediator = new CoordinationMediator(this, this._coordinationButton, this._dclJogging, this._dclController);

				this._panelDetails.Location = new Point(5, 196);
				this._panelDetails.Hide();


				this.Location = new Point(0, 40);
				this.Controls.Add(this._panelMechUnits);
				this.Controls.Add(this._tpsCtrlScrollButtonLeft);
				this.Controls.Add(this._tpsCtrlScrollButtonRight);

				this.Controls.Add(this._detailsButton);
				this.Controls.Add(this._panelDetails);
				this.Controls.Add(this._coordinationButton);
				// Create manager object which keeps track of mech unit panels
				this._dvManager = new DetailedViewMediator(this, this._panels, this._panelDetails, this._dclJogging, this._dclController, this);

				// Make the details panel visible when the form starts
				this._panelDetails.BringToFront();
				// Bring the buttons up front so they are visible
				this._coordinationButton.BringToFront();
				this._detailsButton.BringToFront();
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		#endregion //init

		#region Dispose

		/// <summary>
		/// Teardown order: controller and reflector events are unhooked first, so no handler runs
		/// on a half-disposed form. The mediator is disposed, which removes its MechUnit handlers,
		/// before the cached MechUnit objects are disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			const string SRCFUNC = "Dispose";
			try
			{
				// Once the form reports IsDisposed, later calls skip all cleanup, including the
				// base call.
				if (!this.IsDisposed)
				{
					if (disposing)
					{
						// The handler delegate is rebuilt for unsubscription. Removal matches on
						// target and method, so it pairs with the subscription made in the
						// constructor.
						TafReflector.UnsubscribeCategory(this, new TafReflectorEventHandler(this.TafReflector_TafReflectorMessage),
							new string[] { "JOGGING_SETTINGS" });

						if (this._dclJogging != null)
						{
							this._dclJogging.ActiveMechUnitChanged -= new EventHandler(this.Jogging_ActiveMechUnitChanged);
							this._dclJogging.ActiveMechUnitDataChanged -= new MechUnitDataEventHandler(this.Jogging_ActiveMechUnitDataChanged);
						}

						this.CloseDialog();

						if (this._fpSysSettings != null)
						{
							this._fpSysSettings.Dispose();
							this._fpSysSettings = null;
						}

						if (this._dataBrowser != null)
						{
							this._dataBrowser.Dispose();
							this._dataBrowser = null;
						}

						this._dclJogging = null;
						this._dclController = null;

						if (this._tpsCtrlScrollButtonLeft != null)
						{
							this._tpsCtrlScrollButtonLeft.Dispose();
							this._tpsCtrlScrollButtonLeft = null;
						}

						if (this._tpsCtrlScrollButtonRight != null)
						{
							this._tpsCtrlScrollButtonRight.Dispose();
							this._tpsCtrlScrollButtonRight = null;
						}

						if (this._coordinationButton != null)
						{
							this._coordinationButton.Dispose();
							this._coordinationButton = null;
						}

						if (this._coordinationMediator != null)
						{
							this._coordinationMediator.Dispose();
							this._coordinationMediator = null;
						}

						if (this._rapid != null)
						{
							// Unhooked before disposal, so an execution event cannot Invoke onto a
							// form that is shutting down.
							this._rapid.ExecutionChange -= new Rapid.ExecutionChangeHandler(this._OnRapid_ExecutionChange);
							this._rapid.Dispose();
							this._rapid = null;
						}

						if (_dvManager != null)
						{
							this._dvManager.Dispose();
							this._dvManager = null;
						}

						if (this._panelDetails != null)
						{
							this._panelDetails.Dispose();
							this._panelDetails = null;
						}

						if (this._mrsCtrlMechUnits != null)
						{
							this._mrsCtrlMechUnits.Dispose();
							this._mrsCtrlMechUnits = null;
						}

						if (this._panelMechUnits != null)
						{
							this._panelMechUnits.Dispose();
							this._panelMechUnits = null;
						}

                        // Each MechUnit object in the cache is disposed here. The form owns them,
                        // since the mediator only subscribed to them and has already unsubscribed.
                        foreach (System.Collections.DictionaryEntry entry in this._htMechUnits)
                        {
                            DRAVEVIO.Robotics.Dcl.Motion.MechUnit mu = entry.Value as DRAVEVIO.Robotics.Dcl.Motion.MechUnit;
                            mu.Dispose();
                            mu = null;
                        }
                        this._htMechUnits.Clear();

						this._htMechUnits = null;
					}
					base.Dispose(disposing);
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}
		#endregion //dispose

		#region Store Methods

		/// <summary>
		/// Saves the current left-to-right panel order by unit name. This happens only with more
		/// than three units, which is also the only case in which Install reads the list back and
		/// the panels have sort arrows.
		/// </summary>
		public void StoreMechUnitList()
		{
			const string SRCFUNC = "StoreMechUnitList";
			try
			{
				// Store MechUnit list only if more than 3 mechunits 
				if (this._mecCoord.NrOfMechUnits > 3)
				{
					string[] mechUnits = new string[this._panels.Count];
					for (int i = 0; i < this._panels.Count; i++)
					{
						mechUnits[i] = ((PanelMechUnit)this._panels[i]).MechUnitInfo.Name;
					}
					this._fpSysSettings.StoreMechUnitPanelList(mechUnits);
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}
		#endregion

		#region private methods

		private void Install()
		{
			const string SRCFUNC = "Install";

			try
			{
                // The inherited right caption label is removed before the panels are built.
                if (this.Controls.Contains(this._lblRightCaption))
				{
					this.Controls.Remove(this._lblRightCaption);
				}

				// With details on and a single unit, the Small layout is kept even though the
				// constructor picked Large.
				if (PanelMechUnit._detailsActive && this._mecCoord.NrOfMechUnits == 1)
				{
					this._mode = TpsQuickFormModes.Small;
				}

				if (PanelMechUnit._detailsActive)
				{
					this._detailsButton.Text = this._tpsRM.GetString("QUICKSE_TXT_HIDEDET");
				}
				else
				{
					this._detailsButton.Text = this._tpsRM.GetString("QUICKSE_TXT_SHOWDET");
				}

				// The viewport and the strip start 450 pixels wide in Large mode and 150 in Small.
				// AddMechUnitPanel then widens the strip to cover every panel added.
				if (this._mode == TpsQuickFormModes.Large)
				{
					this._panelMechUnits.Size = new Size(450, 281);
					this._mrsCtrlMechUnits.Size = new Size(450, 281);
				}
				else
				{
					this._panelMechUnits.Size = new Size(150, 281);
					this._mrsCtrlMechUnits.Size = new Size(150, 281);
				}

				// Get a list of the available mech units
				DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo[] allMechUnits = this._dclJogging.GetMechUnits();
				DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo[] mechUnits = new DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo[this._mecCoord.NrOfMechUnits];

				// The stored order is used only if every stored name matches a current unit. For
				// example, a stored list [A, C, B] with units A, B, C gives panels A, C, B. A
				// stored name D with no matching unit discards the list, and the controller order
				// A, B, C is used and saved instead.
				if (this._mecCoord.NrOfMechUnits > 3)
				{
					string[] panelList;
					bool getOk = this._fpSysSettings.GetMechUnitPanelList(this._mecCoord.NrOfMechUnits, out panelList);
					// Readed list OK, sort according to list
					if (getOk == true)
					{
						bool foundMatch = false;
						for (int panelIndex = 0; panelIndex < panelList.Length; panelIndex++)
						{
							foreach (DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo in allMechUnits)
							{
								if (panelList[panelIndex] == mechUnitInfo.Name)
								{
									mechUnits[panelIndex] = mechUnitInfo;
									foundMatch = true;
									break;
								}
							}
							// The flag is reset after each hit, so that each stored name is
							// checked on its own.
							if (foundMatch == true)
							{
								foundMatch = false;
							}
							else
							{
								getOk = false;
								break;
							}
						}
					}

					// Failed to get list, create one
					if (getOk == false)
					{
						string[] list = new string[allMechUnits.Length];
						for (int i = 0; i < allMechUnits.Length; i++)
						{
							list[i] = allMechUnits[i].Name;
						}
						this._fpSysSettings.StoreMechUnitPanelList(list);
						mechUnits = allMechUnits;
					}
				}
				else
				{
					// With three or fewer units, the panels follow the order returned by
					// GetMechUnits and nothing is stored.
					mechUnits = allMechUnits;
				}

				// Each call appends a panel at the next 155-pixel slot, so the array order becomes
				// the on-screen order.
				foreach (DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mech in mechUnits)
				{
					this.AddMechUnit(mech);
				}

				// Runs after all panels exist, because _dvManager works from the shared _panels
				// list.
				this._dvManager.Install();

				// Get the active mech unit
				DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo activeMech = this._dclJogging.ActiveMechUnit;
				this._activeMechUnit = activeMech;
				this.ShowActiveMechUnit(activeMech);

				// The first panel cannot move left and the last cannot move right, so those arrows
				// are hidden. The strip is then scrolled so that the active panel is in view.
				if (this._mecCoord.NrOfMechUnits > 3)
				{
					((PanelMechUnit)this._panels[0]).MovePanelLeftButtonVisible = false;
					((PanelMechUnit)this._panels[this._panels.Count - 1]).MovePanelRightButtonVisible = false;

					// Ensure that active mechunit is visible before showing any mechunit list
					this.EnsureActiveMechUnitVisibleAtStartup();

				}

				this.UpdateCoordinationIndication();

				// Panels in an axis motion mode have no coordinate system choice, so their button
				// is hidden after the coordination state has been drawn.
				foreach (PanelMechUnit panel in this._panels)
				{
					if (panel != null && panel.IsAxisMode(panel.MotionModeType))
					{
						panel.HideCoordSystemButton();
					}
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		public override void Activate()
		{
			const string SRCFUNC = "Activate";

			try
			{
				// Details are refreshed before the open tool or work object list, if there is one,
				// is reloaded from the controller.
				this.UpdateDetails();

				this.UpdateActiveSelector();

				// Checck if there are no tool availbale
				DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = null;
				// For each panel that shows a tool button, its MechUnit is fetched through the
				// cache, which creates it if it is missing, and its active tool name is read.
				foreach (PanelMechUnit panel in this._panels)
				{

					if (panel.ActiveToolButtonVisible)
					{
						mechUnit = GetMechUnit(panel.MechUnitInfo);
						string activeToolName = mechUnit.ActiveToolName;
					}
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Reloads an open tool or work object list for the selected panel's task and re-marks the
		/// active item. It does nothing for other dialogs or when no dialog is open. ClearList runs
		/// first so the items are not duplicated. It is called on Activate and on every paint of
		/// the list dialog.
		/// </summary>
		private void UpdateActiveSelector()
		{
			const string SRCFUNC = "UpdateActiveSelector";

			try
			{
				if (this._tpsUserControlActiveDialog != null)
				{
					DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = null;
					string activeDataName = string.Empty;
					string typeName = string.Empty;

					SelectionDialogList sdl = null;

					mechUnit = GetMechUnit(this._panelMechUnitSelection.MechUnitInfo);

					if (this._tpsUserControlActiveDialog is ToolSelectionDialog)
					{
						sdl = this._tpsUserControlActiveDialog as ToolSelectionDialog;
						typeName = "tooldata";
						activeDataName = mechUnit.ActiveToolName;
					}
					else if (this._tpsUserControlActiveDialog is WorkObjectSelectionDialog)
					{
						sdl = this._tpsUserControlActiveDialog as WorkObjectSelectionDialog;
						typeName = "wobjdata";
						activeDataName = mechUnit.ActiveWorkObjectName;
					}

					if (sdl != null)
					{
						RapidDataInfo[] rapidDataItems = this.GetRapidData(mechUnit.Task, typeName);
						sdl.ClearList();
						sdl.AddItems(rapidDataItems);
						sdl.ActiveObject = activeDataName;
					}
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// A location of (-1, -1) asks the overload to centre the dialog on both axes.
		/// </summary>
		private void ShowDialog(TpsControl ctrl)
		{
			this.ShowDialog(ctrl, new Point(-1, -1));
		}
		/// <summary>
		/// Ignored while another dialog is open. In Small mode without details, the form is widened
		/// so that the dialog fits with X_PADDING to spare, and the connector is redrawn, because
		/// its end points depend on Width.
		/// </summary>
		private void ShowDialog(TpsControl control, System.Drawing.Point location)
		{
			if (control != null && this._tpsUserControlActiveDialog == null)
			{
				try
				{
					if (this._mode == TpsQuickFormModes.Small && !PanelMechUnit._detailsActive)
					{
						if (this.Width - control.Width < X_PADDING)
						{
							this.Width = control.Width + X_PADDING;
						}
						this._ConnectButton(this._dclJogging.ActiveMechUnit, this.BorderColor);
					}

					int top = location.Y;
					int left = location.X;
					// -1 means centred on that axis, clamped at 0. With a height of 300 and a
					// control of 200, top is 50; with a taller control, top is 0.
					if (top == -1)
					{
						top = (this.Height - control.Height) / 2;
						if (top < 0)
						{
							top = 0;
						}
					}
					if (left == -1)
					{
						left = (this.Width - control.Width) / 2;
						if (left < 0)
						{
							left = 0;
						}
					}

					control.Location = new System.Drawing.Point(left, top);

					// Disable all user control on this form...
					this._enableStates = new List<bool>();
					// States are captured before the dialog is added, so the dialog itself is not
					// in the list and stays enabled.
					foreach (Control child in this.Controls)
					{
						this._enableStates.Add(child.Enabled);
						child.Enabled = false;
					}

					// ...and then add the dialog
					this.Controls.Add(control);
					control.BringToFront();

					// Setting this field makes DialogIsOpen true and blocks further ShowDialog
					// calls until TpsUserControlActiveDialog_Closed clears it.
					this._tpsUserControlActiveDialog = control;

					this.Invalidate();
				}
				catch (DRAVEVIO.Robotics.GeneralException gex)
				{
					ExceptionHelp.ReThrowException(this, "ShowDialog", gex);
				}
				catch (System.Exception ex)
				{
					ExceptionHelp.GenerateException(this, "ShowDialog", ex);
				}
			}
		}

		/// <summary>
		/// Takes the open dialog off the form; the enabled states saved in ShowDialog count the
		/// form's controls without it.
		/// </summary>
		private void CloseDialog()
		{
			// Only detaches the control. The field, the saved enabled states and the form width
			// are left as they are for TpsUserControlActiveDialog_Closed to restore.
			if (this._tpsUserControlActiveDialog != null)
			{
				this.Controls.Remove(this._tpsUserControlActiveDialog);
			}
		}

		private bool DialogIsOpen
		{
			get
			{
				return this._tpsUserControlActiveDialog != null;
			}
		}

		/// <summary>
		/// The dialog is removed first so that the Controls order matches the order captured in
		/// ShowDialog, then each flag is restored by index. In Small mode without details, the form
		/// returns to SmallWidth and the connector is redrawn.
		/// </summary>
		private void TpsUserControlActiveDialog_Closed(object sender, System.EventArgs e)
		{
			try
			{
				this.CloseDialog();
				int i = 0;
				foreach (Control child in this.Controls)
				{
					child.Enabled = this._enableStates[i++];
				}


				this._tpsUserControlActiveDialog = null;

				if (this._mode == TpsQuickFormModes.Small && !PanelMechUnit._detailsActive)
				{
					this.Width = SmallWidth;
					this._ConnectButton(this._dclJogging.ActiveMechUnit, this.BorderColor);
					this.Invalidate();
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "TpsUserControlActiveDialog_Closed", gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, "TpsUserControlActiveDialog_Closed", ex);
			}

		}
		/// <summary>
		/// Every call re-centres the strip and rechecks the scroll arrows, so the layout is current
		/// after each panel is added.
		/// </summary>
		private void AddMechUnit(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo)
		{
			const string SRCFUNC = "AddMechUnit";

			try
			{
				this.AddMechUnitPanel(mechUnitInfo);
				this.LayoutMechUnitPanel();
				this.UpdateScrollButtons();
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Failures are reported through ExceptionHelp and then rethrown, so callers never receive
		/// a default value.
		/// </summary>
		private DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo GetActiveMechUnit()
		{
			const string SRCFUNC = "GetActiveMechUnit";

			try
			{
				return this._dclJogging.ActiveMechUnit;
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
				throw;
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
				throw;
			}
		}

		/// <summary>
		/// Matches on Url rather than name. Returns null when no panel holds the active unit.
		/// </summary>
		private PanelMechUnit GetActivePanelMechUnit()
		{
			const string SRCFUNC = "GetActivePanelMechUnit";

			try
			{
				DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo activeMechUnit = this._dclJogging.ActiveMechUnit;

				foreach (PanelMechUnit panel in this._panels)
				{
					if (panel.MechUnitInfo.Url == activeMechUnit.Url)
					{
						return panel;
					}
				}
				return null;
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
				throw;
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
				throw;
			}
		}

		/// <summary>
		/// The previous path is erased before the current one is drawn. Both paths share the last
		/// vertical and horizontal segments to the quick bar, so drawing the current unit last
		/// keeps those shared segments visible. A null Name skips that half of the work.
		/// </summary>
		private void _DrawLineAndErasePrev(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo prevMechUnit, DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo curMechUnit)
		{
			const string SRCFUNC = "_DrawLineAndErasePrev";
			try
			{
				if (prevMechUnit.Name != null)
				{
					this._ConnectButton(prevMechUnit, this.BackColor);
				}
				if (curMechUnit.Name != null)
				{
					this._ConnectButton(curMechUnit, this.BorderColor);
				}
				//Invalidate rightborderhole
				DrawBorderHole();
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		private void DrawLineToMechUnit(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo)
		{
			const string SRCFUNC = "DrawLineToMechUnit";

			try
			{
				this._ConnectButton(mechUnitInfo, this.BorderColor);
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		private void EraseLineToMechUnit(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo)
		{
			const string SRCFUNC = "EraseLineToMechUnit";

			try
			{
				this._ConnectButton(mechUnitInfo, this.BackColor);

			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Builds a five-point path in form coordinates. With a viewport at (60, 15) and a panel
		/// point of (100, 120), the path starts at (160, 135), goes up to Y = 135 -
		/// RightBorderOffset - 5, goes right to Width - RightBorderOffset, goes down to
		/// QBarConnectY, and ends at the right edge of the form.
		/// </summary>
		private void _ConnectButton(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo, Color color)
		{
			try
			{
				Point conn = this.ConnectionPoint(mechUnitInfo);
				conn.X = conn.X + this._panelMechUnits.Left;
				conn.Y = conn.Y + this._panelMechUnits.Top;

				//	Get connection points in the top caption
				Point p1thick = conn;				// End point in the Mechunit image-frame (again)
				Point p1thick2 = new Point(p1thick.X, p1thick.Y - RightBorderOffset - 5);	// From the same point, up all the way to the caption line
				Point p1thick3 = new Point(this.Width - RightBorderOffset, p1thick2.Y);  	// From last point, turn right to the hole
				Point p1thick4 = new Point(p1thick3.X, this._tpsQuickBarInfo.QBarConnectY);	    	// From last point, down to the quick bar connection
				Point p1thick5 = new Point(this.Width, p1thick4.Y);									// Finished end point

                Point[] points = {p1thick, p1thick2, p1thick3, p1thick4, p1thick5};

				this.DrawLine(color, points);

			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_ConnectButton", ex);
			}
		}
		#endregion

		#region events

		protected override void OnResize(EventArgs e)
		{
			const string SRCFUNC = "OnResize";

			try
			{
				base.OnResize(e);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Layout the mech unit panel.
		/// </summary>
		private void LayoutMechUnitPanel()
		{
			const string SRCFUNC = "LayoutMechUnitPanel";

			try
			{
				// Only the Large layout centres the strip. With a 450-pixel viewport and a
				// 310-pixel strip, Left becomes 70. A strip wider than the viewport clamps to 0,
				// which keeps the first panel in view.
				if (this._mode == TpsQuickFormModes.Large)
				{
					//Center the buttons
					int left = (this._panelMechUnits.Width - this._mrsCtrlMechUnits.Width) / 2;
					if (left < 0)
					{
						left = 0;
					}
					this._mrsCtrlMechUnits.Left = left;
				}
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// The left arrow shows once the strip has moved left of the viewport, and the right arrow
		/// shows while the strip extends past it. For example, a 620-pixel strip at Left 0 in a
		/// 450-pixel viewport shows only the right arrow, and after one scroll to Left -155 both
		/// arrows show.
		/// </summary>
		private void UpdateScrollButtons()
		{
			const string SRCFUNC = "UpdateScrollButtons";

			try
			{
				if (this._mrsCtrlMechUnits.Left < 0)
				{
					this._tpsCtrlScrollButtonLeft.Show();
				}
				else
				{
					this._tpsCtrlScrollButtonLeft.Hide();
				}
				if (this._mrsCtrlMechUnits.Right > this._panelMechUnits.Width)
				{
					this._tpsCtrlScrollButtonRight.Show();
				}
				else
				{
					this._tpsCtrlScrollButtonRight.Hide();
				}
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Messages this form sent itself are ignored. A work object declaration change refreshes
		/// the unit carried in Data, or the active unit otherwise. A work object change refreshes
		/// all panels and the coordination marks, and a tool change refreshes all panels only.
		/// </summary>
		private void TafReflector_TafReflectorMessage(object sender, TafReflectionMessage msg)
		{

			try
			{
				if (this.IsDisposed == true)
				{
					NetTrace.Write("TpsCtrlQuickSet/TsMecUnitForm::TafReflector_TafReflectorMessage. Event but we are disposed\n");
					return;
				}

				if (msg.Sender != this && msg.Category == "JOGGING_SETTINGS" && msg.Message != string.Empty)
				{
					if (msg.Message == "WORKOBJECT_DECL_CHANGED")
					{
						if (msg.Data is DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo)
						{
							this.Jogging_Update((DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo)msg.Data);
						}
						else
						{
							this.Jogging_Update();
						}
						this.UpdateCoordinationIndication();
					}
					else if (msg.Message == "WORKOBJECT_CHANGED")
					{
						this.Jogging_UpdateAll();
						this.UpdateCoordinationIndication();
					}
					else if (msg.Message == "TOOL_CHANGED")
					{
						this.Jogging_UpdateAll(); // update all the mech units
					}
				}
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.HandleException(this, "TafReflector_TafReflectorMessage", ex);
			}
		}

		/// <summary>
		/// Control.Invoke is synchronous, so the controller's event thread waits until the GUI
		/// thread has finished the refresh.
		/// </summary>
		private void Jogging_ActiveMechUnitChanged(object sender, EventArgs args)
		{
			try
			{
				if (this.IsDisposed)
				{
					NetTrace.Write("TpsCtrlQuickSet/TsMecUnitForm::Jogging_ActiveMechUnitChanged. Event but we are disposed\n");
					return;
				}

				// Work in GUI thread to avoid thread related issues
				this.Invoke(new EventHandler(this._Jogging_ActiveMechUnitChanged));
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.HandleException(this, "Jogging_ActiveMechUnitChanged", ex);
			}
		}

		private void _Jogging_ActiveMechUnitChanged(object sender, EventArgs args)
		{
			try
			{
				this.Jogging_Update(this._dclJogging.ActiveMechUnit);
				this.UpdateCoordinationIndication();
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_Jogging_ActiveMechUnitChanged", ex);
			}
		}

		private void Jogging_ActiveMechUnitDataChanged(DRAVEVIO.Robotics.Dcl.Motion.MechUnit sender, MechUnitDataEventArgs args)
		{
			try
			{
				if (this.IsDisposed)
				{
					NetTrace.Write("TpsCtrlQuickSet/TsMecUnitForm::Jogging_ActiveMechUnitDataChanged. Event but we are disposed\n");
					return;
				}

				DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason reason = args.Reason;
				// Only these four change reasons affect what the panel shows. Any other reason is
				// dropped before it is marshalled.
				if (reason == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason.MotionMode ||
					reason == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason.CoordinateSystem ||
					reason == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason.ActiveTool ||
					reason == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason.WorkObject)
				{
					// Work in GUI thread to avoid thread related issues
					// like "the calling thread cannot access the control because it is owned by other thread"
					this.Invoke(new EventHandler(this._Jogging_ActiveMechUnitDataChanged), sender, args);
				}
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.HandleException(this, "Jogging_ActiveMechUnitDataChanged", ex);
			}
		}


		/// <summary>
		/// Works on the active unit, whatever unit raised the event. Assigning ActiveMechUnit
		/// redraws the highlight and the connector, and then only the field named by the reason is
		/// copied from Jogging to the panel.
		/// </summary>
		private void _Jogging_ActiveMechUnitDataChanged(object sender, EventArgs args)
		{
			try
			{
				DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo activeMechUnit = this._dclJogging.ActiveMechUnit;
				this.ActiveMechUnit = activeMechUnit;

				PanelMechUnit panel = this.GetPanelMechUnit(activeMechUnit);

				DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason reason = ((DRAVEVIO.Robotics.Dcl.Motion.MechUnitDataEventArgs)args).Reason;

				if (reason == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason.MotionMode)
				{
					panel.MotionModeType = this._dclJogging.ActiveMotionMode;

					// An axis mode hides the coordinate system button. Leaving an axis mode shows
					// it again, but only for robot units.
					if (panel.IsAxisMode(this._dclJogging.ActiveMotionMode))
					{
						panel.HideCoordSystemButton();
					}
					else
					{
						if (activeMechUnit.Type == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitType.Robot)
						{
							panel.ShowCoordSystemButton();
						}
					}
				}
				else if (reason == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason.CoordinateSystem)
				{
					panel.CoordinateSystem = this._dclJogging.ActiveCoord;
				}
				else if (reason == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason.ActiveTool)
				{
					panel.ToolName = this._dclJogging.ActiveTool;
				}
				else if (reason == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason.WorkObject)
				{
					panel.WorkObjectName = this._dclJogging.ActiveWorkObject;
				}
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_Jogging_ActiveMechUnitDataChanged", ex);
			}
		}

		/// <summary>
		/// Public invoke
		/// </summary>
		public void UpdateJogging()
		{
			const string SRCFUNC = "UpdateJogging";

			try
			{
				// The parameterless overload refreshes the active unit. The mediator calls this
				// after the active unit changes.
				this.Jogging_Update();
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Scrolls the strip 155 pixels to the right so that panels further left come into view.
		/// The connector to the active unit is erased at its old position and redrawn at the new
		/// one. If reading the active unit fails, a message is shown, and the scroll runs only when
		/// the read yielded a name.
		/// </summary>
		private void _tpsCtrlScrollButtonLeft_Click(object sender, EventArgs e)
		{
			DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo oldMechUnit = new DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo();
			try
			{
				oldMechUnit = this._dclJogging.ActiveMechUnit;
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				if (gex.GetBaseException() is DRAVEVIO.Robotics.GeneralException)
				{
					GTPUMessageBox.Show(
						this,
						null,
						this._tpsRM.GetString("QUICKSE_TXT_SCROLLERR"),
						this._tpsRM.GetString("QUICKSE_TXT_MECHUNITCAPTION"),
						MessageBoxIcon.Hand,
						MessageBoxButtons.OK);
					ExceptionHelp.TraceHandledSystemExceptions(this, "_tpsCtrlScrollButtonLeft_Click", gex);
				}
				else
					ExceptionHelp.ReThrowException(this, "_tpsCtrlScrollButtonLeft_Click", gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_tpsCtrlScrollButtonLeft_Click", ex);
			}

			try
			{
				if (!string.IsNullOrEmpty(oldMechUnit.Name))
				{
					this.EraseLineToMechUnit(oldMechUnit);
					// 155 is the same spacing AddMechUnitPanel uses, so each click moves the strip
					// by exactly one panel slot.
					this._mrsCtrlMechUnits.Left += 155;
					this.DrawLineToMechUnit(oldMechUnit);
					this.UpdateScrollButtons();
					this._panelDetails.Invalidate();
				}
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_tpsCtrlScrollButtonLeft_Click", ex);
			}
		}

		/// <summary>
		/// Mirror of the left scroll: the strip moves 155 pixels to the left to show the panels
		/// further right, with the same connector erase and redraw.
		/// </summary>
		private void _tpsCtrlScrollButtonRight_Click(object sender, EventArgs e)
		{
			DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo oldMechUnit = new DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo();
			try
			{
				oldMechUnit = this._dclJogging.ActiveMechUnit;
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				if (gex.GetBaseException() is DRAVEVIO.Robotics.GeneralException)
				{
					GTPUMessageBox.Show(
						this,
						null,
						this._tpsRM.GetString("QUICKSE_TXT_SCROLLERR"),
						this._tpsRM.GetString("QUICKSE_TXT_MECHUNITCAPTION"),
						MessageBoxIcon.Hand,
						MessageBoxButtons.OK);
					ExceptionHelp.TraceUnhandledSystemExceptions(this, "_tpsCtrlScrollButtonRight_Click", gex);
				}
				else
					ExceptionHelp.ReThrowException(this, "_tpsCtrlScrollButtonRight_Click", gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_tpsCtrlScrollButtonRight_Click", ex);
			}


			try
			{
				if (!string.IsNullOrEmpty(oldMechUnit.Name))
				{
					this.EraseLineToMechUnit(oldMechUnit);
					this._mrsCtrlMechUnits.Left -= 155;
					this.DrawLineToMechUnit(oldMechUnit);
					this.UpdateScrollButtons();
					this._panelDetails.Invalidate();
				}
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_tpsCtrlScrollButtonRight_Click", ex);
			}
		}



		internal void UpdateDetails()
		{
			const string SRCFUNC = "UpdateDetails";
			try
			{
				// Detailed mode is re-entered only when the details view is already active.
				if (this._dvManager != null && this._dvManager.DetailsActive)
				{
					this._dvManager.GotoDetailedMode();
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		#endregion

		#region event handlers - mech unit panel

		/// <summary>
		/// The panel's X position is the current child count times 155, so the third panel lands at
		/// 310. The strip width grows to the right edge of the new panel. Panels for units that are
		/// not robots hide the coordinate system, tool and work object buttons.
		/// </summary>
		private void AddMechUnitPanel(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo)
		{
			const string SRCFUNC = "AddMechUnitPanel";

			try
			{
				PanelMechUnit panelMechUnit = new PanelMechUnit(this);

				panelMechUnit.Location = new Point(this._mrsCtrlMechUnits.Controls.Count * 155, 0);
				panelMechUnit.MechUnitClick += new System.EventHandler(this.ButtonMechUnit_Click);

				// MechUnitInfo
				panelMechUnit.MechUnitInfo = mechUnitInfo;

				// MechUnit
				DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = this.GetMechUnit(mechUnitInfo);
				panelMechUnit.JoystickClick += new EventHandler(this.ButtonJoystick_Click);
				panelMechUnit.MotionModeType = mechUnit.MotionMode;
				panelMechUnit.CoordinateSystem = mechUnit.CoordSystem;
				if (mechUnitInfo.Type != DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitType.Robot)
				{
					panelMechUnit.HideCoordSystemButton();
					panelMechUnit.HideActiveToolButton();
					panelMechUnit.HideActiveWorkObjectButton();
				}
				panelMechUnit.CoordSystemClick += new EventHandler(this.ButtonCoordSystem_Click);
				panelMechUnit.ToolClick += new System.EventHandler(this.PanelMechUnit_ToolClick);
				panelMechUnit.WorkObjectClick += new System.EventHandler(this.PanelMechUnit_WorkObjectClick);

				this._panels.Add(panelMechUnit);
				this._mrsCtrlMechUnits.Controls.Add(panelMechUnit);
				this._mrsCtrlMechUnits.Width = panelMechUnit.Location.X + panelMechUnit.Width;

				// With more than three units, each panel gets sort arrows, and both the viewport
				// and the strip grow by X_PADDING for every panel added; four panels add 80
				// pixels.
				if (this._mecCoord.NrOfMechUnits > 3)
				{
					panelMechUnit.AddMechUnitSortButtons();
					panelMechUnit.MovePanelRightClick += new System.EventHandler(this.PanelMechUnit_MovePanelRightClick);
					panelMechUnit.MovePanelLeftClick += new System.EventHandler(this.PanelMechUnit_MovePanelLeftClick);
					this._panelMechUnits.Height += X_PADDING;
					this._mrsCtrlMechUnits.Height += X_PADDING;
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// The setter stores the value and highlights its panel, but draws the connector from
		/// _prevMechUnit to the unit Jogging reports as active, not to the value. Callers set
		/// _prevMechUnit before assigning.
		/// </summary>
		private DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo ActiveMechUnit
		{
			get
			{
				return this._activeMechUnit;
			}
			set
			{
				const string SRCFUNC = "set ActiveMechUnit";

				try
				{
					this._activeMechUnit = value;
					this.ShowActiveMechUnit(value);
					this._DrawLineAndErasePrev(this._prevMechUnit, this._dclJogging.ActiveMechUnit);
				}
				catch (DRAVEVIO.Robotics.GeneralException gex)
				{
					ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
				}
				catch (System.Exception ex)
				{
					ExceptionHelp.GenerateException(this, SRCFUNC, ex);
				}
			}
		}

		/// <summary>
		/// Refreshes every controller unit's panel from its cached MechUnit, reading mode,
		/// coordinate system, work object and tool in one UpdateAll call.
		/// </summary>
		private void Jogging_UpdateAll()
		{
			const string SRCFUNC = "Jogging_UpdateAll";

			try
			{
				//	Get all mech-units
				foreach (DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo in this._dclJogging.GetMechUnits())
				{
					PanelMechUnit panel = this.GetPanelMechUnit(mechUnitInfo);
					DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = GetMechUnit(panel.MechUnitInfo);
					panel.UpdateAll(mechUnit.MotionMode, mechUnit.CoordSystem, mechUnit.ActiveWorkObjectName, mechUnit.ActiveToolName);
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		private void Jogging_Update()
		{
			this.Jogging_Update(this._dclJogging.ActiveMechUnit);
		}
		/// <summary>
		/// The current active unit becomes the previous one and the active unit is re-read from
		/// Jogging, which redraws the connector. Only the panel of the given unit is then
		/// refreshed, and that unit may not be the active one.
		/// </summary>
		public void Jogging_Update(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo)
		{
			const string SRCFUNC = "Jogging_Update";

			try
			{
				this._prevMechUnit = this.ActiveMechUnit;
				this.ActiveMechUnit = this._dclJogging.ActiveMechUnit;
				PanelMechUnit panel = this.GetPanelMechUnit(mechUnitInfo);
				DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = GetMechUnit(panel.MechUnitInfo);
				panel.UpdateAll(mechUnit.MotionMode, mechUnit.CoordSystem, mechUnit.ActiveWorkObjectName, mechUnit.ActiveToolName);
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Sets the active unit directly, without requesting mastership and without updating the
		/// panels.
		/// </summary>
		private void Run(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo)
		{
			this._dclJogging.ActiveMechUnit = mechUnitInfo;
		}

		/// <summary>
		/// Gets the connection point in the caption.
		/// </summary>
		/// <param name="mechUnitInfo">MechUnit.</param>
		/// <returns>Connectionpoint.</returns>
		public System.Drawing.Point ConnectionPoint(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo)
		{
			const string SRCFUNC = "ConnectionPoint";
			try
			{
				PanelMechUnit panel = this.GetPanelMechUnit(mechUnitInfo);

				// Adds the panel's own connection point, the panel's offset inside the strip and
				// the strip's offset inside the viewport. A point at (50, 10) on a panel at Left
				// 310, in a strip at Left -155, gives X = 205.
				return new Point(
					panel.ConnectionPoint.X + panel.Left + this._mrsCtrlMechUnits.Left,
					panel.ConnectionPoint.Y + panel.Top + this._mrsCtrlMechUnits.Top);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
				throw;
			}
		}

		/// <summary>
		/// Updates the indication of coordinated mech units.
		/// </summary>
		private void UpdateCoordinationIndication()
		{
			const string SRCFUNC = "UpdateCoordinationIndication";

			try
			{
				// Remove coordination indication on all mech unit panels
				foreach (PanelMechUnit panel in this._panels)
				{
					if (panel != null)
					{
						panel.HideMechUnitBorder();
						panel.MechUnitCoordinated = false;
					}
				}

				// Indicate coordination
				PanelMechUnit coordinatedMechUnitPanel;
				DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo[] coordinatedMechUnits = this._dclJogging.GetCoordinatedMechUnits();
				bool coordinationExist = false;
				if (coordinatedMechUnits != null)
				{
					foreach (DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo in coordinatedMechUnits)
					{
						coordinatedMechUnitPanel = this.GetPanelMechUnit(mechUnitInfo);
						// Only non-active units whose MechUnit status is Coordinated are marked
						// here. The active unit is marked afterwards, and only if at least one
						// other unit was marked.
						if (this.GetMechUnit(mechUnitInfo).Status == MechUnitStatus.Coordinated &&
							!this._activeMechUnit.Equals(mechUnitInfo))
						{
							coordinatedMechUnitPanel.ShowMechUnitBorder();
							coordinatedMechUnitPanel.MechUnitCoordinated = true;
							coordinationExist = true;
						}
					}
				}
				if (coordinationExist)
				{
					coordinatedMechUnitPanel = this.GetPanelMechUnit(this._activeMechUnit);
					coordinatedMechUnitPanel.ShowMechUnitBorder();
					coordinatedMechUnitPanel.MechUnitCoordinated = true;
				}

				// Enable blinking only if more than one coordinated mech unit
				this._blinkTimer.Enabled = this._dclJogging.CoordinationExist && coordinationExist;

				// send coordination indication info to other controls
				this.OnTimerEnabledChanged(this, EventArgs.Empty);
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		private void OnTimerEnabledChanged(object sender, EventArgs e)
		{
			const string SRCFUNC = "OnTimerEnabledChanged";

			try
			{
				if (this.TimerEnabledChanged != null)
				{
					this.TimerEnabledChanged(sender, e);
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Invoked from tpsCtrlQuickSet, blink when update true.
		/// </summary>
		/// <param name="update"> Blink if true </param>
		/// <remarks>
		/// Can be called from event OnTimerEvent and form TpsCtrlQuickSet.
		/// </remarks>
		internal void InvokeOnTimerEvent(bool update)
		{
			const string SRCFUNC = "InvokeOnTimerEvent";

			try
			{
				// Only panels marked as coordinated receive the blink value; the other panels are
				// left unchanged.
				foreach (PanelMechUnit panel in this._panels)
				{
					if (panel.MechUnitCoordinated)
					{
						panel.Blink = update;
					}
				}
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Searches the strip's child controls rather than _panels and matches by Url. An empty Url
		/// raises ArgumentException, and no match raises ApplicationException; both are passed to
		/// ExceptionHelp.GenerateException.
		/// </summary>
		private PanelMechUnit GetPanelMechUnit(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo)
		{
			const string SRCFUNC = "GetPanelMechUnit";

			PanelMechUnit searchedPanel = null;
			try
			{
				if (mechUnitInfo.Url == string.Empty)
				{
					throw new ArgumentException("MrsCtrlMechUnits.GetMechUnitPanel argument mechUnitInfo has empty Url.", "mechUnitInfo");
				}
				//	Find the mech unit panel which conatins the mech unit
				foreach (Control child in this._mrsCtrlMechUnits.Controls)
				{
					if (child as PanelMechUnit != null)
					{
						PanelMechUnit comparePanel = child as PanelMechUnit;
						if (comparePanel.MechUnitInfo.Url == mechUnitInfo.Url)
						{
							searchedPanel = comparePanel;
							break;
						}
					}
				}

				if (searchedPanel == null)
				{
					throw new ApplicationException("MrsCtrlMechUnits.GetMechUnitPanel could not find any PanelMechUnit for MechUnitInfo with URL: " + mechUnitInfo.Url);
				}
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
			return searchedPanel;
		}
		#endregion

        /// <summary>
        /// Only ExecutionStop is handled. The refresh is marshalled to the GUI thread with a
        /// synchronous Invoke.
        /// </summary>
        private void _OnRapid_ExecutionChange(object sender, Rapid.ExecutionArgs args)
        {
            try
            {
                if (args.ExecutionEvent == DRAVEVIO.Robotics.Dcl.Rapid.ExecutionEvent.ExecutionStop)
                {
                    this.Invoke(new EventHandler(this._updateViewOnExeStop));
                }
            }
            catch (DRAVEVIO.Robotics.GeneralException gex)
            {
                ExceptionHelp.ReThrowException(this, "_OnRapid_ExecutionChange", gex);
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_OnRapid_ExecutionChange", ex);
            }
        }

        private void _updateViewOnExeStop(object sender, EventArgs e)
        {
            try
            {
                this.Jogging_Update();
            }
            catch (System.Exception ex)
            {
                ExceptionHelp.HandleException(this, "_updateViewOnExeStop", ex);
            }
        }


        #region private event handlers - buttons

		/// <summary>
		/// Swaps the clicked panel with its left neighbour, both in screen position and in _panels.
		/// If the panel moved into the first slot, it hides its left arrow and the displaced panel
		/// shows one. If the panel left the last slot, the new last panel hides its right arrow.
		/// The new order is saved only when StoreMechUnitList is called.
		/// </summary>
		private void PanelMechUnit_MovePanelLeftClick(object sender, EventArgs e)
		{
			try
			{
				PanelMechUnit panelMechUnit = sender as PanelMechUnit;
				if (panelMechUnit != null)
				{
					int index = this._panels.IndexOf(panelMechUnit);
					if (index > 0)
					{
						Point newLocation = new Point(((PanelMechUnit)this._panels[index]).Location.X, ((PanelMechUnit)this._panels[index]).Location.Y);
						((PanelMechUnit)this._panels[index]).Location = ((PanelMechUnit)this._panels[index - 1]).Location;
						((PanelMechUnit)this._panels[index - 1]).Location = newLocation;

						this._panels.RemoveAt(index);
						this._panels.Insert(index - 1, panelMechUnit);

						// Move the left arrow to the new position beside the moved mech unit
						// and remove old one.
						if (index == 1)
						{
							((PanelMechUnit)this._panels[index - 1]).MovePanelLeftButtonVisible = false;
							((PanelMechUnit)this._panels[index]).MovePanelLeftButtonVisible = true;
						}
						else if (index == this._panels.Count - 1)
						{
							((PanelMechUnit)this._panels[index]).MovePanelRightButtonVisible = false;
							((PanelMechUnit)this._panels[index - 1]).MovePanelRightButtonVisible = true;
						}

						// Reorder panels on screen
						int idx = this._mrsCtrlMechUnits.Controls.IndexOf(panelMechUnit);
						// The child index is changed to match the swap, and the connector is
						// redrawn because the active panel may have moved.
						this._mrsCtrlMechUnits.Controls.SetChildIndex(panelMechUnit, idx - 1);
						this.DrawLineToMechUnit(this._dclJogging.ActiveMechUnit);
						this.Invalidate();
					}
				}
				else
				{
					throw new ArgumentException(" sender is not of type PanelMechUnit! ");
				}

			}
			catch (System.Exception ex)
			{
				ExceptionHelp.HandleException(this, "PanelMechUnit_MovePanelLeftClick", ex);
			}
		}

		/// <summary>
		/// Mirror of the left move. If the panel moved into the last slot, it hides its right arrow
		/// and the displaced panel shows one. If it left the first slot, the new first panel hides
		/// its left arrow.
		/// </summary>
		private void PanelMechUnit_MovePanelRightClick(object sender, EventArgs e)
		{
			try
			{
				PanelMechUnit panelMechUnit = sender as PanelMechUnit;
				if (panelMechUnit != null)
				{
					int index = this._panels.IndexOf(panelMechUnit);
					if (index < this._panels.Count - 1)
					{
						Point newLocation = new Point(((PanelMechUnit)this._panels[index]).Location.X, ((PanelMechUnit)this._panels[index]).Location.Y);
						((PanelMechUnit)this._panels[index]).Location = ((PanelMechUnit)this._panels[index + 1]).Location;
						((PanelMechUnit)this._panels[index + 1]).Location = newLocation;

						this._panels.RemoveAt(index);
						this._panels.Insert(index + 1, panelMechUnit);

						// Move the right arrow to the new position beside the moved mech unit
						// and remove old one.
						if (index == this._panels.Count - 2)
						{
							((PanelMechUnit)this._panels[index + 1]).MovePanelRightButtonVisible = false;
							((PanelMechUnit)this._panels[index]).MovePanelRightButtonVisible = true;
						}
						else if (index == 0)
						{
							((PanelMechUnit)this._panels[index]).MovePanelLeftButtonVisible = false;
							((PanelMechUnit)this._panels[index + 1]).MovePanelLeftButtonVisible = true;
						}

						// Reorder panels on screen
						int idx = this._mrsCtrlMechUnits.Controls.IndexOf(panelMechUnit);
						this._mrsCtrlMechUnits.Controls.SetChildIndex(panelMechUnit, idx + 1);
						this.DrawLineToMechUnit(this._dclJogging.ActiveMechUnit);
						this.Invalidate();
					}
				}
				else
				{
					throw new ArgumentException(" sender is not of type PanelMechUnit! ");
				}

			}
			catch (System.Exception ex)
			{
				ExceptionHelp.HandleException(this, "PanelMechUnit_MovePanelRightClick", ex);
			}
		}


		/// <summary>
		/// A click on the panel that is already active does nothing. Mastership is requested before
		/// the active unit is changed, and the finally block releases it only if the request
		/// succeeded. On a controller error in Small mode, the form widens to LARGE_WIDTH for the
		/// message, and the message's close handler shrinks it back.
		/// </summary>
		private void ButtonMechUnit_Click(object sender, EventArgs e)
		{
			const string SRCFUNC = "ButtonMechUnit_Click";

			PanelMechUnit panel = null;

			bool reqMaster = false;

			try
			{
				panel = sender as PanelMechUnit;

				if (panel != null && panel != this.GetActivePanelMechUnit())
				{
					//	Set active Mechunit
					this._prevMechUnit = this._dclJogging.ActiveMechUnit;
					DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo newMechUnitInfo = panel.MechUnitInfo;

					this._dclController.RequestMaster(MastershipResource.Motion);
					reqMaster = true;

					this._dclJogging.ActiveMechUnit = newMechUnitInfo;
                    ShowActiveMechUnit(newMechUnitInfo);
					this.UpdateCoordinationIndication();
					this._DrawLineAndErasePrev(this._prevMechUnit, newMechUnitInfo);

					//	Change the QuickSet Button to active mech unit
					((TpsCtrlPicButtonEx)this.QuickBarButton).UpImage = panel.ButtonMechUnit.ImageUp;
					((TpsCtrlPicButtonEx)this.QuickBarButton).DownImage = panel.ButtonMechUnit.ImageDown;

					if (panel.IsAxisMode(panel.MotionModeType))
					{
						panel.HideCoordSystemButton();
					}
					else if (panel.MechUnitInfo.Type == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitType.Robot)
					{
						panel.ShowCoordSystemButton();
					}
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				// Change the width before showing dialog
				if (this._mode == TpsQuickFormModes.Small)
				{
					this.Width = LARGE_WIDTH;
					this.Invalidate();
				}
				GTPUMessageBox.Show(this, new MessageBoxEventHandler(this.GTPUMessageBox_Closed_Event),
					this._tpsRM.GetString("QUICKSE_TXT_ERRSELMECH"),
					this._tpsRM.GetString("QUICKSE_TXT_MECHUNITCAPTION"),
					MessageBoxIcon.Hand,
					MessageBoxButtons.OK);
				ExceptionHelp.TraceHandledSystemExceptions(this, SRCFUNC, gex);
				return;
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
			finally
			{
				if (reqMaster)
				{
					this._dclController.ReleaseMaster(MastershipResource.Motion);
				}
			}
		}

		/// <summary>
		/// Any open dialog is detached first. The jog mode dialog offers only the modes valid for
		/// the selected unit and preselects the panel's current mode.
		/// </summary>
		private void ButtonJoystick_Click(object sender, EventArgs e)
		{
			const string SRCFUNC = "ButtonJoystick_Click";

			try
			{
				if (this.DialogIsOpen)
				{
					this.CloseDialog();
				}

				this._panelMechUnitSelection = sender as PanelMechUnit;

				if (this._panelMechUnitSelection != null)
				{
					Robotics.Tps.Controls.JogModeSelection jogModeSelection = new JogModeSelection();
					DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = GetMechUnit(this._panelMechUnitSelection.MechUnitInfo);
					jogModeSelection.ValidMotionModes(mechUnit.GetValidMotionModes());
					jogModeSelection.DefaultResult = this._panelMechUnitSelection.MotionModeType;
					jogModeSelection.Closed += new EventHandler(this.tpsCtrlJoggingSelection_Closed);
					this.ShowDialog(jogModeSelection);
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Opens the coordinate system dialog for the clicked panel, preselecting the system the
		/// panel shows. The choice is applied in tpsCtrlCoordSystemSelection_Closed.
		/// </summary>
		private void ButtonCoordSystem_Click(object sender, EventArgs e)
		{
			const string SRCFUNC = "ButtonCoordSystem_Click";

			try
			{
				if (this.DialogIsOpen)
				{
					this.CloseDialog();
				}

				this._panelMechUnitSelection = sender as PanelMechUnit;

				if (this._panelMechUnitSelection != null)
				{
					CoordinateSystemSelection coordinateSystemSelection = new CoordinateSystemSelection();
					coordinateSystemSelection.DefaultResult = this._panelMechUnitSelection.CoordinateSystem;
					coordinateSystemSelection.Closed += new EventHandler(this.tpsCtrlCoordSystemSelection_Closed);
					this.ShowDialog(coordinateSystemSelection);
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Type of list dialogue to show: Tool or WorkObject
		/// </summary>
		private enum ListType { Tool, WorkObject }

		/// <summary>
		/// Builds a tool or work object list for the clicked panel's task, marks the active item
		/// and places the list at ListTop. Its Paint handler reloads the items on each repaint
		/// through UpdateActiveSelector.
		/// </summary>
		private void ShowList(object panel, ListType type)
		{
			const string SRCFUNC = "ShowList";
			try
			{
				if (this.DialogIsOpen)
				{
					this.CloseDialog();
				}

				this._panelMechUnitSelection = panel as PanelMechUnit;

				if (this._panelMechUnitSelection != null)
				{
					DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = GetMechUnit(this._panelMechUnitSelection.MechUnitInfo);

					SelectionDialogList sdl = null;
					string typeName = string.Empty;
					string activeDataName = string.Empty;
					if (type == ListType.Tool)
					{
						sdl = new ToolSelectionDialog(this._mode);
						sdl.Closed += new EventHandler(this.tpsCtrlToolSelection_Closed);
						typeName = "tooldata";
						activeDataName = mechUnit.ActiveToolName;
						sdl.Paint += new PaintEventHandler(dlg_Paint);
					}
					else
					{
						sdl = new WorkObjectSelectionDialog(this._mode);
						sdl.Closed += new EventHandler(this.tpsCtrlWorkObjectSelection_Closed);
						typeName = "wobjdata";
						activeDataName = mechUnit.ActiveWorkObjectName;
						sdl.Paint += new PaintEventHandler(dlg_Paint);
					}

					RapidDataInfo[] rapidDataItems = this.GetRapidData(mechUnit.Task, typeName);
					sdl.AddItems(rapidDataItems);
					sdl.ActiveObject = activeDataName;

					this.ShowDialog(sdl, new Point(-1, ListTop));
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Runs on every repaint of the list dialog, so the items follow controller changes while
		/// the list is open.
		/// </summary>
		private void dlg_Paint(object sender, PaintEventArgs e)
		{
			try
			{
				this.UpdateActiveSelector();
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.HandleException(this, "dlg_Paint", ex);
			}
		}

		private void PanelMechUnit_ToolClick(object sender, EventArgs e)
		{
			try
			{
				this.ShowList(sender, ListType.Tool);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.HandleException(this, "PanelMechUnit_ToolClick", ex);
			}
		}

		private void PanelMechUnit_WorkObjectClick(object sender, EventArgs e)
		{
			try
			{
				this.ShowList(sender, ListType.WorkObject);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.HandleException(this, "PanelMechUnit_WorkObjectClick", ex);
			}
		}

		/// <summary>
		/// On OK with a changed mode, it requests mastership and writes the new mode to both the
		/// MechUnit and the panel. For a unit that is not active, the coordinate system button is
		/// adjusted here; for the active unit, the data-changed handler does this. The dialog is
		/// then disposed, the form restored and the coordination marks redrawn.
		/// </summary>
		private void tpsCtrlJoggingSelection_Closed(object sender, EventArgs e)
		{
			bool reqMaster = false;
			DRAVEVIO.Robotics.Dcl.Motion.MotionModeType oldMode, newMode = DRAVEVIO.Robotics.Dcl.Motion.MotionModeType.Jog1;
			DRAVEVIO.Robotics.Dcl.Motion.MotionModeType activeModeBeforeChange = this._dclJogging.ActiveMotionMode;
			JogModeSelection jogModeSelection = sender as JogModeSelection;

			try
			{
				if (jogModeSelection != null)
				{
					if (jogModeSelection.DialogResult == DialogResult.OK)
					{
						DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = GetMechUnit(this._panelMechUnitSelection.MechUnitInfo);

						oldMode = mechUnit.MotionMode;
						newMode = (DRAVEVIO.Robotics.Dcl.Motion.MotionModeType)jogModeSelection.ReturnResult;

						if (oldMode != newMode)
						{
							this._dclController.RequestMaster(MastershipResource.Motion);
							reqMaster = true;

							mechUnit.MotionMode = newMode;
							this._panelMechUnitSelection.MotionModeType = newMode;

							if (mechUnit.MechUnitInfo.Name != this._dclJogging.ActiveMechUnit.Name)
							{
								// Check if mechunit is axis mode, if axis mode hide coordination button
								foreach (PanelMechUnit panel in this._panels)
								{
									if (panel.MechUnitInfo.Name == mechUnit.MechUnitInfo.Name)
									{
										if (panel.IsAxisMode(panel.MotionModeType))
										{
											panel.HideCoordSystemButton();
										}
										else
										{
											if (mechUnit.MechUnitInfo.Type == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitType.Robot)
											{
												panel.ShowCoordSystemButton();
											}
										}
									}
								}
							}
						}
					}

					jogModeSelection.Dispose();
					jogModeSelection = null;
				}
				this.TpsUserControlActiveDialog_Closed(sender, e);

				this.UpdateCoordinationIndication();
			}

			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				if (jogModeSelection != null)
				{
					jogModeSelection.Dispose();
				}
				this.TpsUserControlActiveDialog_Closed(sender, e);

				// Change the width before showing dialog
				if (this._mode == TpsQuickFormModes.Small)
				{
					this.Width = LARGE_WIDTH;
					this.Invalidate();
				}
				this.ShowMsg(this, new MessageBoxEventHandler(this.GTPUMessageBox_Closed_Event),
					this._tpsRM.GetString("QUICKSE_TXT_ERRCHANGEMOTIONMODE"),
					this._tpsRM.GetString("QUICKSE_TXT_MECHUNITCAPTION"),
					MessageBoxIcon.Hand,
					MessageBoxButtons.OK);
				ExceptionHelp.TraceHandledSystemExceptions(this, "tpsCtrlJoggingSelection_Closed", gex);
			}

			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, "tpsCtrlJoggingSelection_Closed", ex);
			}
			finally
			{
				if (reqMaster)
				{
					this._dclController.ReleaseMaster(MastershipResource.Motion);
				}
			}
		}

		/// <summary>
		/// Same flow as the jog mode handler. On OK with a different system, mastership is
		/// requested and the new system is written to the MechUnit and the panel.
		/// </summary>
		private void tpsCtrlCoordSystemSelection_Closed(object sender, EventArgs e)
		{
			bool reqMaster = false;
			DRAVEVIO.Robotics.Controllers.RapidDomain.CoordinateSystemType oldCoordSys, newCoordSys = DRAVEVIO.Robotics.Controllers.RapidDomain.CoordinateSystemType.World;

			CoordinateSystemSelection coordSystemSelection = sender as CoordinateSystemSelection;

			try
			{
				if (coordSystemSelection != null)
				{
					if (coordSystemSelection.DialogResult == DialogResult.OK)
					{
						DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = GetMechUnit(this._panelMechUnitSelection.MechUnitInfo);

						oldCoordSys = mechUnit.CoordSystem;
						newCoordSys = (DRAVEVIO.Robotics.Controllers.RapidDomain.CoordinateSystemType)coordSystemSelection.ReturnResult;

						if (oldCoordSys != newCoordSys)
						{
							this._dclController.RequestMaster(MastershipResource.Motion);
							reqMaster = true;

							mechUnit.CoordSystem = newCoordSys;
							this._panelMechUnitSelection.CoordinateSystem = newCoordSys;
						}
					}

					coordSystemSelection.Dispose();
					coordSystemSelection = null;
				}
				this.TpsUserControlActiveDialog_Closed(sender, e);

				this.UpdateCoordinationIndication();
			}

			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				if (coordSystemSelection != null)
				{
					coordSystemSelection.Dispose();
				}
				this.TpsUserControlActiveDialog_Closed(sender, e);

				// Change the width before showing dialog
				if (this._mode == TpsQuickFormModes.Small)
				{
					this.Width = LARGE_WIDTH;
					this.Invalidate();
				}
				this.ShowMsg(this, new MessageBoxEventHandler(this.GTPUMessageBox_Closed_Event),
					this._tpsRM.GetString("QUICKSE_TXT_ERRCHANGECOORDSYSTEM"),
					this._tpsRM.GetString("QUICKSE_TXT_MECHUNITCAPTION"),
					MessageBoxIcon.Hand,
					MessageBoxButtons.OK);
				ExceptionHelp.TraceHandledSystemExceptions(this, "tpsCtrlCoordSystemSelection_Closed", gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException("TpsMecUnitForm.cs", "tpsCtrlCoordSystemSelection_Closed", ex);
			}
			finally
			{
				if (reqMaster)
				{
					this._dclController.ReleaseMaster(MastershipResource.Motion);
				}
			}
		}

		/// <summary>
		/// Shared close handler for the error messages. In Small mode it returns the form to
		/// SmallWidth.
		/// </summary>
		private void GTPUMessageBox_Closed_Event(object sender, DRAVEVIO.Robotics.Tps.Windows.Forms.MessageBoxEventArgs e)
		{
			if (this._mode == TpsQuickFormModes.Small)
			{
				this.Width = SmallWidth;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Applies a new tool under mastership when it differs from the current one. The Paint
		/// handler is removed before disposal so that a late repaint cannot call
		/// UpdateActiveSelector.
		/// </summary>
		private void tpsCtrlToolSelection_Closed(object sender, System.EventArgs e)
		{
			bool reqMaster = false;
			string oldTool = string.Empty;
			string newTool = string.Empty;

			SelectionDialogBase tsd = sender as SelectionDialogBase;

			try
			{
				if (tsd != null)
				{
					if (tsd.DialogResult == DialogResult.OK)
					{
						DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = GetMechUnit(this._panelMechUnitSelection.MechUnitInfo);

						oldTool = mechUnit.ActiveToolName;
						newTool = (string)tsd.ReturnResult;

						if (oldTool != newTool)
						{
							this._dclController.RequestMaster(MastershipResource.Motion);
							reqMaster = true;

							mechUnit.ActiveToolName = newTool;
							this._panelMechUnitSelection.ToolName = newTool;
						}
					}

					tsd.Paint -= new PaintEventHandler(dlg_Paint);
					tsd.Dispose();
					tsd = null;
				}
				this.TpsUserControlActiveDialog_Closed(sender, e);

				this.UpdateCoordinationIndication();
			}

			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				if (tsd != null)
				{
					tsd.Paint -= new PaintEventHandler(dlg_Paint);
					tsd.Dispose();
				}
				this.TpsUserControlActiveDialog_Closed(sender, e);

				string message = string.Empty;
				string caption = string.Empty;

                // After a failure, the panel goes back to the tool Jogging reports. A mastership
                // return code selects the mastership message; any other error uses the generic
                // tool message.
                this._panelMechUnitSelection.ToolName = this._dclJogging.ActiveTool;
                if (((DRAVEVIO.Robotics.Dcl.ReturnCodeRobAPI)gex.HResult) == DRAVEVIO.Robotics.Dcl.ReturnCodeRobAPI.Mastership)
                {
                    message = this._tpsRM.GetString("VIEWRCO_TXT_REQMASTERFAILED");
                    caption = this._tpsRM.GetString("COMMON_TXT_NOMASTERCAPTION");
                }
                else
                {
                    message = this._tpsRM.GetString("QUICKSE_TXT_ERRCHANGETOOL");
                    caption = this._tpsRM.GetString("QUICKSE_TXT_MECHUNITCAPTION");
                }			

				// Change the width before showing dialog
				if (this._mode == TpsQuickFormModes.Small)
				{
					this.Width = LARGE_WIDTH;
					this.Invalidate();
				}
				this.ShowMsg(this, new MessageBoxEventHandler(this.GTPUMessageBox_Closed_Event),
				message, caption, MessageBoxIcon.Hand, MessageBoxButtons.OK);
				ExceptionHelp.TraceHandledSystemExceptions(this, "tpsCtrlToolSelection_Closed", gex);
			}

			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, "tpsCtrlToolSelection_Closed", ex);
			}
			finally
			{
				if (reqMaster)
				{
					this._dclController.ReleaseMaster(MastershipResource.Motion);
				}
			}
		}

		/// <summary>
		/// Same flow as the tool handler, but for the work object. The error message here is
		/// parented to the form's parent rather than to the form.
		/// </summary>
		private void tpsCtrlWorkObjectSelection_Closed(object sender, System.EventArgs e)
		{
			bool reqMaster = false;
			string oldObject = string.Empty;
			string newObject = string.Empty;

			SelectionDialogBase wsd = sender as SelectionDialogBase;

			try
			{
				if (wsd != null)
				{
					if (wsd.DialogResult == DialogResult.OK)
					{
						DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = GetMechUnit(this._panelMechUnitSelection.MechUnitInfo);

						oldObject = mechUnit.ActiveWorkObjectName;
						newObject = (string)wsd.ReturnResult;

						if (oldObject != newObject)
						{
							this._dclController.RequestMaster(MastershipResource.Motion);
							reqMaster = true;

							mechUnit.ActiveWorkObjectName = newObject;
							this._panelMechUnitSelection.WorkObjectName = newObject;
						}
					}

					wsd.Paint -= new PaintEventHandler(dlg_Paint);
					wsd.Dispose();
					wsd = null;
				}
				this.TpsUserControlActiveDialog_Closed(sender, e);

				this.UpdateCoordinationIndication();
			}

			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				if (wsd != null)
				{
					wsd.Paint -= new PaintEventHandler(dlg_Paint);
					wsd.Dispose();
				}
				this.TpsUserControlActiveDialog_Closed(sender, e);

				// Change the width before showing dialog
				if (this._mode == TpsQuickFormModes.Small)
				{
					this.Width = LARGE_WIDTH;
					this.Invalidate();
				}
				this.ShowMsg(this.Parent, new MessageBoxEventHandler(this.GTPUMessageBox_Closed_Event),
					this._tpsRM.GetString("QUICKSE_TXT_ERRCHANGEWOBJ"),
					this._tpsRM.GetString("QUICKSE_TXT_MECHUNITCAPTION"),
					MessageBoxIcon.Hand,
					MessageBoxButtons.OK);
				ExceptionHelp.TraceHandledSystemExceptions(this, "tpsCtrlWorkObjectSelection_Closed", gex);
			}

			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, "tpsCtrlWorkObjectSelection_Closed", ex);
			}
			finally
			{
				if (reqMaster)
				{
					this._dclController.ReleaseMaster(MastershipResource.Motion);
				}
			}
		}


		/// <summary>
		/// Queues the message box with BeginInvoke and returns at once, so the caller can finish
		/// its cleanup first.
		/// </summary>
		private void ShowMsg(Control parent, MessageBoxEventHandler handler, string msg, string caption,
					MessageBoxIcon icon, MessageBoxButtons buttons)
		{
			try
			{
				TpsMecUnitForm.MsgEventArgs mea = new MsgEventArgs(parent, handler, msg, caption, icon, buttons);
				this.BeginInvoke(new EventHandler(this.ShowMsgAsynch), this, mea);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, "ShowMsg", ex);
			}
		}

		/// <summary>
		/// Shows the queued box. Failures are only traced, since there is no caller left to receive
		/// them.
		/// </summary>
		private void ShowMsgAsynch(object sender, EventArgs args)
		{
			try
			{
				if (args != null)
				{
					TpsMecUnitForm.MsgEventArgs mea = args as TpsMecUnitForm.MsgEventArgs;
					if (mea != null)
					{
						GTPUMessageBox.Show(mea.Parent, mea.Handler, mea.Msg, mea.Caption, mea.Icon, mea.Buttons);
					}
				}
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.TraceHandledSystemExceptions(this, "ShowMsgAsynch", ex);
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// Exactly the panels whose Url matches are highlighted, and every other panel is cleared.
		/// </summary>
		private void ShowActiveMechUnit(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo)
		{
			const string SRCFUNC = "ShowActiveMechUnit";
			try
			{
				//	Indicate active mech-unit
				foreach (PanelMechUnit panel in this._panels)
				{
					if (panel != null)
					{
						if (panel.MechUnitInfo.Url == mechUnitInfo.Url)
						{
							panel.ShowMechUnitSelected();
						}
						else
						{
							panel.HideMechUnitSelected();
						}
					}
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Panels at index 0 to 2 are visible without scrolling. For a later index, up to two
		/// following panels are added and the strip moves so that the target becomes the third
		/// slot. With six panels and the active one at index 3, the target becomes 5 and the shift
		/// is (5 - 2) * 155 = 465.
		/// </summary>
		private void EnsureActiveMechUnitVisibleAtStartup()
		{
			const string SRCFUNC = "EnsureAciveMechUnitVisible";

			try
			{
				// Find active mech unit panel 
				PanelMechUnit activeMechUnitPanel = this.GetActivePanelMechUnit();
				int activeMechUnitPanelIndex = this._panels.IndexOf(activeMechUnitPanel);

				// If active mech unit is not visible, scroll to show active
				if (activeMechUnitPanelIndex > 2)
				{

					if (activeMechUnitPanelIndex < this._panels.Count - 1)
					{
						// Add mech unit to right
						activeMechUnitPanelIndex++;
						if (activeMechUnitPanelIndex < this._panels.Count - 1)
						{
							// Add next mech unit to right if not last panel
							activeMechUnitPanelIndex++;
						}
					}
					// Calculate scroll distance (number of mech units to scroll)
					int posCorrectionDist = (activeMechUnitPanelIndex - 2) * 155;

					this._mrsCtrlMechUnits.Left = this._mrsCtrlMechUnits.Left - posCorrectionDist;
					this.UpdateScrollButtons();
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}
		/// <summary>
		/// Only "tooldata" and "wobjdata" are recognised. Any other type is traced and yields an
		/// empty array.
		/// </summary>
		private RapidDataInfo[] GetRapidData(string motionTask, string dataType)
		{
			const string SRCFUNC = "GetRapidData(string, string)";

			RapidDataInfo[] rapidData = new RapidDataInfo[0];

			try
			{
				switch (dataType)
				{
					case "tooldata":
						rapidData = this._dclJogging.GetTools(motionTask);
						break;
					case "wobjdata":
						rapidData = this._dclJogging.GetWorkObjects(motionTask);
						break;
					default:
						NetTrace.Write(string.Format(
							"[TpsCtrlQuickSet] TpsMechUnitForm: Wrong parameters sent to GetRapidData. motionTask = '{0}',   dataType = '{1}'\n", motionTask, dataType));
						break;
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
			return rapidData;
		}
		#endregion

		/// <summary>
		/// Only a single-unit form changes size. The connector is erased at the old size and
		/// redrawn after SetSize, because its end points depend on Width. The details button is
		/// then moved to the new bottom-right corner and relabelled.
		/// </summary>
		private void _detailsButton_Click(object sender, EventArgs e)
		{
			const string SRCFUNC = "_detailsButton_Click";
			try
			{
				if (!PanelMechUnit._detailsActive)
				{
					if (this._mecCoord.NrOfMechUnits == 1)
					{
						DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo activeMech = this._dclJogging.ActiveMechUnit;
						this._ConnectButton(activeMech, this.BackColor);
						this._mode = TpsQuickFormModes.Large;
						this.SetSize(TpsQuickFormModes.Large);
						this._ConnectButton(activeMech, TpsControl.DRAVEVIO_BG_Head_B);
					}
					_detailsButton.Location = new Point(this.Width - _detailsButton.Width - 8,
						this.Height - _detailsButton.Height - 8);
					_detailsButton.Text = this._tpsRM.GetString("QUICKSE_TXT_HIDEDET");
				}
				else
				{
					if (this._mecCoord.NrOfMechUnits == 1)
					{
						DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo activeMech = this._dclJogging.ActiveMechUnit;
						this._ConnectButton(activeMech, this.BackColor);
						this._mode = TpsQuickFormModes.Small;
						this.SetSize(TpsQuickFormModes.Small);
						this._ConnectButton(activeMech, TpsControl.DRAVEVIO_BG_Head_B);
					}

					_detailsButton.Location = new Point(this.Width - _detailsButton.Width - 8,
						this.Height - _detailsButton.Height - 8);
					_detailsButton.Text = this._tpsRM.GetString("QUICKSE_TXT_SHOWDET");
				}

				this.Invalidate();
				this.DetailsButtonClicked(this, e);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// Raises CoordinationButton_Clicked, which the CoordinationMediator handles.
		/// </summary>
		private void _coordinationButton_Click(object sender, EventArgs e)
		{
			const string SRCFUNC = "_coordinationButton_Click";
			try
			{
				// signal to mediator that coordination button has been clicked
				this.CoordinationButton_Clicked(this, e);
			}
			catch (System.Exception ex)
			{
				ExceptionHelp.GenerateException(this, SRCFUNC, ex);
			}
		}

		/// <summary>
		/// CoordinationMediator class.
		/// </summary>
		/// <remarks>
		/// Updates the mech units to be correct at all times, if any changes are made.
		/// The class holds the mech unit list, updates is when neccessary, and controls the
		/// coordination button.
		/// Coordination button control should not be possible to displace
		/// (outside the TpsMechForm), but place it here beng mediator
		/// between mech unit forms (i.e. TpsMecForm and TpsMechAxisForm)
		/// </remarks>
		#region CoordinationMediator class

		internal class CoordinationMediator : IDisposable
		{
			private Jogging _dclJogging;
			private TpsMecUnitForm _mecUnitForm;
			private Controller _dclController;
			private DRAVEVIO.Robotics.Tps.Windows.Forms.Button _coordinationButton;
			/// <summary>
			/// Coordinated units other than the active one. Their order matches the indices in
			/// previousMechUnitsCoordSystem.
			/// </summary>
			private ArrayList _coordMechUnits;
			private TpsResourceManager _tpsRM;
			/// <summary>
			/// Units whose MechUnitDataChanged events this object subscribed to. Dispose walks this
			/// array to unsubscribe.
			/// </summary>
			private MechUnit[] _mechUnits;
			/// <summary>
			/// True while coordination is switched off and the button reads COORDON.
			/// _setupCoordination resets it to false.
			/// </summary>
			private bool _clicked;

			/// <summary>
			/// Created only as a target for Invoke, so that MechUnit events can be marshalled to
			/// the GUI thread.
			/// </summary>
			private TpsControl _guiControl;
			/// <summary>
			/// Set while the toggle handler changes coordinate systems.
			/// _MechUnit_MechUnitDataChanged skips its coordination bookkeeping while this is true.
			/// </summary>
			private bool working;

			#region Public Methods

			/// <summary>
			/// Subscribes to the form's coordination event and to the active-unit change, then to
			/// every unit's data events through the form's cache. The mediator therefore listens to
			/// the same MechUnit objects the form later disposes. The button state is set up last.
			/// </summary>
			public CoordinationMediator(TpsMecUnitForm mecUnitForm,
				DRAVEVIO.Robotics.Tps.Windows.Forms.Button coordinationButton,
				Jogging dclJogging,
				DRAVEVIO.Robotics.Dcl.Controller dclController)
			{
				const string SRCFUNC = "CoordinationMediator";

				try
				{
					this._tpsRM = new TpsResourceManager();
					this._guiControl = new TpsControl();

					//	build lists
					this._dclJogging = dclJogging;
					this._mecUnitForm = mecUnitForm;
					this._dclController = dclController;
					this._coordinationButton = coordinationButton;
					this._coordMechUnits = new ArrayList();

					//	set start conditions
					this._mecUnitForm.CoordinationButton_Clicked += new EventHandler(this._mecUnitForm_CoordinationButton_Clicked);
					this._dclJogging.ActiveMechUnitChanged += new EventHandler(this._dclJogging_ActiveMechUnitChanged);

					//	install triggers
					DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo[] mechUnitInfos = this._dclJogging.GetMechUnits();

					this._mechUnits = new MechUnit[mechUnitInfos.Length];
					int i = 0;
					foreach (DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo in mechUnitInfos)
					{
						this._mechUnits[i] = this._mecUnitForm.GetMechUnit(mechUnitInfo);
						this._mechUnits[i].MechUnitDataChanged += new MechUnitDataEventHandler(this.MechUnit_MechUnitDataChanged);
						i++;
					}

					this._setupCoordination();
				}
				catch (DRAVEVIO.Robotics.GeneralException gex)
				{
					ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
				}
				catch (System.Exception ex)
				{
					ExceptionHelp.GenerateException(this, SRCFUNC, ex);
				}
			}

			/// <summary>
			/// Unsubscribes from everything it hooked and releases its references. The MechUnit
			/// objects are not disposed here, because the form owns them.
			/// </summary>
			public void Dispose()
			{
				const string SRCFUNC = "Dispose";
				try
				{
					this._mecUnitForm.CoordinationButton_Clicked -= new EventHandler(this._mecUnitForm_CoordinationButton_Clicked);
					if (this._dclJogging != null)
					{
						this._dclJogging.ActiveMechUnitChanged -= new EventHandler(this._dclJogging_ActiveMechUnitChanged);
					}
					foreach (MechUnit mechUnit in this._mechUnits)
					{
						mechUnit.MechUnitDataChanged -= new MechUnitDataEventHandler(this.MechUnit_MechUnitDataChanged);
					}
					this._mechUnits = null;
					this._coordMechUnits = null;
					this._mecUnitForm = null;
					this._dclController = null;
					this._coordinationButton = null;
					this._dclJogging = null;
					if (this._guiControl != null)
					{
						this._guiControl.Dispose();
					}
					this._guiControl = null;
				}
				catch (DRAVEVIO.Robotics.GeneralException gex)
				{
					ExceptionHelp.ReThrowException(this, SRCFUNC, gex);
				}
				catch (System.Exception ex)
				{
					ExceptionHelp.GenerateException(this, SRCFUNC, ex);
				}
			}

			#endregion //public

			#region Private Methods

			/// <summary>
			/// Each call treats coordination as on again. The button shows only when Jogging
			/// reports coordination, and the list holds the coordinated units minus the active one.
			/// ArrayList.Remove uses Equals.
			/// </summary>
			private void _setupCoordination()
			{
				const string SRCFUNC = "_setupCoordination";

				bool coordinate = false;

				this._clicked = false;

				// delete all coordination information
				try
				{
					coordinate = this._dclJogging.CoordinationExist;
					this._coordMechUnits.Clear();

					//	create button if there are coordinated mech units
					if (coordinate)
					{
						this._coordinationButton.Visible = true;
						this._coordinationButton.BringToFront();
						this._coordinationButton.Text = this._tpsRM.GetString("QUICKSE_TXT_COORDOFF");

						DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo[] coordList = this._dclJogging.GetCoordinatedMechUnits();
						this._coordMechUnits.Clear();
						foreach (DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mech in coordList)
						{
							this._coordMechUnits.Add(mech);
						}
						//calcnewlist
						this._coordMechUnits.Remove(this._dclJogging.ActiveMechUnit);
					}
					else
					{
						this._coordinationButton.Visible = false;
					}
				}
				catch (DRAVEVIO.Robotics.GeneralException gex)
				{
					ExceptionHelp.HandleException(this, SRCFUNC, gex);
				}
				catch (System.Exception ex)
				{
					ExceptionHelp.GenerateException(this, SRCFUNC, ex);
				}
			}

			/// <summary>
			/// Switching off saves each listed unit's coordinate system at the same index and sets
			/// the unit to Base. For example, [B, C] in WorkObject are saved as [WorkObject,
			/// WorkObject]. Switching on restores the saved systems, or WorkObject if nothing was
			/// saved. The saved array is static, so it is shared by all instances.
			/// </summary>
			private void _mecUnitForm_CoordinationButton_Clicked(object sender, EventArgs args)
			{
				const string SRCFUNC = "_mecUnitForm_CoordinationButton_Clicked";
				try
				{
					if (!this._clicked)
					{
						this.working = true;
						// store info about which mech units were coordinated
						previousMechUnitsCoordSystem = new CoordinateSystemType[this._coordMechUnits.Count];

						MechUnit mechUnit;
						for (int i = 0; i < this._coordMechUnits.Count; i++)
						{
							mechUnit = this._mecUnitForm.GetMechUnit((DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo)this._coordMechUnits[i]);
							previousMechUnitsCoordSystem[i] = mechUnit.CoordSystem;
							this._setCoordinateSystem((DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo)this._coordMechUnits[i], CoordinateSystemType.Base);
						}
						this.working = false;
						this._coordinationButton.Text = this._tpsRM.GetString("QUICKSE_TXT_COORDON");
						this._clicked = true;
						this._mecUnitForm.UpdateCoordinationIndication();
					}
					else
					{
						this.working = true;
						// return mech units to coordinated state
						for (int i = 0; i < this._coordMechUnits.Count; i++)
						{
							if (previousMechUnitsCoordSystem != null)
							{
								this._setCoordinateSystem((DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo)this._coordMechUnits[i], previousMechUnitsCoordSystem[i]);
							}
							else
							{
								this._setCoordinateSystem((DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo)this._coordMechUnits[i], CoordinateSystemType.WorkObject);
							}
						}
						// clear info about coordinated mech units
						previousMechUnitsCoordSystem = null;
						this.working = false;
						this._coordinationButton.Text = this._tpsRM.GetString("QUICKSE_TXT_COORDOFF");
						this._clicked = false;
						this._mecUnitForm.UpdateCoordinationIndication();
					}
				}
				catch (DRAVEVIO.Robotics.GeneralException gex)
				{
					ExceptionHelp.HandleException(this, SRCFUNC, gex);
				}
				catch (System.Exception ex)
				{
					ExceptionHelp.GenerateException(this, SRCFUNC, ex);
				}
			}

			/// <summary>
			/// Mastership is requested only when the system actually differs. Controller errors are
			/// traced and not raised, so the toggle loop continues with the next unit.
			/// </summary>
			private void _setCoordinateSystem(DRAVEVIO.Robotics.Dcl.Motion.MechUnitInfo mechUnitInfo, CoordinateSystemType type)
			{
				const string SRCFUNC = "_setCoordinateSystem";
				bool reqMaster = false;
				CoordinateSystemType oldCoordSys, newCoordSys = DRAVEVIO.Robotics.Controllers.RapidDomain.CoordinateSystemType.World;

				try
				{
					DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = this._mecUnitForm.GetMechUnit(mechUnitInfo);
					// change active mech unit and set corresponding gui contents
					oldCoordSys = mechUnit.CoordSystem;
					newCoordSys = type;

					if (oldCoordSys != newCoordSys)
					{
						this._dclController.RequestMaster(MastershipResource.Motion);
						reqMaster = true;
						mechUnit.CoordSystem = newCoordSys;
					}
				}
				catch (DRAVEVIO.Robotics.GeneralException gex)
				{
					ExceptionHelp.TraceHandledSystemExceptions(this, SRCFUNC, gex);
				}
				catch (System.Exception ex)
				{
					ExceptionHelp.GenerateException(this, SRCFUNC, ex);
				}
				finally
				{
					if (reqMaster)
					{
						this._dclController.ReleaseMaster(MastershipResource.Motion);
					}
				}
			}
			#endregion

			#region Events/Delegates

			/// <summary>
			/// Control.Invoke on the hidden control runs the handler synchronously on the thread
			/// that owns that control.
			/// </summary>
			private void MechUnit_MechUnitDataChanged(DRAVEVIO.Robotics.Dcl.Motion.MechUnit sender, DRAVEVIO.Robotics.Dcl.Motion.MechUnitDataEventArgs args)
			{
				try
				{
					// Work in GUI thread to avoid thread related issues
					// like "the calling thread cannot access the control because it is owned by other thread"
					this._guiControl.Invoke(new EventHandler(this._MechUnit_MechUnitDataChanged), sender, args);
				}
				catch (System.Exception ex)
				{
					ExceptionHelp.HandleException(this, "MechUnit_ActiveMechUnitDataChanged", ex);
				}
			}

			/// <summary>
			/// Reacts only to work object or coordinate system changes on units that are not
			/// active, and only when the toggle is not running. A unit that is no longer
			/// coordinated is dropped, and the button hides when none are left. A unit that is
			/// coordinated causes a full rebuild, which also resets _clicked.
			/// </summary>
			private void _MechUnit_MechUnitDataChanged(object sender, System.EventArgs args)
			{
				const string SRCFUNC = "_MechUnit_MechUnitDataChanged";

				try
				{
					DRAVEVIO.Robotics.Dcl.Motion.MechUnit mechUnit = (DRAVEVIO.Robotics.Dcl.Motion.MechUnit)sender;
					DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason reason = ((DRAVEVIO.Robotics.Dcl.Motion.MechUnitDataEventArgs)args).Reason;
					if (mechUnit.MechUnitInfo.Name != this._dclJogging.ActiveMechUnit.Name)
					{
						// Check coordination
						if (reason == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason.WorkObject ||
							reason == DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitDataChangeReason.CoordinateSystem)
						{
							if (!this.working)
							{
								if (!mechUnit.IsCoordinated)
								{
									this._coordMechUnits.Remove(mechUnit.MechUnitInfo);
									if (this._coordMechUnits.Count == 0)
									{
										this._coordinationButton.Visible = false;
									}
									else
									{
										this._coordinationButton.Visible = true;
									}
								}
								else
								{
									this._setupCoordination();
								}

								this._mecUnitForm.Jogging_Update(mechUnit.MechUnitInfo);
								this._mecUnitForm.UpdateCoordinationIndication();
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					ExceptionHelp.HandleException(this, SRCFUNC, ex);
				}
			}
			/// <summary>
			/// Marshals to the form's thread with a synchronous Invoke.
			/// </summary>
			private void _dclJogging_ActiveMechUnitChanged(object sender, EventArgs e)
			{
				const string SRCFUNC = "_dclJogging_ActiveMechUnitChanged";

				try
				{
					this._mecUnitForm.Invoke(new EventHandler(this._handleActiveMechUnitChange));
				}
				catch (System.Exception ex)
				{
					ExceptionHelp.GenerateException(this, SRCFUNC, ex);
				}
			}

			/// <summary>
			/// A new active unit changes which units count as coordinated partners, so the list and
			/// the button are rebuilt before the form refreshes.
			/// </summary>
			private void _handleActiveMechUnitChange(object sender, EventArgs e)
			{
				const string SRCFUNC = "_handleActiveMechUnitChange";

				try
				{
					this._setupCoordination();
					this._mecUnitForm.UpdateJogging();
				}
				catch (System.Exception ex)
				{
					ExceptionHelp.GenerateException(this, SRCFUNC, ex);
				}
			}
			#endregion//events/delegates
		}
		#endregion // CoordinationMediator
	}
}
