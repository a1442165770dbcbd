/*
 * Provides pop-up selection panels built on a shared base control, which has a close button and a
 * border, holds a result and a DialogResult, and raises Closed. One branch lays out a centred row
 * of jog buttons to pick a motion mode or a coordinate system. The other lists RAPID data items
 * and checks the chosen item's value before accepting it. Callers set DefaultResult to mark the
 * current choice and wait for Closed, then read ReturnResult and DialogResult. Closing detaches
 * the control from its parent; it does not dispose it.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;

	using DRAVEVIO.Robotics.Controllers.RapidDomain;
	using DRAVEVIO.Robotics.Dcl;
	using DRAVEVIO.Robotics.Dcl.Motion;
	using DRAVEVIO.Robotics.Dcl.Rapid;
	using DRAVEVIO.Robotics.Tps;
	using DRAVEVIO.Robotics.Tps.Resources;
	using DRAVEVIO.Robotics.Tps.Windows.Forms;

	using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
	using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
   
   
	/// <summary>
	/// Subclasses write _returnResult and _dialogResult before calling CloseMe; until then
	/// DialogResult keeps the enum default, DialogResult.None.
	/// </summary>
	internal class SelectionDialogBase : TpsControl
	{
		protected DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager _tpsRM;
		private TpsCtrlCloseButton _tpsCtrlCloseButton;
		private DialogBorder _dialogBorder;
		protected object _returnResult;
		protected DialogResult _dialogResult;

		public event EventHandler Closed;
		/// <summary>
		/// The resource manager is created before InitializeComponent and before any subclass
		/// constructor body runs, so subclasses can read _tpsRM in their own constructors.
		/// GeneralException is passed back through the helper, while any other exception is
		/// wrapped.
		/// </summary>
		public SelectionDialogBase()
		{
			try
			{
				_tpsRM = new TpsResourceManager();
				InitializeComponent();
			}
			catch (DRAVEVIO.Robotics.GeneralException gEx)
			{
				ExceptionHelp.ReThrowException(this, "SelectionDialogBase", gEx);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "SelectionDialogBase", Ex);
			}
		}

		protected Control Border
		{
			get { return _dialogBorder; }
		}

		protected Control CloseButton
		{
			get { return _tpsCtrlCloseButton; }
		}
    
		/// <summary>
		/// The close button starts at x 303 only until the first OnResize pins it to the right
		/// edge. It is added before the border, so it lies above it in z-order, and subclasses send
		/// the border to the back after adding their own controls.
		/// </summary>
		private void InitializeComponent()
		{
			try
			{
				SuspendLayout();

				_dialogBorder = new DialogBorder();

				_tpsCtrlCloseButton = new TpsCtrlCloseButton();

				_dialogBorder.Location = new Point(0, 0);

				_tpsCtrlCloseButton.Location = new Point(303, 0);
				_tpsCtrlCloseButton.Click += new EventHandler(Close_Click);

				Controls.Add(_tpsCtrlCloseButton);
				Controls.Add(_dialogBorder);

				ResumeLayout();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "InitializeComponent", Ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Child controls are released only on an explicit dispose. The fields are nulled
				// so that a repeated call skips them.
				if (!IsDisposed & disposing)
				{
					if (_dialogBorder != null)
					{
						_dialogBorder.Dispose();
						_dialogBorder = null;
					}

					if (_tpsCtrlCloseButton != null)
					{
						_tpsCtrlCloseButton.Dispose();
						_tpsCtrlCloseButton = null;
					}
				}
				base.Dispose(disposing);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "Dipose", Ex);
			}
		}

		/// <summary>
		/// Detaching from Parent takes the panel off screen while keeping it alive. Closed is
		/// raised afterwards, so handlers can read ReturnResult and DialogResult, which must
		/// already be set.
		/// </summary>
		protected void CloseMe()
		{
			if (Parent != null)
			{
				Parent = null;
			}

			if (Closed != null)
			{
				Closed(this, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Cancel clears the result, so callers see null rather than a stale choice.
		/// </summary>
		private void Close_Click(object sender, EventArgs e)
		{
			try
			{
				_returnResult = null;
				_dialogResult = DialogResult.Cancel;
				this.CloseMe();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "Close_Click", Ex);
			}
		}

		/// <summary>
		/// Keeps the close button flush top-right and stretches the border to the full size; for
		/// example, a 348-wide panel with a 45-wide button puts the button at x 303. Exceptions
		/// here are handled instead of rethrown, because resizing runs inside layout.
		/// </summary>
		protected override void OnResize(EventArgs eventArgs)
		{
			try
			{
				base.OnResize(eventArgs);
				_tpsCtrlCloseButton.Location = new Point(this.Width - _tpsCtrlCloseButton.Width, 0);
				_dialogBorder.Size = Size;
			}
			catch (Exception Ex)
			{
				ExceptionHelp.HandleException(this, "OnResize", Ex);
			}
		}

		public Object ReturnResult
		{
			get { return _returnResult; }
		}

		public DialogResult DialogResult
		{
			get { return _dialogResult; }
		}

	} //lint !e1509

	/// <summary>
	/// OffsetX is the horizontal step between buttons and OffsetY is the row's top edge.
	/// </summary>
	internal class SelectionDialog : SelectionDialogBase
	{
		protected const int OffsetY = 70;
		protected const int OffsetX = 77;
		protected const int MarginX = 20;

		private List<JogButton> _buttons;
    
		/// <summary>
		/// Centring counts Valid buttons through VisibleCount, but only Visible buttons are placed,
		/// and hidden ones keep their old location. Example: a width of 348 with 4 buttons gives
		/// left = (348 - 308) / 2 = 20, which places buttons at x 20, 97, 174 and 251. The first
		/// placed button sits at left and each later one at the previous Left plus 77. If the first
		/// button is taller than the panel, the row moves to the top edge. Because visibleCount
		/// &gt; 0 here, _buttons[0] exists.
		/// </summary>
		protected void LayoutButtons()
		{
			int visibleCount = VisibleCount;
			if (visibleCount > 0)
			{
				int left =	(Width - visibleCount * OffsetX) / 2;
				if (left < 0)
				{
					left = 0;
				}

				int top = OffsetY;
				if (_buttons[0].Height > Height)
				{
					top = 0;
				}
                
				JogButton previous = null;
				int xPos;
				foreach(JogButton button in _buttons)
				{
					xPos = left;
					if (button.Visible)
					{
						if (previous != null)
						{
							xPos = previous.Left + OffsetX;
						}
						button.Location = new Point(xPos, top);
						previous = button;
					}
				} //lint !e1570
			}
		}

		/// <summary>
		/// The list is created before Size is set, because setting Size raises OnResize, which
		/// calls LayoutButtons. With no buttons yet, that call does nothing.
		/// </summary>
		public SelectionDialog()
		{
			_buttons = new List<JogButton>(4);
			Location = new Point(0, 0);
			Size = new Size(348, 176);
		}

		protected List<JogButton> Buttons
		{
			get	{  return _buttons;	}
		}

		/// <summary>
		/// Counts buttons flagged Valid, not buttons that are Visible.
		/// </summary>
		public int VisibleCount
		{
			get
			{
				int count = 0;
				foreach(JogButton button in _buttons)
				{
					if (button.Valid)
					{
						count++;
					}
				}
                
				return count;
			}
		}
    
		/// <summary>
		/// The buttons are also in Controls; they are disposed and removed here before the base
		/// dispose runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( !IsDisposed )
			{
				if( disposing )
				{
					for(int i = 0; i < _buttons.Count; i++)
					{
						if (_buttons[i] != null)
						{
							_buttons[i].Dispose();
							_buttons[i] = null;
						}
					}
					_buttons.Clear();

				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Reserves at least four slots. Example: 5 valid buttons give 40 + 5 * 77 = 425, and 2
		/// valid buttons give 40 + 4 * 77 = 348. LayoutButtons is called explicitly because an
		/// unchanged Width may not raise OnResize.
		/// </summary>
		protected void ResizeWidth()
		{
			int count = VisibleCount;
			if (count < 4)
			{
				count = 4;
			}
			Width = 40 + count * OffsetX ;
			this.LayoutButtons();
		}

		/// <summary>
		/// The base runs first, so the close button and border are updated before the buttons are
		/// re-centred.
		/// </summary>
		protected override void OnResize(EventArgs eventArgs)
		{
			try
			{
				base.OnResize(eventArgs);
				this.LayoutButtons();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.HandleException(this, "OnResize", Ex);
			}
		}
	} //lint !e1509

	/// <summary>
	/// Six motion-mode buttons are created. The Axis7 and ArmLinear buttons are built with an extra
	/// false argument, and ValidMotionModes decides which buttons are shown.
	/// </summary>
	internal class JogModeSelection : SelectionDialog
	{
		public JogModeSelection() 
		{
			try
			{
				InitializeComponent();
			}
			catch (DRAVEVIO.Robotics.GeneralException gEx)
			{
				ExceptionHelp.ReThrowException(this, "JogModeSelection", gEx);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "JogModeSelection", Ex);
			}
		}

		/// <summary>
		/// No layout is done here; positions come from ResizeWidth when ValidMotionModes is called.
		/// </summary>
		private void InitializeComponent()
		{
			try
			{
				SuspendLayout();

				Buttons.Capacity = 6;
				Buttons.Add(new JogButton(MotionModeType.Axis1To3, _tpsRM.GetString("QUICKSE_TXT_SELMA1")));
				Buttons.Add(new JogButton(MotionModeType.Axis4To6, _tpsRM.GetString("QUICKSE_TXT_SELMA2")));
				Buttons.Add(new JogButton(MotionModeType.Axis7, _tpsRM.GetString("QUICKSE_TXT_SELMA3"), false));
				Buttons.Add(new JogButton(MotionModeType.Linear, _tpsRM.GetString("QUICKSE_TXT_SELML")));
				Buttons.Add(new JogButton(MotionModeType.Reorient, _tpsRM.GetString("QUICKSE_TXT_SELMR")));
				Buttons.Add(new JogButton(MotionModeType.ArmLinear, _tpsRM.GetString("QUICKSE_TXT_SELMARM"), false));

				foreach(JogButton button in Buttons)
				{
					button.Click += new EventHandler(JoystickAxes_Click);
					Controls.Add(button);
				}
				Border.SendToBack();
				ResumeLayout();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "InitializeComponent", Ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				base.Dispose(disposing);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "Dipose", Ex);
			}
		}

		/// <summary>
		/// Returns the first button with the given mode, or null when none matches.
		/// </summary>
		private JogButton GetButton(MotionModeType mode)
		{
			JogButton button = null;
			foreach(JogButton thisButton in Buttons)
			{
				if (thisButton.MotionMode == mode)
				{
					button = thisButton;
					break;
				}
			} //lint !e1570
			return button;
		}

		/// <summary>
		/// Marks the mode, reports OK and closes; the chosen mode stays in _returnResult as a
		/// MotionModeType.
		/// </summary>
		private void JoystickAxes_Click(MotionModeType mode)
		{
			try
			{
				SelectMotionMode(mode);
				_dialogResult = DialogResult.OK;
				this.CloseMe();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.HandleException(this, "JoystickAxes_Click", Ex);
			}
		}

		/// <summary>
		/// Clicks from senders that are not a TpsCtrlJoystickButton are ignored, so the dialog
		/// stays open.
		/// </summary>
		private void JoystickAxes_Click(object sender, EventArgs e)
		{
			if (sender is TpsCtrlJoystickButton)
			{
				this.JoystickAxes_Click(((TpsCtrlJoystickButton) sender).MotionMode);
			}
		}

		/// <summary>
		/// _returnResult doubles as the record of the highlighted button. The previous button is
		/// cleared before the new one is set, so one highlight remains while every selection passes
		/// through here. On the first call the result is still null, so nothing is cleared.
		/// </summary>
		private void SelectMotionMode(MotionModeType motionMode)
		{
			try
			{
				if (_returnResult is MotionModeType)
				{
					MotionModeType previous = (MotionModeType) _returnResult;
					this.GetButton(previous).Selected = false;
				}
				_returnResult = motionMode;
				this.GetButton(motionMode).Selected = true;
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "SelectMotionMode", Ex);
			}
		}

		/// <summary>
		/// All buttons are hidden and invalidated, and then only the listed modes are restored.
		/// Modes without a button and duplicate entries have no extra effect. An empty array leaves
		/// every button hidden and sets the width to 348.
		/// </summary>
		public void ValidMotionModes(MotionModeType[] motionModes)
		{
			try
			{
				foreach(JogButton button in Buttons)
				{
					button.Hide();
					button.Valid = false;
				}
				JogButton modeButton;
				foreach(MotionModeType mode in motionModes)
				{
					modeButton = this.GetButton(mode);
					if (modeButton != null)
					{
						modeButton.Show();
						modeButton.Valid = true;
					}
				} //lint !e1570
				ResizeWidth();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "ValidMotionModes", Ex);
			}
		}

		/// <summary>
		/// Highlights the starting mode without closing; null or other types are ignored.
		/// </summary>
		public object DefaultResult
		{
			set
			{
				try
				{
					if (value is MotionModeType)
					{
						this.SelectMotionMode((MotionModeType) value);
					}
				}
				catch (Exception Ex)
				{
					ExceptionHelp.GenerateException(this, "set DefaultResult", Ex);
				}
			}
		}
	} //lint !e1509

	/// <summary>
	/// Four coordinate-system buttons are created. LayoutButtons is called during setup, because no
	/// method here restricts which buttons are shown.
	/// </summary>
	internal class CoordinateSystemSelection : SelectionDialog
	{
		public CoordinateSystemSelection()  
		{
			try
			{
				InitializeComponent();
			}
			catch (DRAVEVIO.Robotics.GeneralException gEx)
			{
				ExceptionHelp.ReThrowException(this, "CoordinateSystemSelection", gEx);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "CoordinateSystemSelection", Ex);
			}
		}

		private void InitializeComponent()
		{
			try
			{
				SuspendLayout();

				Buttons.Add(new JogButton(CoordinateSystemType.World, _tpsRM.GetString("QUICKSE_TXT_WORLD")));
				Buttons.Add(new JogButton(CoordinateSystemType.Base, _tpsRM.GetString("QUICKSE_TXT_BASE")));
				Buttons.Add(new JogButton(CoordinateSystemType.Tool, _tpsRM.GetString("QUICKSE_TXT_TOOL")));
				Buttons.Add(new JogButton(CoordinateSystemType.Object, _tpsRM.GetString("QUICKSE_TXT_WOBJ")));

				foreach(JogButton button in Buttons)
				{
					button.Click += new EventHandler(Button_Click);
					this.Controls.Add(button);
				}
				Border.SendToBack();
				LayoutButtons();
				ResumeLayout();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "InitializeComponent", Ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				base.Dispose(disposing);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "Dispose", Ex);
			}
		}

		/// <summary>
		/// The dialog closes with OK even when the sender is not a coordinate-system button; in
		/// that case the previously stored result is left in place.
		/// </summary>
		private void Button_Click(object sender, EventArgs e)
		{
			try
			{
				TpsCtrlCoordinateSystemButton button = sender as TpsCtrlCoordinateSystemButton;
				if (button != null)
				{
					this.SelectCoordinateSystem(button.CoordinateSystem);
				}
				_dialogResult = DialogResult.OK;
				this.CloseMe();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "Button_Click", Ex);
			}
		}

		private JogButton GetButton(CoordinateSystemType type)
		{
			JogButton button = null;
			foreach(JogButton thisButton in Buttons)
			{
				if (thisButton.CoordinateSystem == type)
				{
					button = thisButton;
					break;
				}
			} //lint !e1570
			return button;
		}

		/// <summary>
		/// Follows the same pattern as SelectMotionMode: _returnResult names the highlighted
		/// button, which is cleared before the new one is marked.
		/// </summary>
		private void SelectCoordinateSystem(CoordinateSystemType coordinateSystem)  
		{
			try
			{
				if (_returnResult is CoordinateSystemType)
				{
					CoordinateSystemType previous = (CoordinateSystemType) _returnResult;
					this.GetButton(previous).Selected = false;
				}

				_returnResult = coordinateSystem;
				this.GetButton(coordinateSystem).Selected = true;
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "SelectCoordinateSystem", Ex);
			}
		}

		public object DefaultResult
		{
			set
			{
				try
				{
					if (value is CoordinateSystemType)
					{
						this.SelectCoordinateSystem((CoordinateSystemType) value);
					}
				}
				catch (Exception Ex)
				{
					ExceptionHelp.GenerateException(this, "set DefaultResult", Ex);
				}
			}
		}
	} //lint !e1509

	/// <summary>
	/// _rememberWidth holds the parent's width while the parent is widened in Small mode for a
	/// message box.
	/// </summary>
	internal class SelectionDialogList : SelectionDialogBase
	{
		private TpsCtrlBorder _borderCurrentObject;
		private TpsQuickSetBase.TpsQuickFormModes _mode;
		private Int32 _rememberWidth;

		/// <summary>
		/// Sets the header label that sits on the small frame above the item name.
		/// </summary>
		protected String LabelText
		{
			get	{ return _labelCurrentObject.Text; }
			set	{ _labelCurrentObject.Text = value; }
		}

		/// <summary>
		/// The general message is shown when the check names no component.
		/// </summary>
		protected String ErrorMessage
		{
			get{ return _message; }
			set	{ _message = value;	}
		}

		protected String ErrorCaption
		{
			get	{ return _caption; }
			set	{ _caption = value; }
		}

		private String _message = String.Empty;
		private String _caption = String.Empty;
		
		private ListView _listView;
		private Label _labelObjectName;
		private Label _labelCurrentObject;

		/// <summary>
		/// Filled by IsValid with the name of the part that failed the check, and used to build a
		/// more specific message.
		/// </summary>
		private String component = String.Empty;

		/// <summary>
		/// InitializeComponent runs before the default messages are loaded, and subclasses
		/// overwrite those messages after this constructor returns.
		/// </summary>
		public SelectionDialogList(TpsQuickSetBase.TpsQuickFormModes mode)
		{
			_mode = mode;
			InitializeComponent();
			_message = _tpsRM.GetString("VIEWJOG_TXT_INVSELECTION");
			_caption = _tpsRM.GetString("VIEWJOG_TXT_INVSELCAPTION");
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if( !IsDisposed )
				{
					if( disposing )
					{
						if (_listView != null)
						{
							_listView.Dispose();
							_listView = null;
						}

						if (_labelObjectName != null)
						{
							_labelObjectName.Dispose();
							_labelObjectName = null;
						}

						if (_labelCurrentObject != null)
						{
							_labelCurrentObject.Dispose();
							_labelCurrentObject = null;
						}

						if (_borderCurrentObject != null)
						{
							_borderCurrentObject.Dispose();
							_borderCurrentObject = null;
						}
					}
				}
				base.Dispose(disposing);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "Dispose", Ex);
			}
		}

		private void InitializeComponent()
		{
			try
			{
				SuspendLayout();
				_listView = new ListView();
				_labelObjectName = new Label();
				_labelCurrentObject = new Label();
				_borderCurrentObject = new TpsCtrlBorder();

                // 
                // _labelCurrentObject
                // 
                _labelCurrentObject.Location = new Point(20, 4);
                _labelCurrentObject.Size = new Size(149, 14);
                _labelCurrentObject.Font = TpsFont.Font8;
                _labelCurrentObject.Text = String.Empty;

				// 
				// _borderCurrentObject
				// 
				_borderCurrentObject.Location = new Point(6, 8);
				_borderCurrentObject.Size = new Size(210, 34);
				// 
				// _labelObjectName
				// 

				_labelObjectName.Location = new Point(9, 20);
				_labelObjectName.Size = new Size(180, 21);
				_labelObjectName.Font = TpsFont.Font12b;
				_labelObjectName.Text = String.Empty;

				// 
				// _listView
				// 
				_listView.Location = new Point(6, 45);
				_listView.Size = new Size(252, 197);
				_listView.ShowSelection = true;
				_listView.View = System.Windows.Forms.View.List;
				_listView.SelectionEnabledOverScrollbuttons = true;
				_listView.ItemActivate += new EventHandler(ItemActivate);
        
				// 
				// SelectionDialogList
				// 
				this.Location = new Point(0, 0);
				this.Size = new Size(269, 246);
				this.Controls.Add(_labelCurrentObject);
				this.Controls.Add(_labelObjectName);
				this.Controls.Add(_borderCurrentObject);
				this.Controls.Add(_listView);
				this.Border.SendToBack();

				this.ResumeLayout();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "InitializeComponent", Ex);
			}
		}

		/// <summary>
		/// The getter reports any failure, for example when nothing is selected, and then rethrows
		/// it. The setter selects and scrolls to every item whose text matches, and it updates the
		/// name label and the result. If no item matches, nothing changes.
		/// </summary>
		internal String ActiveObject
		{
			get
			{
				try
				{
					return  _listView.SelectedItem.Text;
				}
				catch (Exception Ex)
				{
					ExceptionHelp.GenerateException(this, "get ActiveObject", Ex);
					throw;
				}
			}
			set
			{
				try
				{
					foreach(ListViewItem item in _listView.Items)
					{
						if (item.Text == value)
						{
							item.Selected = true;
							_listView.EnsureVisible(item.Index);
							_labelObjectName.Text = value;
							_returnResult = value;
						}
					} //lint !e1570
				}
				catch (Exception Ex)
				{
					ExceptionHelp.GenerateException(this, "set ActiveObject", Ex);
				}
			}
		}

		/// <summary>
		/// Tag holds the RapidDataInfo that AddItems attached to the item.
		/// </summary>
		internal RapidDataInfo SelectedObject
		{
			get
			{
				try
				{
					return (RapidDataInfo) _listView.SelectedItem.Tag;
				}
				catch (Exception Ex)
				{
					ExceptionHelp.GenerateException(this, "get SelectedObject", Ex);
					throw;
				}
			}
		}

		/// <summary>
		/// A valid item records its name, reports OK and closes. An invalid one shows a warning,
		/// and the dialog stays open for another pick. When a component was found, the message
		/// names the data and the component, and backslashes are stripped from the formatted text.
		/// </summary>
		private void ItemActivate(object sender, EventArgs e)
		{
			try
			{
				RapidDataInfo info = (RapidDataInfo) _listView.SelectedItem.Tag;
				if (this.IsValid(info))
				{
					ListViewItem item = _listView.SelectedItem;
					_labelObjectName.Text = item.Text;
					_returnResult = item.Text;
					_dialogResult = DialogResult.OK;
					this.CloseMe();
				}
				else
				{
					String message = _message;
					if (component != String.Empty)
					{
						message = String.Format(_tpsRM.GetString("VIEWJGN_TXT_INVALIDSEL"), info.Name, component);
						message = message.Replace("\\", String.Empty);
					}
					_showErrorMessage(message, _caption);
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gEx)
			{
                // The HResult of a GeneralException is read as a controller return code. One
                // specific code falls back to the general warning, and all others are passed on.
                DRAVEVIO.Robotics.Dcl.ReturnCodeRobAPI retCode = (DRAVEVIO.Robotics.Dcl.ReturnCodeRobAPI)gEx.HResult;
                if (retCode == DRAVEVIO.Robotics.Dcl.ReturnCodeRobAPI.Panel_Di_IndependentNotSupported)
				{
					_showErrorMessage(_message, _caption);
				}
				else
				{
					ExceptionHelp.ReThrowException(this, "ItemActivate", gEx);
				}
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "ItemActivate", Ex);
			}
		}

		/// <summary>
		/// Example: with a computed width of 160, the header label gets 136 (under the cap of 149)
		/// and the name label 154 (under the cap of 180). With the default size of 269 by 246, the
		/// list view becomes 254 by 193.
		/// </summary>
		protected override void OnResize(EventArgs eventArgs)
		{
			try
			{
				base.OnResize(eventArgs);
				Int32 width = Width - CloseButton.Width - 9;
				_borderCurrentObject.Width = width;

				if ((width - 24) < 149)
				{
					_labelCurrentObject.Width = width - 24;
				}
				else
				{
					_labelCurrentObject.Width = 149;
				}

				if ((width - 6) < 180)
				{
					_labelObjectName.Width = width - 6;
				}
				else
				{
					_labelObjectName.Width = 180;
				}

				_listView.Size = new Size(Width - 15, Height - 53);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.HandleException(this, "OnResize", Ex);
			}
		}

		/// <summary>
		/// Needs a Parent. In Small mode the parent is widened to 570 so the message box fits, and
		/// the old width is saved for restoring when the box closes.
		/// </summary>
		private void _showErrorMessage(String message, String caption)
		{
			try
			{
				if (_mode == TpsQuickSetBase.TpsQuickFormModes.Small)
				{
					_rememberWidth = Parent.Width;
					Parent.Width = 570;
					Parent.Invalidate();
				}
				
				GTPUMessageBox.Show(Parent, GTPUMessageBox_Closed_Event, message, caption, MessageBoxIcon.Warning, MessageBoxButtons.OK);
			}
			catch (DRAVEVIO.Robotics.GeneralException gEx)
			{
				ExceptionHelp.ReThrowException(this, "ShowErrorMessage", gEx);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "ShowErrorMessage", Ex);
			}
		}

		/// <summary>
		/// Restores the parent width saved by _showErrorMessage.
		/// </summary>
		private void GTPUMessageBox_Closed_Event(object sender, MessageBoxEventArgs e)
		{
			if (_mode == TpsQuickSetBase.TpsQuickFormModes.Small)
			{
				Parent.Width = _rememberWidth;
				Parent.Invalidate();
			}
		}

		/// <summary>
		/// Clears the result and reports Cancel before detaching, as the base close handler does.
		/// </summary>
		private void Close_Click(object sender, EventArgs e)
		{
			try
			{
				_returnResult = null;
				_dialogResult = DialogResult.Cancel;
				this.CloseMe();
			}
			catch (Exception Ex)
			{	
				ExceptionHelp.GenerateException(this, "Close_Click", Ex);
			}
		}

		/// <summary>
		/// Returns the stored result as a string. It throws, after reporting, when the result is
		/// null, for example after Cancel. A caller holding a SelectionDialogBase reference gets
		/// the object-typed base property instead.
		/// </summary>
		public String ReturnResult 
		{
			get 
			{
				try
				{
					return _returnResult.ToString();
				}
				catch (Exception Ex)
				{
					ExceptionHelp.GenerateException(this, "get ReturnResult", Ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Stores a string as the result without selecting any list item; values of other types are
		/// ignored.
		/// </summary>
		public object DefaultResult
		{
			set
			{
				try
				{
					if (value is String)
					{
						_returnResult = value;
					}
				}
				catch (Exception Ex)
				{
					ExceptionHelp.GenerateException(this, "set DefaultResult", Ex);
				}
			}
		}

		public void ClearList()
		{
			try
			{
				if (_listView != null)
				{
					_listView.Items.Clear();
				}
			}
			catch (DRAVEVIO.Robotics.GeneralException gEx)
			{
				ExceptionHelp.ReThrowException(this, "ClearList", gEx);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "ClearList", Ex);
			}
		}

		/// <summary>
		/// Only data symbols without dimensions are listed, and among them only those that are
		/// non-local or built-in. Each RapidDataInfo rides in Tag for the validity check, and the
		/// list is sorted once after all items are added.
		/// </summary>
		public void AddItems(RapidDataInfo[] items)
		{
			try
			{
				foreach (RapidDataInfo item in items)
				{
					if (item.Dimensions.Length == 0  && item.SymbolType == SymbolType.Data)
					{
						if (!item.IsLocal || item.IsBuiltIn)
						{
							ListViewItem listItem = new ListViewItem(item.Name);
							listItem.Tag = item;
							_listView.Items.Add(listItem);
						}
					}
				}
				_listView.Sort();
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "AddItems", Ex);
			}
		}

		/// <summary>
		/// Built-in data is accepted without a check. Any other item is checked through its init
		/// value, and component is reset first so that a stale name is not reused. The RapidData is
		/// disposed in finally even when the check throws, and the exception then reaches
		/// ItemActivate.
		/// </summary>
		protected Boolean IsValid(RapidDataInfo info)
		{
			Boolean valid = false;
			RapidData data = null;

			try
			{
				valid = info.IsBuiltIn;
				if (!valid)
				{
					data = new RapidData(info);
					component = String.Empty;
					valid = data.IsValidValue(RapidData.ValueType.RcInitValue, ref component);
				}
			}
			finally
			{
				if (data != null)
				{
					data.Dispose();
				}
			}

			return valid;
		}
	} //lint !e1509

	/// <summary>
	/// Only the texts change: the error message, caption and header label for work object
	/// selection.
	/// </summary>
	internal class WorkObjectSelectionDialog : SelectionDialogList
	{
		public WorkObjectSelectionDialog(TpsQuickSetBase.TpsQuickFormModes mode) : base(mode)
		{
			try
			{
				ErrorMessage = _tpsRM.GetString("VIEWJOG_TXT_INVWOBJSEL");
				ErrorCaption = _tpsRM.GetString("VIEWJOG_TXT_INVSELCAPTION");
				LabelText = " " + _tpsRM.GetString("QUICKSE_TXT_SELWOBJ");
			}
			catch (DRAVEVIO.Robotics.GeneralException gEx)
			{
				ExceptionHelp.ReThrowException(this, "WorkObjectSelectionDialog", gEx);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "WorkObjectSelectionDialog", Ex);
			}
		}
	} //lint !e1509

	/// <summary>
	/// The same list dialog with tool texts in the header and caption.
	/// </summary>
	internal class ToolSelectionDialog : SelectionDialogList
	{
		public ToolSelectionDialog(TpsQuickSetBase.TpsQuickFormModes mode) : base(mode)
		{
			try
			{
				ErrorMessage = _tpsRM.GetString("VIEWJOG_TXT_INVSELECTION");
				ErrorCaption = _tpsRM.GetString("VIEWJOG_TXT_INVSELCAPTION");
				LabelText = " " + _tpsRM.GetString("QUICKSE_TXT_SELTOOL");
			}
			catch (DRAVEVIO.Robotics.GeneralException gEx)
			{
				ExceptionHelp.ReThrowException(this, "ToolSelectionDialog", gEx);
			}
			catch (Exception Ex)
			{
				ExceptionHelp.GenerateException(this, "ToolSelectionDialog", Ex);
			}
		}
	} //lint !e1509
}
