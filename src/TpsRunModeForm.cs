/*
 * Shows a quick-set pop-up with two buttons that switch RAPID execution between single cycle and
 * continuous, and draws a line from the current cycle's button to the quick bar. The constructor
 * reads the debug grant, builds the buttons with their ExecutionCycle in Tag, draws the first line
 * and subscribes to ExecutionCycleChanged. A click records the active button, writes the new
 * cycle, copies the chosen image to the quick-bar button and moves the line, turning known
 * controller error codes into message boxes. Cycle changes raised by the controller are moved to
 * the UI thread and redrawn the same way.
 */
#region  Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Resources;

#endregion  Using directives

namespace DRAVEVIO.Robotics.Tps.Controls {    	  
			  public class TpsRunModeForm : TpsQuickSetBase 
			  {
				// Error codes handled when changing the run mode
				private const int HRESULT_MASTERSHIP_FAILED = -1073445859;
				/// <summary>
				/// Matched against GeneralException.HResult in _OnRunModeButtonsClick to choose
				/// between a trace, a specific warning box or general handling.
				/// </summary>
				private const int HRESULT_AUTO_RESTRICTION = -2146233079;
				private const int HRESULT_NOT_MASTER = -1073445862;
				private const int HRESULT_AUTH_NOT_FOUND = -1073445867;

				/// <summary>
				/// Result of CheckUASRights for the debug right, tested only for null in
				/// uas_listView_Click.
				/// </summary>
				private Controller.Grant   _grantDEBUG;
				
				private TpsResourceManager    _tpsRM;
				/// <summary>
				/// Button whose line the next redraw erases; it is null at first, so the first draw
				/// only links the current button.
				/// </summary>
				private DRAVEVIO.Robotics.Tps.Controls.TpsCtrlPicButtonEx _prevCtrl;

				private Rapid _dclRapid;
				private Controller _dclController;
			  
			    private TpsCtrlPicButtonEx _cmdCycle;
				private TpsCtrlPicButtonEx _cmdCont;

				  public TpsRunModeForm(Rapid dclRapid, Controller dclController, TpsQuickSetBase.TpsQuickFormModes mode, TpsQuickBarInfo qBarInfo) : base(mode, qBarInfo)  
				  {
					try  {
							_tpsRM = new TpsResourceManager();
				  
							// Save pointer to DCL objects
							_dclRapid = dclRapid;
							_dclController = dclController;
							// The buttons are built before Init and the first draw, because
							// _GetActiveButton returns these button fields, which stay null until
							// _createControlsAndAdjustDerived has run.
							_grantDEBUG   = _dclController.CheckUASRights("UAS_RAPID_DEBUG");
							
							
							// Adjust derived class ( in addition to baseclass)	   
							_createControlsAndAdjustDerived();
							
							CmdHalfOrDoubleVisible = false;
							
							// Initialize
							Init();

							// Draw line and background 
							_DrawLineAndErasePrev(_prevCtrl, _GetActiveButton());
							
							// Handler execution cycle changed (Only SIMPLE_CYCLE and CONTINUES)
							_dclRapid.ExecutionCycleChanged += new Rapid.ExecutionCycleEventHandler(this._ExecutionCycleChanged);
						} catch (GeneralException Exc) {
							ExceptionHelp.ReThrowException(this, "TpsRunModeForm", Exc);
						} catch (Exception Exc) {
							ExceptionHelp.GenerateException(this, "TpsRunModeForm", Exc);
						}
				  } // End constructor TpsRunModeForm

				  protected override void Dispose(bool disposing)  
				  {  
					try  {
							// The IsDisposed check makes a second Dispose call do nothing.
							if (!IsDisposed) 
							{
								if( disposing ) 
								{
								    DclConsole.WriteLine("[TpsRunModeForm]::Dispose !!!");

									// Buttons are disposed and cleared, and the event handler
									// removed, only when called with disposing true, that is from
									// Dispose rather than from a finalizer.
									if (_cmdCycle != null) _cmdCycle.Dispose(); _cmdCycle = null;
									if (_cmdCont != null) _cmdCont.Dispose(); _cmdCont = null;
										
									if (_dclRapid != null) _dclRapid.ExecutionCycleChanged -= new Rapid.ExecutionCycleEventHandler(this._ExecutionCycleChanged);
								}
								base.Dispose(disposing);
							}							
						} catch (GeneralException Exc) {
							ExceptionHelp.ReThrowException(this, "Dispose", Exc);
						} catch (Exception Exc) {
							ExceptionHelp.GenerateException(this, "Dispose", Exc);
						}
				} // End protected override void Dispose(bool disposing)  

