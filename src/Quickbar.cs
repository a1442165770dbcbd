namespace DRAVEVIO.Robotics.Tps.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Reflection;

	///<summary>
	///Quickbar UI. This form conataints the quick bar which is placed in the right
	///corner. It has built in buttons and its contents may be exchaned from time
	///to time so we implement a fixed bar and place this component on the form.
	///</summary>
	internal class Quickbar : DRAVEVIO.Robotics.Tps.Controls.TafFormBase
	{
		public const int DEFAULT_WIDTH = 62;
		public const int DEFAULT_HEIGHT = 385;

		// Holds the buttons :-)
		internal System.Windows.Forms.Panel _pnlButtons;

		// Holds current Option form if visible (or null)
		private System.Windows.Forms.Control _optionUI;

		//Holds a reference to the parent form
		private DRAVEVIO.Robotics.Tps.Controls.TpsQuickSet _parent;

		// made into field to avoid having to look it up all the time.
		private MethodInfo _suspendLayout;
		private MethodInfo _resumeLayout;

		public Quickbar(DRAVEVIO.Robotics.Tps.Controls.TpsQuickSet parent)
		{
			try{
				InitializeComponent();
				_parent = parent;
				_optionUI = null;
				if(Environment.OSVersion.Platform != PlatformID.WinCE)
				{
					// The layout methods are looked up once here so that callers need no
					// reflection per call; on Windows CE both stay null, so any use must check for
					// null first.
					_suspendLayout = _pnlButtons.GetType().GetMethod("SuspendLayout");
					_resumeLayout = _pnlButtons.GetType().GetMethod("ResumeLayout", new Type[0]);
				}
				else
				{
					_suspendLayout = null;
					_resumeLayout = null;
				}
				Name = "QuickSetMenu";
			}
			catch(GeneralException ge){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "Quickbar", ge);
			}
			catch(Exception ex){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "Quickbar", ex);
			}
		} // Quickbar

		private void InitializeComponent()
		{
			try{
				//
				// _pnlButtons
				//
				_pnlButtons = new System.Windows.Forms.Panel();
				_pnlButtons.Size = new Size(DEFAULT_WIDTH, DEFAULT_HEIGHT);
				//
				// Quickbar
				//
				BackColor = Color.White;
				ClientSize = new Size(DRAVEVIO.Robotics.Tps.Controls.Quickbar.DEFAULT_WIDTH,DRAVEVIO.Robotics.Tps.Controls.Quickbar.DEFAULT_HEIGHT);
				Controls.Add(_pnlButtons);
			}
			catch(Exception ex){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
			}
		} // InitializeComponent

		// Called when the user wants to resize the option UI.
		private void OptionUI_Resize(object sender, EventArgs e)
		{
			try{
				// Widen the bar to the option panel plus the button column, then move it again
				Width = _optionUI.Width + DRAVEVIO.Robotics.Tps.Controls.Quickbar.DEFAULT_WIDTH;
				// The bar follows the option panel's height too, as in ShowOption.
				Height = _optionUI.Height;
				Left = GetLeftPos();
			}
			catch(GeneralException ge){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "OptionUI_Resize", ge);
			}
			catch(Exception ex){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "OptionUI_Resize", ex);
			}
		} // OptionUI_Resize

		/// <summary>
		/// Returns the screen X that puts this bar's right edge on the parent's right client edge,
		/// e.g. parent at screen X 100 with width 640 and a bar 62 wide gives 678. Call it after
		/// Width changes, since the result depends on it.
		/// </summary>
		internal int GetLeftPos()
		{
			try{
				Point pnt = _parent.PointToScreen(new Point(0, 0));
				return pnt.X + _parent.ClientRectangle.Width - Width;
			} catch (Exception ex) {
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "GetLeftPos", ex);
				// Rethrows after reporting, because a caller that set Left from a made-up value
				// would misplace the bar.
				throw;
			}
		} // GetLeftPos

		protected override void OnLoad(EventArgs e)
		{
			try{
				Width = DRAVEVIO.Robotics.Tps.Controls.Quickbar.DEFAULT_WIDTH;
				base.OnLoad(e);
			}
			catch(GeneralException ge){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "OnLoad", ge);
			}
			catch(Exception ex){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "OnLoad", ex);
			}
		} // OnLoad

		/// <summary>
		/// Keeps the button panel pinned to the right edge, so an option panel at X 0 shows to its
		/// left when the bar widens.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			try{
				// OnResize can fire while the base form is still being built, before the panel
				// exists.
				if(_pnlButtons != null){
					_pnlButtons.Left = ClientRectangle.Width - _pnlButtons.Width;
				}
				base.OnResize(e);
			}
			catch(Exception ex){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "OnResize", ex);
			}
		} // OnResize

		///<summary>
		///Adds a new button do the Quickset bar.
		///</summary>
		public void AddButton(Control button)
		{
			try{
				int yLoc = 0; // Y - Position on buttonbar
				// Buttons stack top to bottom: each new one starts at the Bottom of the last added
				// control, so the order of calls sets the order on screen.
				if(_pnlButtons.Controls.Count > 0) {
					yLoc = _pnlButtons.Controls[_pnlButtons.Controls.Count -1].Bottom;
				}
				button.Bounds = new Rectangle(0, yLoc, Width, button.Height);
				_pnlButtons.Controls.Add(button);

				// The first button sets the height outright and replaces the panel's initial
				// DEFAULT_HEIGHT; later buttons add to it.
				if(_pnlButtons.Controls.Count == 1) {
					_pnlButtons.Height = button.Height;
				}
				else {
					_pnlButtons.Height += button.Height;
				}
			}
			catch(Exception ex){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "AddButton", ex);
			}
		} // AddButton

		///<summary>
		///Shows a new option on the right side of the quickbar.
		///</summary>
		public void ShowOption(DRAVEVIO.Robotics.Tps.Controls.TpsQuickSetBase option)
		{
			try{
				// Close old option ui if neccessary..
				if (_optionUI != null) {
					// Unhooks before removing, so a later resize of the old panel cannot move this
					// bar.
					_optionUI.Resize -= new EventHandler(OptionUI_Resize);
					this.Controls.Remove(_optionUI);
					// A TpsMecUnitForm is only removed, not disposed, so the same instance can be
					// shown again; every other option panel is disposed here.
					if(_optionUI as TpsMecUnitForm == null){
						_optionUI.Dispose();
					}
				}

				// Set new option ui..
				_optionUI = option;

				// Move the option to top-left corner..
				_optionUI.Location = new Point(0,0);

				// Add the optionui form...
				this.Controls.Add(_optionUI);

				// Widen the bar to the option panel plus the button column, then move it again
				this.Width = _optionUI.Width + DRAVEVIO.Robotics.Tps.Controls.Quickbar.DEFAULT_WIDTH;
				// The bar takes the option panel's height, which can be taller or shorter than the
				// button column.
				this.Height = _optionUI.Height;
				// Left is recomputed after Width so the bar grows leftward and its right edge
				// stays fixed.
				this.Left = GetLeftPos();

				// Hooked only after the first sizing, so setting Width and Height here does not
				// run OptionUI_Resize too.
				_optionUI.Resize += new EventHandler(OptionUI_Resize);
			}
			catch(GeneralException ge){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "ShowOption", ge);
			}
			catch(Exception ex){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "ShowOption", ex);
			}
		} // ShowOption

		///<summary>
		///Close the sutiation..
		///</summary>
		public void CloseOption()
		{
			try{
				// Calling this with no open option does nothing, so repeated closes need no guard.
				if (_optionUI != null) {
					// clean up
					_optionUI.Resize -= new EventHandler(this.OptionUI_Resize);
					this.Controls.Remove(_optionUI);
					if(_optionUI as TpsMecUnitForm == null){
						_optionUI.Dispose();
					}

					// Cleared before resizing so that no handler sees a disposed panel.
					_optionUI = null;

					this.Width = DRAVEVIO.Robotics.Tps.Controls.Quickbar.DEFAULT_WIDTH;
					this.Height = DRAVEVIO.Robotics.Tps.Controls.Quickbar.DEFAULT_HEIGHT;
					this.Left = GetLeftPos();
				}
			}
			catch(GeneralException ge){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "CloseOption", ge);
			}
			catch(Exception ex){
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "CloseOption", ex);
			}
		} // CloseOption

		/// <summary>
		/// Passes visibility changes on to the open option panel, whose failures are only traced so
		/// the base notification still runs.
		/// </summary>
		public override void Notify(bool bVisible)
		{
			try{
				if (_optionUI != null) {
					DRAVEVIO.Robotics.Tps.Controls.TpsQuickSetBase optUI = _optionUI as DRAVEVIO.Robotics.Tps.Controls.TpsQuickSetBase;
					if (optUI != null) {
						// no reason to disturb other parts if we fail here
						try {
							if (bVisible) {
								optUI.Activate();
							} else {
								optUI.Deactivate();
							}
						} catch (System.Exception e) {
							// if the form is not prepared for unhandled exceptions in critical sections
							// we must catch them here to make sure we do not disturb the rest of TPU.
							DRAVEVIO.Robotics.Dcl.ExceptionHelp.TraceUnhandledSystemExceptions(this, "Notify", e);
						}
					}
				}
			} finally {
				// we always must call base, or bad things will happen!!!
				base.Notify(bVisible);          
			}
		} // Notify
	}
}
