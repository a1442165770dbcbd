/*
 * Keeps a quick-bar entry's image in step with the controller's RAPID execution cycle and opens a
 * TpsRunModeForm for changing that cycle. The constructor subscribes to ExecutionCycleChanged. The
 * handler moves each event onto the thread of a hidden TpsControl, where SetImage picks the image
 * and copies it to the attached button. CreateOption builds a new form next to the pressed button,
 * and CloseOption keeps the form's size mode for the next one.
 */
#region  Using directives
using DRAVEVIO.Robotics.Tps.Controls;
using System;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Dcl;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
#endregion  Using directives

namespace DRAVEVIO.Robotics.Tps.Controls  {
			public class TpsRunMode : TpsQuickObject
			{
				private TpsResourceManager _tpsRM;
				private Rapid  _dclRapid;
				private Controller _dclController;
				private TpsRunModeForm     _qfrm;
			  
				/// <summary>
				/// Created by the constructor to provide Invoke, so cycle events raised on another
				/// thread run on the thread that owns this control's handle.
				/// </summary>
				private TpsControl    _guiControl;
				/// <summary>
				/// Size mode handed to each new form; it starts as Small and is overwritten from
				/// the form's Mode in CloseOption.
				/// </summary>
				private TpsQuickSetBase.TpsQuickFormModes _displayMode = TpsQuickSetBase.TpsQuickFormModes.Small;	
				public TpsRunMode(Rapid dclRapid, Controller dclController)
				{
					try  {
							_tpsRM = new TpsResourceManager();
				
							// Save pointer to DCL objects
							_dclRapid = dclRapid;             
			                _dclController = dclController;
							
							// Create the TPS GUI base control
							_guiControl = new TpsControl();
							
							// Handler execution cycle changed (Only SIMPLE_CYCLE and CONTINUES)
							_dclRapid.ExecutionCycleChanged += new Rapid.ExecutionCycleEventHandler(this._ExecutionCycleChanged);

		
						} catch (GeneralException Exc) {
							ExceptionHelp.ReThrowException(this, "TpsRunMode", Exc);
						} catch (Exception Exc) {
							ExceptionHelp.GenerateException(this, "TpsRunMode", Exc);
						}
				} // End constructor TpsRunMode
			    
				private void _ExecutionCycleChanged(object sender, Rapid.ExecutionCycleEventArgs args)  
				{
					// Invoke is synchronous, so the event thread waits until the UI handler has
					// finished.
					try 
					{
						// Handling of execution cycle changes must be done in the main thread.
				        _guiControl.Invoke(new EventHandler(_ExecutionCycleChanged_UI), new object[] {sender, args} );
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
				    // SetImage runs first so UpImage and DownImage already hold the new cycle's
				    // images when they are copied; with no button attached only these properties
				    // change.
				    SetImage();
				    if (Button != null) 
				    {
				      ((TpsCtrlPicButtonEx)Button).UpImage = this.UpImage;
				      ((TpsCtrlPicButtonEx)Button).DownImage = this.DownImage;
				    }
				  } 
				  catch (Exception exc) 
				  {
				    ExceptionHelp.GenerateException(this, "_ExecutionCycleChanged_UI", exc);
				  }
				}

				private void SetImage() 
				{
				  try 
				  {
				    ExecutionCycle  cycle = _dclRapid.ExecutionCycle;
				    
				    // Any cycle other than CONTINUOUS, SIMPLE_CYCLE included, gets the
				    // single-cycle image; DownImage is null in both cases.
				    if (cycle == ExecutionCycle.CONTINUOUS) 
				    {
				      this.UpImage = _tpsRM.GetImage("TpsQuickSetStartContinous.png");
				      this.DownImage = null;
				    } 
				    else 
				    {
				      this.UpImage = _tpsRM.GetImage("TpsQuickSetStartCycle.png");
				      this.DownImage = null;
				    }
				  } 
				  catch (Exception exc) 
				  {
				    ExceptionHelp.GenerateException(this, "SetImage", exc);
				  }
				}

				public override void Dispose() 
				{
				  try 
				  { 
				    // Close Form if visible
				    if (_qfrm != null)
				    {
				        _qfrm.Dispose();
				    }
				    // Unregister
				    if (_dclRapid != null) 
				    {
				      // A new delegate for the same instance and method compares equal, so this
				      // removes the handler added in the constructor.
				      _dclRapid.ExecutionCycleChanged -= new Rapid.ExecutionCycleEventHandler(this._ExecutionCycleChanged);
				    }
				    if (_guiControl != null)
				    {
				          _guiControl.Dispose();
				    }  
				    _guiControl = null;           
				  }
				  catch (Exception exc) 
				  {
				    ExceptionHelp.GenerateException(this, "Dispose", exc);
				  }
				}

				public override void AddActiveUpAndDownImage() 
				{
				  try 
				  {
				    SetImage();
				  }
				  catch (Exception exc) 
				  {
				    ExceptionHelp.GenerateException(this, "AddActiveUpDownImage", exc);
				  }
				}

				public override void Init() 
				{
				}

				public override TpsQuickSetBase CreateOption(Control sender, Control QuickB)  
				{  
					try  
					{
			            Rectangle rBtn = new Rectangle(0,0,0,0);
			            rBtn = sender.RectangleToScreen(sender.ClientRectangle);

			            // Vertical centre of the pressed button relative to the quick bar's top: a
			            // screen Y of 200, a height of 61 and a QuickB.Top of 40 give 200 + 30 -
			            // 40 = 190, because the integer division drops the half.
			            int boxCenter = rBtn.Y + sender.Height / 2 - QuickB.Top;
			            TpsQuickSetBase.TpsQuickBarInfo qBarInfo = new TpsQuickSetBase.TpsQuickBarInfo(boxCenter, QuickB.Left, QuickB.Top, 384);

						// A new form is built on each call in the size mode saved by the last
						// CloseOption; QuickBarButton lets the form update the sender's image.
						_qfrm   = new TpsRunModeForm(_dclRapid, _dclController, _displayMode, qBarInfo); 
						_qfrm.QuickBarButton = sender;
						return _qfrm;
					} 
					catch (Exception Exc) 
					{
						ExceptionHelp.GenerateException(this, "CreateOption", Exc);
						throw;
					}
				}
				public override void CloseOption() 
				{ 
				  try 
				  { 
				    // Save _displayMode
				    if (_qfrm != null) 
				    {
				      // Read before base.CloseOption so the mode the user left the form in is kept
				      // for the next CreateOption.
				      _displayMode = _qfrm.Mode;
				    }
				    base.CloseOption();
				  }
				  catch (Exception exc) 
				  {
				    ExceptionHelp.GenerateException(this, "CloseOption", exc);
				  }
				}
			}
}