				  private TpsCtrlPicButtonEx _GetActiveButton() 
				  {
				    try 
				    {
				      // Returns null for any cycle other than CONTINUOUS or SIMPLE_CYCLE, which
				      // makes _DrawLineAndErasePrev skip the current-button step.
				      if (_dclRapid.ExecutionCycle == ExecutionCycle.CONTINUOUS) 
				      {
				        return _cmdCont;
				      } 
				      else if (_dclRapid.ExecutionCycle == ExecutionCycle.SIMPLE_CYCLE) 
				      {
				        return _cmdCycle; 
				      } 
				      else 
				      {
				        return null;
				      }
				    } 
				    catch (GeneralException exc) 
				    {
				      ExceptionHelp.ReThrowException(this, "_GetActiveButton", exc);
				      // The throw after each helper call makes every path either return a button
				      // or throw.
				      throw;
				    } 
				    catch (Exception exc) 
				    {
				      ExceptionHelp.GenerateException(this, "_GetActiveButton", exc);
				      throw;
				    }
				  }

				  private void _DrawLineAndErasePrev(TpsCtrlPicButtonEx ctrlPrev, TpsCtrlPicButtonEx ctrlCur) 
				  {
				    try 
				    {
				      // Remove line from previous connected button                         
				      if (ctrlPrev != null ) 
				      {
				        // Erasing means drawing the same path again in the background colour, so
				        // the old line disappears before the new one is drawn in the border
				        // colour.
				        ctrlPrev.ConnectionLineColor = this.BackColor;
				        _ConnectButton(ctrlPrev, this.BackColor);
				      }

				      // Update line position if connection button 
				      if (ctrlCur !=null ) 
				      {
				        ctrlCur.ConnectionLineColor = this.BorderColor;
				        _ConnectButton(ctrlCur, this.BorderColor);
				      }
				      
				      // Fix border hole
				      DrawBorderHole();
				      
				      // Draw line
				      this.Invalidate();
				    } 
				    catch (Exception exc) 
				    {
				      ExceptionHelp.GenerateException(this, "_DrawLineAndErasePrev", exc);
				    }
				  }

				  private void _ConnectButton(DRAVEVIO.Robotics.Tps.Controls.TpsCtrlPicButtonEx btn, Color color) 
				  {
				    try 
				    {
				      // The line runs right from the button's connect point to the inner right
				      // border, then vertically to the quick bar's connect height, then out to the
				      // form edge. A point of (120, 80) on a form 400 wide, with a right offset of
				      // 10 and a QBarConnectY of 190, gives (120, 80), (390, 80), (390, 190),
				      // (400, 190).
				      Point pt1 = btn.ConnectionLineConnectPoint;
				      Point pt2 = new Point(this.Width - this.RightBorderOffset, pt1.Y);
				      Point pt3 = new Point(pt2.X, this._tpsQuickBarInfo.QBarConnectY);
				      Point pt4 = new Point(this.Width, pt3.Y);
				      Point[] points = new Point[] { pt1, pt2, pt3, pt4};
				      
				      // Set color
				      btn.ConnectionLineColor = color;
				      
				      // Draw line in the given color                         
				      DrawLine(color, points);
				    } 
				    catch (Exception exc) 
				    {
				      ExceptionHelp.GenerateException(this, "_ConnectButton", exc);
				    }
				  }

