using System;
using System.Windows.Forms;
using System.Drawing;

namespace MelriNo.Forms
  {
  /// <summary>
  /// display a header to the dialog (used internal)
  /// </summary>
  public class HeaderClass
    {
    //--------------------------------------------------------------------------
    /// <summary>
    /// initializes the <see cref="HeaderClass"/>
    /// </summary>
    internal HeaderClass(DialogClass dialog)
      {
      // The internal constructor requires a dialog; only the public parameterless constructor
      // leaves Dialog null.
      if (dialog == null)
        {
        throw new ArgumentNullException("dialog");
        }

      this.dialog = dialog;

      Panel = new Panel();
       // Layout stays suspended until Fix calls ResumeLayout, so Fix must run before the panel
       // lays out its children.
       Panel.SuspendLayout();
      
      // picture
      picture = new PictureBox();
      picture.Parent = Panel;
      picture.SizeMode = PictureBoxSizeMode.CenterImage;
      // The 32x32 box matches the *_32 message icons; CenterImage centers an image of another size
      // rather than scaling it.
      picture.Size= new Size(32, 32);


      label = new Label();
      // Caption font is the label's default family at 1.2 times the size, bold; e.g. a 10pt base
      // becomes 12pt.
      label.Font = new Font(label.Font.FontFamily, label.Font.Size * 1.2f, FontStyle.Bold);
      label.Parent = Panel;
      }

    //-------------------------------------------------------------------------
    public HeaderClass()
      {
      // Without a dialog the Dialog property returns null.
      this.dialog = null;

      Panel = new Panel();
      Panel.SuspendLayout();      
      // picture
      picture = new PictureBox();
      picture.Parent = Panel;
      picture.SizeMode = PictureBoxSizeMode.CenterImage;
      picture.Size= new Size(32, 32);

      label = new Label();
      label.Font = new Font(label.Font.FontFamily, label.Font.Size * 1.2f, FontStyle.Bold);
      label.Parent = Panel;
      }

    //-------------------------------------------------------------------------
    /// <summary>
    /// gets the header <see cref="Panel"/>
    /// </summary>
    public Panel Panel
      { get; private set; }

    //-------------------------------------------------------------------------
    /// <summary>
    /// gets the <see cref="DialogClass"/> that used this HeaderClass
    /// </summary>
    public DialogClass Dialog
      { get { return dialog; } }

    //-------------------------------------------------------------------------
    /// <summary>
    /// gets or with which text the header is captioned
    /// </summary>
    public string Caption
      {
      get { return label.Text; }
      set { label.Text = value; }
      }

    //-------------------------------------------------------------------------
    /// <summary>
    /// gets or sets the Icon shown in the Header
    /// </summary>
    public Image Icon
      {
      get { return icon; }
      set
        {
        icon = value;
        picture.Image = value;
        }
      }

    //-------------------------------------------------------------------------
    /// <summary>
    /// gets or sets a temporary <see cref="Image"/> for the <see cref="Picture"/>
    /// </summary>
    public Image TemporaryIcon
      {
      get { return picture.Image; }
      set
        {
        // Assigning null restores the permanent Icon instead of clearing the picture.
        if (value == null)
          picture.Image = icon;
        else
          picture.Image = value;
        }
      }

    //-------------------------------------------------------------------------
    /// <summary>
    /// gets the <see cref="CaptionLabel"/>
    /// </summary>
    public Label CaptionLabel
      { get { return label; } }

    //-------------------------------------------------------------------------
    /// <summary>
    /// gets the <see cref="Picture"/>
    /// </summary>
    public PictureBox Picture
      { get { return picture; } }

    //-------------------------------------------------------------------------
    /// <summary>
    /// sets the icon corresponding to the messageType given
    /// </summary>
    /// <param name="messageType">indicates which icon should be displayed</param>
    public void SetMessageIcon(MessageIconEnum messageType)
      {
      Bitmap messageIcon = null;

      switch (messageType)
        {
        case MessageIconEnum.Error:
          messageIcon = Icons.Error_32;
          break;
        case MessageIconEnum.Warning:
          messageIcon = Icons.Warning_32;
          break;
        case MessageIconEnum.Info:
          messageIcon = Icons.info_32;
          break;
        case MessageIconEnum.Question:
          messageIcon = Icons.Question_32;
          break;
        }

      // A message type outside the four handled cases leaves the current icon unchanged.
      if (messageIcon != null)
        {
        this.Icon = messageIcon;
        }
      }

    #region implementation

    //-------------------------------------------------------------------------
    public void Fix()
      {
      // An empty or null caption collapses the header to zero size and hides it, so no icon or
      // divider is created.
      if (String.IsNullOrEmpty(Caption))
        {
        Panel.Width = 0;
        Panel.Height = 0;
        Panel.Visible = false;
        }
      else
        {
        // default icon if not set
        if (Icon == null)
          {
          // The fallback icon is applied only when a caption exists.
          Icon = global::System.Drawing.SystemIcons.WinLogo.ToBitmap();
          }
        // adjust size and position ic picture
        int p = Panel.Font.Height / 2 + 1;
        // Margin p is half the panel's font height plus one; e.g. font height 13 gives p = 7,
        // placing the picture at (7, 7).
        picture.Left = p;
        picture.Top = p;

        // adjust size and position ic label
        label.Width = label.PreferredWidth;
        // The label takes the picture's height, so MiddleLeft centers the text vertically beside
        // the icon.
        label.Height = picture.Height;
        label.Left = picture.Right + p;
        label.Top = p;
        label.TextAlign = ContentAlignment.MiddleLeft;

        // add divider on button
        DividerClass div = new DividerClass();
        div.Parent = Panel;
        div.BackColor = SystemColors.ControlDark;
        div.AsBevel = true;
        div.Left = 2;
        // The divider sits p below the picture; with p = 7 the picture spans 7 to 39, the divider
        // 46 to 48, and the panel becomes 48 high.
        div.Top = picture.Bottom + p;
        div.Width = label.Right + p;
        div.Height = 2;

        // fit panel to content
        Panel.Height = div.Bottom;
        Panel.Width = div.Right + 2;

        // set anchors
        div.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
        // Anchors are set after the panel is sized, so the divider and label keep their current
        // right margins and stretch when the panel is widened.
        label.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;

        Panel.Height = div.Bottom;
        Panel.Width = div.Right + 2;
        }
      // This matches the SuspendLayout in the constructors and runs for both the hidden and the
      // visible header.
      Panel.ResumeLayout();
      }
      #endregion
      #region fields
    private DialogClass dialog;
    private PictureBox picture;
    private Image icon;
    private Label label;
      #endregion
    }
  }
