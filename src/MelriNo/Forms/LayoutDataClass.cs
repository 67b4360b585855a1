using System;

namespace MelriNo.Forms
  {
  /// <summary>
  /// used internal to set specific layouting data
  /// </summary>
  public class LayoutDataClass
    {
    /// <summary>
    /// gets the row, a control is positioned in
    /// </summary>
    public int Row
      {
      get { return row; }
      internal set
        {
        // Rows are zero-based: zero is accepted, negative values throw.
        if (value < 0)
          {
          throw new ArgumentOutOfRangeException("value", "value < 0");
          }
        row = value;
        }
      }
    /// <summary>
    /// gets the column, a control is positioned in
    /// </summary>
    public int Column
      {
      get { return column; }
      internal set
        {
        // Columns are zero-based: zero is accepted, negative values throw.
        if (value < 0)
          {
          throw new ArgumentOutOfRangeException("value", "value < 0");
          }
        column = value;
        }
      }
    /// <summary>
    /// gets an additional value, which specifies in how many columns a control is posioned
    /// </summary>
    public int ColumnExtension
      {
      get { return columnExtension; }
      internal set
        {
        // Zero is accepted, and the value is not checked against Column or any grid width.
        if (value < 0)
          {
          throw new ArgumentOutOfRangeException("value", "value < 0");
          }
        columnExtension = value;
        }
      }
    /// <summary>
    /// gets the widht group, every control should be in
    /// </summary>
    public string WidthGroup
      {
      get { return widthGroup; }
      // Any string, including null or empty, is stored without checks.
      internal set { widthGroup = value; }
      }
    /// <summary>
    /// gets whether a control is horizontal anchored
    /// </summary>
    public bool HorizontalAnchored
      {
      get { return horizontalAnchored; }
      internal set { horizontalAnchored = value; }
      }
    /// <summary>
    /// gets whether a control is verical anchored
    /// </summary>
    public bool VerticalAnchored
      {
      get { return verticalAnchored; }
      internal set { verticalAnchored = value; }
      }
    /// <summary>
    /// gets whether a control is horizontal fitted
    /// </summary>
    public bool HorizontalFitted
      {
      get { return horizontalFitted; }
      internal set { horizontalFitted = value; }
      }
    /// <summary>
    /// gets whether a control is vertical fitted
    /// </summary>
    public bool VerticalFitted
      {
      get { return verticalFitted; }
      internal set { verticalFitted = value; }
      }
    /// <summary>
    /// gets the layouted width of a control
    /// </summary>
    public int LayoutedWidth
      {
      get { return layoutedWidth; }
      // Unlike the grid positions, the layouted sizes are stored without range checks.
      internal set { layoutedWidth = value; }
      }
    /// <summary>
    /// gets the layouted height of a control
    /// </summary>
    public int LayoutedHeight
      {
      get { return layoutedHeight; }
      internal set { layoutedHeight = value; }
      }
    private int row;
    private int column;
    private int columnExtension;
    private string widthGroup;

    private bool horizontalAnchored;
    private bool verticalAnchored;

    private bool horizontalFitted;
    private bool verticalFitted;

    private int layoutedWidth;
    private int layoutedHeight;
    }
  }