				  private void _createControlsAndAdjustDerived() 
				  {
				    try 
				    {
				      // Cycle button
				      this._cmdCycle = new TpsCtrlPicButtonEx();
				      this._cmdCycle.UpImage = _tpsRM.GetImage("TpsQuickSetStartCycle.png");
				      this._cmdCycle.DownImage = null;
				      this._cmdCycle.Text = _tpsRM.GetString("QUICKSE_TXT_RUNONE");
				      // Both buttons are centred in Width_Col. With a form height of 300 and
				      // 60-pixel buttons, the cycle button's top is (300 - 180) / 2 = 60 and the
				      // continuous button's top is (300 + 60) / 2 = 180, which leaves one button
				      // height between them.
				      this._cmdCycle.Location = new System.Drawing.Point((Width_Col - this._cmdCycle.Width) / 2, (this.Height - 3 * this._cmdCycle.Height) / 2);
				      this._cmdCycle.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.DOWN;
				      this._cmdCycle.ConnectionLineWidth = this.BorderWidth;
				      this._cmdCycle.ConnectionLinePos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExConnectionLinePos.MIDDLE_RIGHT;
				      this._cmdCycle.ConnectionLineColor = this.BackColor;
				      this._cmdCycle.Click += new System.EventHandler(this._OnRunModeButtonsClick);
				      // The click handler casts Tag back to ExecutionCycle to know which cycle
				      // this button selects.
				      this._cmdCycle.Tag = DRAVEVIO.Robotics.Dcl.Rapid.ExecutionCycle.SIMPLE_CYCLE;
				      this.AnchorRightAdd(this._cmdCycle);
				      this.Controls.Add(_cmdCycle);
				      
				      // Contionous button
				      _cmdCont = new TpsCtrlPicButtonEx();
				      _cmdCont.UpImage = _tpsRM.GetImage("TpsQuickSetStartContinous.png");
				      _cmdCont.DownImage = null;
				      _cmdCont.Text = _tpsRM.GetString("QUICKSE_TXT_RUN");
				      _cmdCont.Location = new System.Drawing.Point((Width_Col - this._cmdCont.Width) / 2, (this.Height + this._cmdCycle.Height) / 2);
				      _cmdCont.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.DOWN;
				      _cmdCont.ConnectionLineWidth = this.BorderWidth;
				      _cmdCont.ConnectionLinePos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExConnectionLinePos.MIDDLE_RIGHT;
				      _cmdCont.ConnectionLineColor = this.BackColor;
				      _cmdCont.Click += new System.EventHandler(this._OnRunModeButtonsClick);
				      _cmdCont.Tag = DRAVEVIO.Robotics.Dcl.Rapid.ExecutionCycle.CONTINUOUS;
				      this.AnchorRightAdd(_cmdCont);
				      this.Controls.Add(_cmdCont);

				      // Set captions
				      this.LeftCaption = _tpsRM.GetString("QUICKSE_TXT_SELPRG");
				      this.RightCaption = _tpsRM.GetString("QUICKSE_TXT_RUNTITLE");
				    } 
				    catch (GeneralException exc) 
				    {
				      ExceptionHelp.ReThrowException(this, "_createControlsAndAdjustDerived", exc);
				    } 
				    catch (Exception exc) 
				    {
				      ExceptionHelp.GenerateException(this, "_createControlsAndAdjustDerived", exc);
				    }
				  }

				  private void _setCycle(DRAVEVIO.Robotics.Dcl.Rapid.ExecutionCycle cycle) 
				  {
				    // Tracks whether mastership was obtained, so the finally block releases it
				    // only then; if RequestMaster throws, no release is attempted.
				    bool masterRequested = false;
				    try 
				    {
				      // Request ROBOT mastership when running in auto mode
				      if (_dclController.OperatingMode == Controller.OperatingModeType.AUTO) 
				      {
				        // Robot mastership is requested only in AUTO; in other operating modes the
				        // cycle is written without it.
				        _dclController.RequestMaster(MastershipResource.ROBOT);
				        masterRequested = true;
				      }
				      _dclRapid.ExecutionCycle = cycle;
				    } 
				    catch (GeneralException exc) 
				    {
				      ExceptionHelp.ReThrowException(this, "_setCycle", exc);
				    } 
				    catch (Exception exc) 
				    {
				      ExceptionHelp.GenerateException(this, "_setCycle", exc);
				    }
				    finally 
				    {
				      // Runs whether or not the write succeeded, so mastership taken in AUTO is
				      // not left held after a failed write.
				      if (masterRequested) 
				      {
				        _dclController.ReleaseMaster(MastershipResource.ROBOT);
				      }
				    }   
				  }

				  private void _ExecutionCycleChanged(object sender, Rapid.ExecutionCycleEventArgs args)  
				  {
				    // Invoke is synchronous, so the controller's event thread waits for the
				    // redraw.
				    try 
				    {
				      // Handling of execution cycle changes must be done in the main thread.
				      this.Invoke(new EventHandler(_ExecutionCycleChanged_UI), new object[] {sender, args} );
				    } 
				    catch (Exception exc) 
				    {
				      ExceptionHelp.HandleException(this, "_ExecutionCycleChanged", exc);
				    }
				  }

