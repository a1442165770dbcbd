/*
 * Shows the controller's RAPID tasks in a checkbox list on a quick-set panel and lets a user who
 * holds the debug right change each task's selection state. The constructor builds the list and
 * fills it from the task panel and task info. It then subscribes to execution-state,
 * operating-mode, settings and task-panel events, and Dispose removes those subscriptions.
 * Controller events are forwarded with Invoke to handlers that reload the list or update its
 * images. _enabledListView decides which rows are enabled and show checkboxes, from the execution
 * status, operating mode, settings level and the controller's user-change flag.
 */
using System;
using System.Drawing;
using System.Collections;

using System.Windows.Forms;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Dcl.IOSystem;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Settings;

using System.Reflection;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	public class TpsTaskForm : TpsQuickSetBase, IPendingEventHandlerObjects
	{
		#region Fields
		private TpsResourceManager _tpsRM = null;
		private Controller _dclController = null;
		private Rapid _dclRapid = null;
		/// <summary>
		/// Result of the debug-rights check; null means the user lacks the right, which selects the
		/// click handler in _createControls and makes operating-mode events be ignored.
		/// </summary>
		private Controller.Grant _grantDEBUG = null;
		private System.Windows.Forms.TextBox _noGrant;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.ListView _listView;
		private string _uasViewLevel = string.Empty;
		/// <summary>
		/// Latest task panel read from the controller; refreshed by both _loadListView and
		/// _enabledListView and searched by name in GetTaskPanelItem.
		/// </summary>
		private Rapid.TaskPanelItem[] _taskPanelItems;
		/// <summary>
		/// Level string from system settings, compared with TaskPanelSetting.AllEnabled in
		/// _enabledListView.
		/// </summary>
		private string _tpsTaskPanelSettings;
        /// <summary>
        /// Objects registered through IPendingEventHandlerObjects; created lazily and only touched
        /// under _lockPendingObjects.
        /// </summary>
        private ArrayList _pendingObjects;
        private object _lockPendingObjects = new object();

        /// <summary>
        /// Localized label for normal tasks; rows count as normal by comparing their type column
        /// with this text, so it must be loaded before the list is filled.
        /// </summary>
        private string _STR_TASKNORMAL = String.Empty;
        /// <summary>
        /// True while the TaskPanelChanged handler is attached, so repeated Activate calls never
        /// attach it twice and detaching happens at most once.
        /// </summary>
        private bool _bSubscribeTPSChanged;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// The rights check comes before any control is built because _createControls chooses the
		/// click handler from its result, and _createControls must precede the steps that use
		/// _listView. GeneralException is passed to ReThrowException and other exceptions to
		/// GenerateException, a pattern repeated across the class.
		/// </summary>
		public TpsTaskForm(DRAVEVIO.Robotics.Dcl.Rapid.Rapid dclRapid
								,			  DRAVEVIO.Robotics.Dcl.Controller dclController 
								, TpsQuickFormModes mode
                                , TpsQuickBarInfo qBarInfo) : base(mode, qBarInfo)
		{
			try
			{	
				_tpsRM = new DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager();
                _STR_TASKNORMAL = _tpsRM.GetString("COMMON_TXT_TASKNORM");
				_dclRapid = dclRapid;
				_dclController = dclController;
                _grantDEBUG = _dclController.CheckUASRights("UAS_RAPID_DEBUG");  // must check immediately.

                InitializeComponent();
				RightCaption = _tpsRM.GetString("QUICKSE_TXT_TASKTITLE");
				CmdHalfOrDoubleVisible = false;
				_createControls();
				_updateTaskPanelSettings();
				_setTaskStatusImages();
				_loadListView();
				_enabledListView();
				_dclRapid.ExecutionStateChange += new DRAVEVIO.Robotics.Dcl.Rapid.Rapid.RapidExecutionStateChangeHandler(_onTaskExecution_Changed);
				_dclController.OperatingModeChange += new DRAVEVIO.Robotics.Dcl.Controller.OperatingModeChangeHandler(_dclController_OperatingModeChange);
				// Listens to the "TaskPanelSettings" category so a settings change re-reads the
				// level and reapplies the row rules.
				TafReflector.SubscribeCategory(this,new TafReflectorEventHandler(_onTaskPanelSettings_Changed), new string[]{"TaskPanelSettings"});
				_subscribeRapidTaskPanelChangedEvent(true);

				// Disables the listView
				if (_grantDEBUG == null || _dclController.OperatingMode == DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType.AUTO)
				{
					// Under soft safety the rows stay enabled even without the debug right or in
					// AUTO.
					if (!Controller.IsSoftSafety)
					{
						_disableListView();
					}
				}
            }
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"TpsSpeedForm", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "TpsSpeedForm", ex);
			}
		}
		#endregion Constructor

		#region Methods
		/// <summary>
		/// Child controls are disposed only when disposing is true, but the event unsubscriptions
		/// run in both cases; the IsDisposed check keeps a second call from repeating them.
		/// Removing with a newly created delegate works because delegate removal matches on target
		/// and method.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (!IsDisposed)
				{
					if (disposing) 
					{
                        if (_noGrant != null)
                        {
                            _noGrant.Dispose();
                        }
                        _noGrant = null;

                        if (_listView != null)
                        {
                            _listView.Dispose();
                        }
                        _listView = null;
					} 
					_dclRapid.ExecutionStateChange -= new DRAVEVIO.Robotics.Dcl.Rapid.Rapid.RapidExecutionStateChangeHandler(_onTaskExecution_Changed);
					_dclController.OperatingModeChange -= new DRAVEVIO.Robotics.Dcl.Controller.OperatingModeChangeHandler(_dclController_OperatingModeChange);
					TafReflector.UnsubscribeCategory(this,new TafReflectorEventHandler(_onTaskPanelSettings_Changed), new string[]{"TaskPanelSettings"});
					// Passing false detaches the task-panel handler only if the flag says it is
					// attached.
					_subscribeRapidTaskPanelChangedEvent(false);
					// call the dispose method of the base class.
					base.Dispose(disposing);
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "Dispose", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Dispose", ex);
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
            try
            {
                base.OnPaint(pe);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "OnPaint", ex);
            }
		}

		/// <summary>
		/// Rebuilds the list from scratch, since tasks may have changed while the form was
		/// inactive, then reattaches the task-panel handler removed by Deactivate.
		/// </summary>
		public override void Activate()
		{
			try
			{
				_listView.Items.Clear();
				_loadListView();
				_listView.Invalidate();
				_subscribeRapidTaskPanelChangedEvent(true);
            }
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "Activate", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Activate", ex);
			}
		}

		/// <summary>
		/// Only the task-panel handler is detached; the execution-state and operating-mode handlers
		/// stay attached until Dispose.
		/// </summary>
		public override void Deactivate()
		{
			try
			{
				_subscribeRapidTaskPanelChangedEvent(false);
            }
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "Deactivate", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Deactivate", ex);
			}
		}

		/// <summary>
		/// Attaches or detaches _OnDclRapid_TaskPanelChanged, with _bSubscribeTPSChanged keeping at
		/// most one attachment.
		/// </summary>
		private void _subscribeRapidTaskPanelChangedEvent(bool enable)
		{
			try
			{
				if (enable)
				{
					if(!_bSubscribeTPSChanged)
					{
						_dclRapid.TaskPanelChanged += new Rapid.TaskPanelEventHandler(_OnDclRapid_TaskPanelChanged);
						_bSubscribeTPSChanged = true;
					}
				}
				else
				{
					if(_bSubscribeTPSChanged)
					{
						_dclRapid.TaskPanelChanged -= new Rapid.TaskPanelEventHandler(_OnDclRapid_TaskPanelChanged);
						_bSubscribeTPSChanged = false;
					}
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_subscribeRapidTaskPanelChangedEvent", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_subscribeRapidTaskPanelChangedEvent", ex);
			}
		}

		#region create controls
		private void _createControls()
		{
			try
			{
                // The list starts 5 pixels below the base form's top border offset.
                int pTop = TopBorderOffset + 5;
			
				// create the middle textBox containing "No grant" text and hide it.
				_noGrant = new System.Windows.Forms.TextBox();
				_noGrant.Multiline = true;
				_noGrant.WordWrap = true;
				_noGrant.ReadOnly = true;
				_noGrant.Font = TpsFont.Font12b;
				_noGrant.BackColor = BackColor;
				_noGrant.Location = new System.Drawing.Point(10,110);
				_noGrant.Size = new System.Drawing.Size(220,250);
				_noGrant.Text = _tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG2");
				_noGrant.Visible = false;
				Controls.Add (_noGrant);

				// create the listview containing the tasks.
				_listView = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListView();
				_listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
				_listView.View = System.Windows.Forms.View.Details;
				_listView.MultiSelect = true;
				_listView.CheckBoxes = true;
				_listView.Sorting = DRAVEVIO.Robotics.Tps.Windows.Forms.SortOrder.Ascending;
				_listView.SelectionEnabledOverScrollbuttons = true;
				_listView.Font = TpsFont.Font8b;
				_listView.ItemHeigth = 38;
				_listView.Size = new System.Drawing.Size(248,350);
				_listView.Location = new System.Drawing.Point(1,pTop);
                _listView.EnabledChanged += new EventHandler(_listView_EnabledChanged);
				_listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
				_listView.BorderSize = 0;

				// Without the debug right a click only shows the access-denied message; with it,
				// item activation goes to _OnItemClick.
				if (_grantDEBUG == null)
				{
					_listView.Click += new EventHandler(uas_listView_Click);
				}
				else
				{
					_listView.ItemActivate +=new EventHandler(_OnItemClick);
				}

				DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader columnTask = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
				columnTask.Text = _tpsRM.GetString("QUICKSE_TXT_TASKCOL1");
				// Each of the two columns takes half of the 248-pixel width, 124 pixels.
				columnTask.Width = _listView.Width / 2;
				_listView.Columns.Add(columnTask);

				// create the second column 
				DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader columnState = new DRAVEVIO.Robotics.Tps.Windows.Forms.ColumnHeader();
				columnState.Text = _tpsRM.GetString("QUICKSE_TXT_TASKCOL2");
				columnState.Width = _listView.Width / 2;
				_listView.Columns.Add(columnState);

				// add the listview to the controls.
				Controls.Add(_listView);
			}
			catch(Exception ex)
			{
				ExceptionHelp.GenerateException(this,"_createControls",ex);
			}
		}
        #endregion create controls

		/// <summary>
		/// Linear search by exact name; when no name matches it returns a freshly constructed item,
		/// so callers always get an item back.
		/// </summary>
		private Rapid.TaskPanelItem GetTaskPanelItem(string name)
		{
			Rapid.TaskPanelItem v3Item = new Rapid.TaskPanelItem();
			for (int i=0; i<_taskPanelItems.Length; ++i)
			{
				if (name == _taskPanelItems[i].Name)
				{
					v3Item = _taskPanelItems[i];
					break;
				}
			}
			return v3Item;
		}

        private TaskInfo[] GetTasks()
        {
            return _dclRapid.Tasks;
        }
		#region load list view
		/// <summary>
		/// Appends one row per task and does not clear the list, so callers clear Items first. Each
		/// row's Tag holds its task panel item, which later handlers match by name. Subitem 1 holds
		/// the type text and status image, subitem 2 the trust level. The rows' enabled state is
		/// then set by _enabledListView using the user-change flag read here.
		/// </summary>
		private void _loadListView()
		{
            try
            {
                bool bUserChangeAllowed = false;
                _listView.SuspendLayout();
				// Also yields the flag that says whether the user may change task selection.
				_taskPanelItems = _dclRapid.GetTaskPanel(out bUserChangeAllowed);

				TaskInfo[] tnInfoList = GetTasks();

				for (int i=0; i<tnInfoList.Length; i++)
				{
					DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item = new DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem();
					// Two subitems are added so that indexes 1 and 2 exist for the type and
					// trust-level text below.
					item.SubItems.Add(new ListViewSubItem());
					item.SubItems.Add(new ListViewSubItem());

					DRAVEVIO.Robotics.Dcl.Rapid.Task task = new DRAVEVIO.Robotics.Dcl.Rapid.Task(tnInfoList[i]);
					Rapid.TaskPanelItem v3 = GetTaskPanelItem(tnInfoList[i].Name);

					// A row is checked only when its panel item is Active.
					item.Checked = (v3.State == TaskSelectionState.Active);
					item.Text = task.Name;
					item.Tag = v3;

					switch (task.Type)
					{
						case DRAVEVIO.Robotics.Dcl.Rapid.TaskType.Normal:
                            item.SubItems[1].Text = _STR_TASKNORMAL;
							break;
						case DRAVEVIO.Robotics.Dcl.Rapid.TaskType.Semstat:
							item.SubItems[1].Text = _tpsRM.GetString("COMMON_TXT_TASKSEMSTAT");
							break;
						case DRAVEVIO.Robotics.Dcl.Rapid.TaskType.Stat:
							item.SubItems[1].Text = _tpsRM.GetString("COMMON_TXT_TASKSTAT");
							break;
						default:
							break;
					}
					switch (task.ExecutionState)
					{
						case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionState.Empty:
						case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionState.NotRunning:
							// ImageIndex -1 shows no image; 0 and 1 refer to the run and stop
							// icons in the order _setTaskStatusImages adds them.
							item.SubItems[1].ImageIndex = -1;
							break;
						case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionState.Running:
							item.SubItems[1].ImageIndex = 0;
							break;
						case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionState.Stopped:
							item.SubItems[1].ImageIndex = 1;
							break;
						default:
							break;
					}
					item.SubItems[2].Text = task.TrustLevel.ToString();
					if (task.TrustLevel != TaskTrustLevel.Trusted)
					{
						// Rows of tasks that are not Trusted start disabled, though
						// _enabledListView may set Enabled again later.
						item.Enabled = false;
					}
					_listView.Items.Add(item);
					// The Task wrapper is disposed once its values are copied into the row.
					task.Dispose();
				}
				_enabledListView(bUserChangeAllowed);
				_listView.ResumeLayout();
			}
            catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"_loadListView", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this,"_loadListView", ex);
			}
		}
		#endregion load list view

		#region disableListView
		/// <summary>
		/// Sets Enabled false on every row; the ListView's own Enabled property is left unchanged.
		/// </summary>
		private void _disableListView()
		{
			try
            {
                foreach(DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item in _listView.Items)
                {
					item.Enabled = false;
				}
			}
            catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"_disableListView", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this,"_disableListView", ex);
			}
		}
		#endregion disableListView

		private void _setTaskStatusImages()
		{
			try
			{
				// Add order fixes the indexes used elsewhere: 0 for the run icon, 1 for the stop
				// icon.
				ImageList statusIcons = new ImageList();
				statusIcons.ImageSize = new System.Drawing.Size(30,25);
				statusIcons.Images.Add(_tpsRM.GetImage("InstantRun.png"));
				statusIcons.Images.Add(_tpsRM.GetImage("InstantStop.png"));
				_listView.SubItemsImageList = statusIcons;
			}
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"_setTaskStatusImages", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this,"_setTaskStatusImages", ex);
			}
		}


		private void _updateTaskPanelSettings()
		{
			try
			{
				TpsFPSystemSettings systemSettings = new TpsFPSystemSettings(string.Empty);
				// Reads the "level" property of the "TaskPanelSettings" section.
				_tpsTaskPanelSettings = systemSettings.GetProperty("TaskPanelSettings", "level");
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this,"_updateTaskPanelSettings", ex);
			}
		}
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}

        /// <summary>
        /// Reapplies the row rules whenever the control's Enabled state flips.
        /// </summary>
        private void _listView_EnabledChanged(object sender, EventArgs e)
        {
            try
            {
                _enabledListView();
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "_listView_EnabledChanged", ex);
            }
        }

		#region UI event handlers
		/// <summary>
		/// Runs directly on the calling thread, without Invoke.
		/// </summary>
		private void _onTaskPanelSettings_Changed(object sender, TafReflectionMessage msg)
		{
			_updateTaskPanelSettings();
			_enabledListView();
		}

		/// <summary>
		/// Invoke runs the reload on the UI thread and waits for it to finish; failures go to
		/// HandleException instead of being rethrown.
		/// </summary>
		private void _OnDclRapid_TaskPanelChanged(object sender, Rapid.TaskPanelEventArgs args)
		{
			try
			{
				Rapid.TaskPanelEventHandler updateTaskPanel = new Rapid.TaskPanelEventHandler(_OnUpdateTaskPanelChanged);
				object[] parameterList = new object[2]{sender,args};
				Invoke(updateTaskPanel, parameterList );
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this,"_OnDclRapid_TaskPanelChanged",ex);		
			}
		}

		/// <summary>
		/// Example: if row 4 was at the top before the reload, it is put back there; 0 is left
		/// alone since that is where a fresh list starts.
		/// </summary>
		private void _OnUpdateTaskPanelChanged(object sender, Rapid.TaskPanelEventArgs args)
		{
			try
			{
				// Keep the scroll position across the reload.
				int topItemIndex = _listView.TopItemIndex;
				_listView.Items.Clear();
				_loadListView();
				if (topItemIndex > 0)
				{
					_listView.TopItemIndex = topItemIndex;
				}
				_listView.Invalidate();
			}
			catch (Exception exception)
			{
				ExceptionHelp.HandleException(this,"_OnUpdateTaskPanelChanged",exception);		
			}
		}

		/// <summary>
		/// Same Invoke pattern as the task-panel handler, marshalling execution-state changes to
		/// the UI thread.
		/// </summary>
		private void _onTaskExecution_Changed(object sender, Rapid.ExecutionStateArgs esa)
		{
			try
			{	
				Rapid.RapidExecutionStateChangeHandler execStateChange = new Rapid.RapidExecutionStateChangeHandler( _TaskExecution_Changed);
				object[] parameterList = new object[2]{sender,esa};
				Invoke(execStateChange, parameterList );
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this,"_onTaskExecution_Changed",ex);
			}
		}
				
		/// <summary>
		/// For each task in the event, finds the first row whose Tag name matches and sets its
		/// status image; tasks with no row are skipped. The row rules are then reapplied, which
		/// also rereads the task panel.
		/// </summary>
		private void _TaskExecution_Changed(object sender, Rapid.ExecutionStateArgs esa)
		{
			try
			{
				for (int i=0; i<esa.Task.Length; ++i)
				{
					for (int j=0; j<_listView.Items.Count; ++j)
					{
						if (esa.Task[i].Name == ((Rapid.TaskPanelItem)_listView.Items[j].Tag).Name)
						{
							switch (esa.Task[i].State)
							{
								case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionState.Empty:
								case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionState.NotRunning:
									_listView.Items[j].SubItems[1].ImageIndex = -1;
									break;
								case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionState.Running:
									_listView.Items[j].SubItems[1].ImageIndex = 0;
									break;
								case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionState.Stopped:
									_listView.Items[j].SubItems[1].ImageIndex = 1;
									break;
								default:
									break;
							}
							break;
						}
					}
				}
				_enabledListView();
				_listView.Invalidate();
			}
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_TaskExecution_Changed", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this,"_TaskExecution_Changed",ex);
			}
		}

		/// <summary>
		/// Refreshes _taskPanelItems and the user-change flag from the controller before applying
		/// the rules.
		/// </summary>
		private void _enabledListView()
		{
			try
			{
				bool bUserChangeAllowed = false;
				_taskPanelItems = _dclRapid.GetTaskPanel(out bUserChangeAllowed);
				_enabledListView(bUserChangeAllowed);
			}
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this,"_enabledListView", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this,"_enabledListView", ex);
			}
		}

		/// <summary>
		/// Running in Manual or ManF: with AllEnabled every row is enabled with a checkbox;
		/// otherwise non-normal rows are unchecked, disabled and lose their checkbox, and normal
		/// rows are enabled. In AUTO non-normal rows lose the checkbox and, without soft safety,
		/// all rows are disabled. Running in other modes changes nothing; not running outside AUTO
		/// disables all rows. Finally, if user change is not allowed, every row is disabled
		/// regardless.
		/// </summary>
		private void _enabledListView(bool bUserChangeAllowed)
		{
			try
			{
				DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType operatingMode = _dclController.OperatingMode;
				switch (_dclRapid.Execution)
				{
					case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionStatus.Running:
					{
						if (operatingMode == DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType.Manual ||
							operatingMode == DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType.ManF)
						{
							foreach(DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item in _listView.Items)
							{
								if (_tpsTaskPanelSettings == TaskPanelSetting.AllEnabled.ToString())
								{
									item.Enabled = true;
									item.CheckBoxVisible = true;
								}
								else if (item.SubItems[1].Text != _STR_TASKNORMAL)
                                {
									Rapid.TaskPanelItem taskItem = (Rapid.TaskPanelItem)item.Tag;
									// If Semic start is running => v3 will be disabled and we will do a
									// automatic SetTaskSelectionState on that task setting it back to unselected -> value.0
									if (taskItem.State == TaskSelectionState.Active)
									{
										// An Active non-normal task is written back as
										// UserSelectable on the controller, with program-pointer
										// mastership held for the write and released in finally
										// even if it throws.
										taskItem.State = TaskSelectionState.UserSelectable;
										_dclController.RequestMaster(DRAVEVIO.Robotics.Dcl.MastershipResource.ProgramPointer);
										try
										{
											_dclRapid.SetTaskSelectionState(taskItem.Name, taskItem.State);
										}
										finally
										{
											_dclController.ReleaseMaster(DRAVEVIO.Robotics.Dcl.MastershipResource.ProgramPointer);
										}
									}
									// These three steps run for every non-normal row, Active or
									// not.
									item.Checked = false;
									item.Enabled = false;
									item.CheckBoxVisible = false;
								}
								else
								{
									item.Enabled = true;
								}
							}
						}
						else if (operatingMode == DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType.AUTO)
						{
							// make sure semic tasks has no checkbox
							foreach(DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item in _listView.Items)
							{
								if (item.SubItems[1].Text != _STR_TASKNORMAL)
								{
									item.CheckBoxVisible = false;
								}
								if (!Controller.IsSoftSafety)
								{
									item.Enabled = false;
								}
							}
                        }
						break;
					}
					case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionStatus.Stopped:
						// if program is not loaded, but execution status is stopped, operating mode could be wrong.
					case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionStatus.Empty:
					default:
						if (operatingMode == DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType.AUTO)
						{
							foreach(DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem item in _listView.Items)
							{
								// make sure semic tasks has no checkbox
								if (item.SubItems[1].Text != _STR_TASKNORMAL)
								{
									item.CheckBoxVisible = false;
								}
								if (!Controller.IsSoftSafety)
								{
									item.Enabled = false;
								}
							}
							if (!Controller.IsSoftSafety)
							{
								// disable the whole listview
								_disableListView();	
							}
						}
						else
						{
							// disable the whole listview
							_disableListView();	
						}
						
						break;
				}
				if (!bUserChangeAllowed)
				{
					_disableListView();
				}
				_listView.Invalidate();
			}
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_enabledListView", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this,"_enabledListView", ex);
			}
		}

		#region _OnItemClick
		/// <summary>
		/// A checked row requests Active and an unchecked row UserSelectable; on any failure the
		/// checkbox is set back to prevChecked, the opposite of its value at entry.
		/// </summary>
		private void _OnItemClick(object sender, EventArgs e)
		{
			int hr = 0;
			bool prevChecked = false;
			bool masterRequested = false;
			try
			{
				TaskSelectionState paramTaskSelectionState = TaskSelectionState.Active;
				if (!_listView.SelectedItem.Checked)
				{
					paramTaskSelectionState = TaskSelectionState.UserSelectable;
					prevChecked = true;
				}

				_dclController.RequestMaster(DRAVEVIO.Robotics.Dcl.MastershipResource.ProgramPointer);
				// Set only after RequestMaster returns, so finally releases mastership only if it
				// was actually obtained.
				masterRequested = true;
				_dclRapid.SetTaskSelectionState(((Rapid.TaskPanelItem) _listView.SelectedItem.Tag).Name, paramTaskSelectionState);
			}
			catch (DRAVEVIO.Robotics.GeneralException ex)
			{
				_listView.SelectedItem.Checked = prevChecked;
				hr = ex.HResult;
				// Each of the three specific HResult values shows its own message from resources;
				// any other negative code shows the generic error with an error icon, and
				// non-negative codes are only traced.
				if (hr == -1073445852)
				{
					string captionText = _tpsRM.GetString("QUICKSE_TXT_TASKSELERRCAPTION");
					string bodyText = _tpsRM.GetString("QUICKSE_TXT_TASKSELERRDISABLE");

					GTPUMessageBox.Show(null, null, bodyText, captionText, MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
				}
				else if (hr == -1073445857)
				{
					string captionText = _tpsRM.GetString("QUICKSE_TXT_TASKSELERRCAPTION");
					string bodyText = _tpsRM.GetString("QUICKSE_TXT_TASKSELERRSYNC");

					GTPUMessageBox.Show(null, null, bodyText, captionText, MessageBoxIcon.Asterisk, MessageBoxButtons.OK);
				}
				else if (hr == -1073445846)
				{
					string captionText = _tpsRM.GetString("QUICKSE_TXT_TASKSELERRCAPTION");
					string bodyText = _tpsRM.GetString("QUICKSE_TXT_TASKSELERRMOVEMENT");
					GTPUMessageBox.Show(null, null, bodyText, captionText, MessageBoxIcon.Asterisk, MessageBoxButtons.OK); 
				}
				else if (hr < 0)
				{
					string captionText = _tpsRM.GetString("QUICKSE_TXT_TASKSELERRCAPTION");
					string bodyText = _tpsRM.GetString("QUICKSE_TXT_TASKSELERR");

					GTPUMessageBox.Show(null, null, bodyText, captionText, MessageBoxIcon.Error, MessageBoxButtons.OK);
				}
				else
				{
					ExceptionHelp.TraceUnhandledSystemExceptions(this, "_OnItemClick", ex);
				}
				
			}
			catch (Exception ex)
			{
				_listView.SelectedItem.Checked = prevChecked;
				ExceptionHelp.HandleException(this, "_OnItemClick", ex);
			}
			finally
			{
				if (masterRequested)
				{
					_dclController.ReleaseMaster(DRAVEVIO.Robotics.Dcl.MastershipResource.ProgramPointer);
				}
			}
		}
		#endregion _OnItemClick

		/// <summary>
		/// Wired only when the user lacks the debug right, and shows the access-denied message box.
		/// </summary>
		private void uas_listView_Click(object sender, System.EventArgs e)
		{
			if (_grantDEBUG == null)
			{
				GTPUMessageBox.Show(null, null, _tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG"), _tpsRM.GetString("VIEWUAS_TXT_ACCDENIED"), MessageBoxIcon.Asterisk,MessageBoxButtons.OK); 
			}
		}

		/// <summary>
		/// Mode changes are ignored without the debug right. The arguments go through Invoke as an
		/// EventHandler call and are cast back to OperatingModeTypeArgs in
		/// _updateOnOperatingModeChange.
		/// </summary>
		private void _dclController_OperatingModeChange(object sender, Controller.OperatingModeTypeArgs mode)
		{
			try
			{
				if (_grantDEBUG != null)
				{
					EventHandler operatingModeChange = new EventHandler(_updateOnOperatingModeChange);
					object[] parameterList = new object[2]{sender, mode};
					Invoke(operatingModeChange, parameterList);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this,"_dclController_OperatingModeChange",ex);
			}
		}

		private void _updateOnOperatingModeChange(object sender, EventArgs data)
		{
			try
			{
				DRAVEVIO.Robotics.Dcl.Controller.OperatingModeTypeArgs mode = (DRAVEVIO.Robotics.Dcl.Controller.OperatingModeTypeArgs)data;
				// Entering AUTO rebuilds the whole list; other modes only reapply the row rules.
				if (mode.OperatingMode == DRAVEVIO.Robotics.Dcl.Controller.OperatingModeType.AUTO)
				{
					// update listView
					_listView.Items.Clear();
					_loadListView();
				}
				else
				{
					_enabledListView();
				}
				_listView.Invalidate();
		
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this,"_updateOnOperatingModeChange",ex);
			}
		}
        #endregion UI event handlers

        #region IPendingEventHandlerObjects implementation

		/// <summary>
		/// Creates the list on first use under the lock; ArrayList.Add does not check for
		/// duplicates, so one object can be added twice.
		/// </summary>
		void IPendingEventHandlerObjects.AddPendingObject(object obj)
		{
			lock (_lockPendingObjects)
			{
				if (_pendingObjects == null)
					_pendingObjects = new ArrayList();
				_pendingObjects.Add(obj);
			}
		}
		/// <summary>
		/// ArrayList.Remove takes out only the first match and does nothing if the object is
		/// absent; nothing happens before the first add.
		/// </summary>
		void IPendingEventHandlerObjects.RemovePendingObject(object obj)
		{
			lock (_lockPendingObjects)
			{
				if (_pendingObjects != null)
					_pendingObjects.Remove(obj);
			}
		}
		#endregion
		#endregion Methods
	}
}
