/*
 * Quickset button whose picture reflects a coordinate system type. Its four images load once at
 * construction and the button takes the base image's size. OnPaint maps the current type to an
 * image that the base class then draws, and setting CoordinateSystem to a new value triggers a
 * repaint.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    using System;
    using System.Drawing;
    using DRAVEVIO.Robotics.Controllers.RapidDomain;
    using DRAVEVIO.Robotics.Tps.Resources;

    internal class TpsCtrlCoordinateSystemButton : TpsCtrlQuicksetButton
    {
        private Image _imageBase;
        private Image _imageWorld;
        private Image _imageTool;
        private Image _imageWorkObject;
        private CoordinateSystemType _coordinateSystemType;

        public TpsCtrlCoordinateSystemButton(CoordinateSystemType type)
        {
            try
            {
                this.InitializeComponent();
                // Stored after the images load; the picture is chosen only at paint time, so no
                // repaint is needed here.
                this._coordinateSystemType = type;
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "TpsCtrlCoordinateSystemButton", ex);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "TpsCtrlCoordinateSystemButton", ex);
            }
        }

        private void InitializeComponent()
        {
            try
            {
                _imageBase = ResourceManager.GetImage("TpsQuickSetCoordBase.png");
                _imageWorld = ResourceManager.GetImage("TpsQuickSetCoordWorld.png");
                _imageTool = ResourceManager.GetImage("TpsQuickSetCoordTool.png");
                _imageWorkObject = ResourceManager.GetImage("TpsQuickSetCoordWobj.png");

                this.Size = _imageBase.Size;
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
            }
        }

        public CoordinateSystemType CoordinateSystem
        {
            get { return _coordinateSystemType; }
            set
            {
                try
                {
                    // Writing the same value skips the repaint.
                    if (_coordinateSystemType != value)
                    {
                        _coordinateSystemType = value;

                        // Invalidate to force a repaint
                        this.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    Robotics.Dcl.ExceptionHelp.GenerateException(this, "set CoordinateSystem", ex);
                }
            }
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs paintEventData)
        {
            // set the Image to hold the correct image according to the coordinate system type
            try
            {
                Image = _imageBase;

                switch (this._coordinateSystemType)
                {
                    case CoordinateSystemType.World:
                        Image = _imageWorld;
                        break;

                    case CoordinateSystemType.Tool:
                        Image = _imageTool;
                        break;

                    case CoordinateSystemType.Work:
                        Image = _imageWorkObject;
                        break;

                    // Base and any type not listed above show the base image.
                    default:
                        Image = _imageBase;
                        break;
                }

                // The base OnPaint draws the image chosen above.
                base.OnPaint(paintEventData);
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.HandleException(this, "OnPaint", ex);
            }
        }
    }
}