				  // Function that will handle the execution cycle change events in the main thread
				  private void _ExecutionCycleChanged_UI(object sender, EventArgs args)
				  {
				    try 
				    {
				      TpsCtrlPicButtonEx ctrlCur;
				      
				      // Unlike _GetActiveButton, any cycle other than CONTINUOUS selects the
				      // single-cycle button here, so one of the two buttons is highlighted.
				      if (_dclRapid.ExecutionCycle == ExecutionCycle.CONTINUOUS) 
				      {
				      	ctrlCur = this._cmdCont;
				      } 
				      else if (_dclRapid.ExecutionCycle == ExecutionCycle.SIMPLE_CYCLE) 
				      {
				      	ctrlCur = this._cmdCycle;
				      } 
				      else 
				      {
				      	ctrlCur = this._cmdCycle;
				      }
				      // The controller already holds the new cycle, so the line to erase is the other button's.
				      this._prevCtrl = ctrlCur == this._cmdCont ? this._cmdCycle : this._cmdCont;
						((TpsCtrlPicButtonEx)this.QuickBarButton).UpImage = ctrlCur.UpImage;
						((TpsCtrlPicButtonEx)this.QuickBarButton).DownImage = ctrlCur.DownImage == null ? ctrlCur.UpImage : ctrlCur.DownImage;
				      // By now the quick-bar button carries the selected button's images, with
				      // UpImage standing in for a null DownImage; the redraw then erases the other
				      // button's line and links this one.
				      this._DrawLineAndErasePrev(this._prevCtrl, ctrlCur);
				    } 
				    catch (Exception exc) 
				    {
				      ExceptionHelp.GenerateException(this, "_ExecutionCycleChanged_UI", exc);
				    }
				  }

				  private void _OnRunModeButtonsClick(object sender, System.EventArgs e) 
				  {
				    int errCode = 0;
				    try 
				    {
				      TpsCtrlPicButtonEx ctrl = (TpsCtrlPicButtonEx)sender;
				      // Captured before _setCycle, because after the write _GetActiveButton would
				      // return the newly selected button and the old button's line would stay
				      // drawn.
				      this._prevCtrl = _GetActiveButton();
				      _setCycle((ExecutionCycle)ctrl.Tag);
				      ((TpsCtrlPicButtonEx)this.QuickBarButton).UpImage=ctrl.UpImage;
				      ((TpsCtrlPicButtonEx)this.QuickBarButton).DownImage=ctrl.DownImage == null ? ctrl.UpImage : ctrl.DownImage;
				      // The quick-bar button has just received the clicked button's images, with
				      // UpImage also serving as DownImage when the latter is null, before the line
				      // moves.
				      this._DrawLineAndErasePrev(this._prevCtrl, ctrl);
				    } 
				    catch (GeneralException exc) 
				    {
				      // A mastership failure is only traced. The auto-restriction, not-master and
				      // missing-authorization codes each show a warning box with their own text,
				      // and any other code goes to HandleException.
				      errCode = exc.HResult;
				      if (errCode == HRESULT_MASTERSHIP_FAILED) 
				      {
				        ExceptionHelp.TraceHandledSystemExceptions(this,"_OnRunModeButtonsClick", exc);
				      }
				      else if (HRESULT_AUTO_RESTRICTION == errCode) 
				      {
				        GTPUMessageBox.Show(null,null,_tpsRM.GetString("COMMON_TXT_RESTRICTEDINAUTO_MSG"),_tpsRM.GetString("COMMON_TXT_RESTRICTEDINAUTO_CAPTION"),MessageBoxIcon.Warning,MessageBoxButtons.OK);
				      }
				      else if (errCode == HRESULT_NOT_MASTER) 
				      {
				        GTPUMessageBox.Show(null,null,_tpsRM.GetString("VIEWRCO_TXT_REQMASTERFAILED"),_tpsRM.GetString("COMMON_TXT_NOMASTERCAPTION"),MessageBoxIcon.Warning,MessageBoxButtons.OK);
				      } 
				      else if (errCode == HRESULT_AUTH_NOT_FOUND) 
				      {
				        GTPUMessageBox.Show(null,null,_tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG"),_tpsRM.GetString("VIEWUAS_TXT_ACCDENIED"),MessageBoxIcon.Warning,MessageBoxButtons.OK);
				      }
				      else 
				      {
				        ExceptionHelp.HandleException(this,"_OnRunModeButtonsClick", exc);
				      }
				    } 
				    catch (Exception exc) 
				    {
				      ExceptionHelp.HandleException(this, "_OnRunModeButtonsClick", exc);
				    }      
				  }

				  private void uas_listView_Click(object sender, System.EventArgs e)
				  {
				    // Shows the access-denied box only when the constructor's CheckUASRights call
				    // returned null for the debug right.
				    if (_grantDEBUG == null)  
				    {
				      GTPUMessageBox.Show(this,null,_tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG"),_tpsRM.GetString("VIEWUAS_TXT_ACCDENIED"),MessageBoxIcon.Information,MessageBoxButtons.OK);
				    }
				  }
			  } // End public class TpsRunModeForm
}
