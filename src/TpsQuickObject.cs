using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// Summary description for TpsQuickObject.
  /// </summary>
  public abstract class TpsQuickObject : IDisposable
  {
    // Private members
    private string _text = null;
    /// <summary>
    /// -1 means no image index has been chosen; nothing here checks the value against ImageList.
    /// </summary>
    private int _imageindex = -1;
    private ImageList _imagelist = null;
    /// <summary>
    /// UpImage and DownImage stay null until a subclass sets them in AddActiveUpAndDownImage.
    /// </summary>
    private Image _upimage = null;
    private Image _downimage = null;
    /// <summary>
    /// The setter stores any control reference without disposing of or replacing the previous one.
    /// </summary>
    private Control _btn = null;
    /// <summary>
    /// Constructor
    /// </summary>
    public TpsQuickObject()
    {
    }
    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    public string Text
    {
      get
      {
        return _text;
      }
      set
      {
        // Assigning a string field cannot throw, so this handler never runs as the code stands.
        try
        {
          _text = value;
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "set Text", ex);
        }
      }
    }
    public ImageList ImageList
    {
      get
      {
        return _imagelist;
      }
      set
      {
        _imagelist = value;
      }
    }
    public int ImageIndex
    {
      get
      {
        return _imageindex;
      }
      set
      {
        _imageindex = value;
      }
    }
    public Image UpImage
    {
      get
      {
        return _upimage;
      }
      set
      {
        _upimage = value;
      }
    }
    public Image DownImage
    {
      get
      {
        return _downimage;
      }
      set
      {
        _downimage = value;
      }
    }
    public Control Button
    {
      get
      {
        return _btn;
      }
      set
      {
        _btn = value;
      }
    }
    /// <summary>
    /// Virtual methods needed to maintain backwards compatibility
    /// </summary>
    public virtual void Init()
    {
    }
    /// <summary>
    /// Default does nothing; subclasses override it when they have an open option panel to close.
    /// </summary>
    public virtual void CloseOption()
    {
    }
    /// <summary>
    /// If a Active Up And Down image is supplied this method will be called after creating the object.
    /// This method should set UpImage and DownImage to the desired images.
    /// </summary>
    public abstract void AddActiveUpAndDownImage();
    /// <summary>
    /// Creates an Option window that will show up on the screen
    /// </summary>
    /// <param name="sender">The button that the user pushed</param>
    /// <returns>A control that should set it self up on the screen</returns>
    public abstract TpsQuickSetBase CreateOption(Control sender, Control QuickB);
    /// <summary>
    /// Abstract so each entry decides which of its own resources to release; no finalizer calls it.
    /// </summary>
    public abstract void Dispose();
  }
}
