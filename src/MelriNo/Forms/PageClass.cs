using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace MelriNo.Forms
{
    /// <summary>
    /// PageClass is used for creating and managing a page.<br/>
    /// To create a page get a PageClass instance from PageBox. Use Insert... to insert Controls.
    /// Use Set...-Methods to change the Attributes of Controls. Use Get...-Methods to get the Attributes of Controls.
    /// </summary>
    public class PageClass
    {        
        private LayoutPanelClass panel;
        private string name;
        private string text;
        /// <summary>
        /// Only controls with a non-empty name are held here; unnamed controls cannot be reached by
        /// Get or by any Set or Get method.
        /// </summary>
        private Dictionary<string, Control> subControls;        
        private bool isFixed;
        /// <summary>
        /// Size reached by the layout in Fix; MinWidth and MinHeight ignore values at or below it.
        /// Zero until Fix runs.
        /// </summary>
        private int layoutedWidth;
        private int layoutedHeight;
        private int minWidth;
        private int minHeight;        
        /// <summary>
        /// Control name to the message shown in the summary. A non-empty dictionary makes HasError
        /// true.
        /// </summary>
        private Dictionary<string, string> errorDictionary;        
        /// <summary>
        /// Layout that receives inserted controls; BeginSubpanel moves it into a subpanel and
        /// EndSubPanel moves it back to the parent.
        /// </summary>
        private LayoutPanelClass currentLayout;
        /// <summary>
        /// Pixels per character: half the font height plus one, e.g. 7 for a 13-pixel font. All
        /// widthInChars and lineCount sizes use it.
        /// </summary>
        private int charWidth;
        /// <summary>
        /// Height of a default single-line TextBox, so labels, check boxes, radio buttons, LEDs and
        /// progress bars line up with text boxes.
        /// </summary>
        private int textBoxHeight;
        /// <summary>
        /// Control that Span, Fit, Anchor, Stretch, SetWidthGroup and the Add...Event methods act
        /// on; null until the first insert.
        /// </summary>
        private Control lastControl;
        private LayoutDataClass lastLayoutData;
        private ErrorProvider? errorProvider;
        private ToolTip? toolTip;            
        /// <summary>
        /// Event lists are created on first registration and stay null on pages without events of
        /// that kind.
        /// </summary>
        private List<ControlEventEntryClass>? clickEvents;
        private List<ControlEventEntryClass>? doubleClickEvents;
        private List<ControlEventEntryClass>? checkedChangedEvents;        
        private List<ControlEventEntryClass>? valueChangedEvents;
        private List<ControlEventEntryClass>? indexChangedEvents;
        private List<ControlEventEntryClass>? selectionChangedEvents;
        private List<ControlEventEntryClass>? textChangedEvents;
        private List<ControlEventEntryClass>? textBoxLeaveEvents;
        private List<ControlPaintEventEntryClass>? paintEvents;
        private List<ControlEventEntryClass>? resizeEvents;
        /// <summary>
        /// Arbitrary values stored by name; not shown in the page.
        /// </summary>
        private Dictionary<string, object> hiddenDataDictionary;

        /// <summary>
        /// Panel of PageClass
        /// </summary>
        public LayoutPanelClass Panel {
            get {
                return panel;
            }
        }

        /// <summary>
        /// PageBox that contains this page
        /// </summary>
        public PageBoxClass Box { 
            get; 
            set; 
        }

        /// <summary>
        /// Name of the page
        /// </summary>
        public string Name { 
            get { 
                return name; 
            }
        }

        /// <summary>
        /// Displayed text of the page
        /// </summary>        
        public string Text { 
            get { 
                return text; 
            }
        }

        /// <summary>
        /// Replace the text of the page
        /// </summary>
        public void ReplaceText(string text)
        {
            this.text = text;
        }


        /// <summary>
        /// Construktor for PageClass
        /// </summary>  
        /// <param name="name">Name of the page</param>
        /// <param name="text">Text of the page</param> 
        /// <param name="columnCount">Number of Columns in Layout</param>        
        public PageClass(string name, string text, int columnCount)
        {
            if (columnCount <= 0) {
                throw new ArgumentOutOfRangeException("columnCount", "columnCount is <= 0");
            }
            this.name = name;
            this.text =  text;            
            subControls = [];
            errorDictionary = [];
            panel = new LayoutPanelClass();
            // E.g. a 13-pixel font gives 7 pixels per character.
            charWidth = panel.Font.Height / 2 + 1;
            // Measured from a TextBox that is never added to the page.
            textBoxHeight = new TextBox().Height;
            currentLayout = panel;
            panel.ColumnCount = columnCount;
            panel.Visible = false;
            hiddenDataDictionary = [];
        }

        /// <summary>
        /// Construktor for PageClass with a page width
        /// </summary>
        /// <param name="name">Name of the page</param>
        /// <param name="text">Text of the page</param>
        /// <param name="size">Page width, giving the number of Columns in Layout</param>
        public PageClass(string name, string text, PageSizeEnum size)
            : this(name, text, (int)size)
        {
        }

        /// <summary>
        /// Minimal Width Setting
        /// </summary>
        /// <value>Value or minimal width</value>
        /// <remarks>
        /// Changes in the layout may have an effect on the minimal width.
        /// Changes at columncount don't have any effect.
        /// If necessary the value will be increased while layouting.
        /// </remarks>         
        public int MinWidth {
            get {
                return minWidth;
            }
            set {
                // A value at or below the laid-out width is ignored, so the minimum never drops
                // below what the layout needs. Before Fix the laid-out width is 0, so any positive
                // value is kept and Fix raises it when the layout needs more.
                if (value > layoutedWidth) {
                    minWidth = value;
                }
                // Only the page on screen moves the scroll anchor; other pages take their minimum
                // when selected.
                if (Box != null && Box.CurrentPage == this) {
                    Box.AdjustCurrentPage();
                }
            }
        }

        /// <summary>
        /// Minimal Height Setting
        /// </summary>
        /// <value>Value or minimal height</value>
        /// <remarks>
        /// Changes in the layout may have an effect on the minimal height.
        /// Changes at columncount don't have any effect.
        /// If necessary the value will be increased while layouting.
        /// </remarks>
        public int MinHeight {
            get {
                return minHeight;
            }
            set {
                // Same rule as MinWidth: values at or below the laid-out height are ignored.
                if (value > layoutedHeight) {
                    minHeight = value;
                }
                if (Box != null && Box.CurrentPage == this) {
                    Box.AdjustCurrentPage();
                }
            }
        }      

        //------------------Page Construction-Methods-----------------------
        internal void Fix()
        {
            // Layout runs only once; later calls do nothing, so size changes made after Fix are
            // not laid out again.
            if (!isFixed) {
                panel.SetGroupWidths();
                panel.SetPanelSizes();
                layoutedWidth = panel.Width;
                // The minimum is raised to the laid-out size; a larger value set earlier is kept.
                if (minWidth < layoutedWidth) { minWidth = layoutedWidth; }
                layoutedHeight = panel.Height;
                if (minHeight < layoutedHeight) { minHeight = layoutedHeight; }

                panel.Fix();
                isFixed = true;
            }
        }

        /// <summary>
        /// Inserts a Subpanel at the current position.<br/>
        /// To insert Controls to the subpanel use the normal Insert...-methods.<br/>
        /// To end the Subpanel use EndSubpanel().<br/>
        /// </summary>
        /// <param name="name">name of the Subpanel</param>
        /// <param name="columnSpan">How many columns use the Control</param>
        /// <param name="columnCount">How many columns has the inner layout of the Subpanel</param>
        /// <returns>Returns the inserted Subpanel</returns>
        public Panel BeginSubpanel(string name, int columnSpan, int columnCount)
        {       
            if (columnCount <= 0) {
                throw new ArgumentOutOfRangeException("columnCount", "columnCount is <=0");
            }
            if (columnSpan <= 0) {
                throw new ArgumentOutOfRangeException("columnSpan", "columnSpan is <=0");
            }

            // The subpanel is a control of the current layout and at the same time a layout for
            // the following inserts.
            var newPanel = new LayoutPanelClass
            {
                ColumnCount = columnCount
            };
            LayoutDataClass layoutData = newPanel.GetLayoutData();
            // Columns beyond the first, e.g. columnSpan 3 gives an extension of 2.
            layoutData.ColumnExtension = columnSpan - 1;

            // An empty name leaves the subpanel unregistered, so Get cannot find it.
            AddControl(newPanel, name, "");
            // A subpanel always fills its cells in both directions.
            lastLayoutData.HorizontalFitted = true;
            lastLayoutData.VerticalFitted = true;
            // Moves the parent past the extra columns so its next control starts after the
            // subpanel.
            currentLayout.Skip(columnSpan - 1);  
            // All following inserts go into the subpanel until EndSubPanel.
            currentLayout = newPanel;

            return newPanel;
        }        

        /// <summary>
        /// Used for Covered Subpanels, but can generally be used instead of BeginSubpanel.
        /// Inserts a Subpanel at the current position. In the last column of the existing panel.<br/>
        /// To insert Controls to the subpanel use the normal Insert...-methods followed by EndSubpanel().
        /// </summary>
        /// <param name="name">name of the Subpanel</param>
        /// <param name="columnSpan">How many columns use the Control</param>
        /// <param name="columnCount">How many columns has the inner layout of the Subpanel</param>
        /// <returns>Returns the inserted Subpanel</returns>
        public Panel BeginCoveredSubpanel(string name, int columnSpan, int columnCount)
        {
            // The subpanel is inserted hidden, so a name is needed to show it later through
            // SetVisibility.
            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentException("A covered Subpanel needs a name", "name");
            }
            Panel retPanel = BeginSubpanel(name, columnSpan, columnCount);
            // lastControl is the subpanel just added; AddControl had made it visible.
            lastControl.Visible = false;
            // currentLayout is now the subpanel, so its Parent is the layout it was added to.
            if (currentLayout.Parent is LayoutPanelClass parent) { 
                parent.RestorePositionsBeforeAdd();
            }
            return retPanel;
        }

        /// <summary>
        /// Ends a Subpanel. <br/>
        /// Only Controls inside the Subpanel will need their own position data. The Control of the parent panel which represents the Subpanel needs its own position data like a normal Control.
        /// </summary>
        public void EndSubPanel()
        {            
            // Each call must match one BeginSubpanel. At top level the page panel's parent is not
            // a LayoutPanelClass, so currentLayout would become null and later inserts would fail.
            LayoutPanelClass layoutPanel = currentLayout;
            currentLayout = layoutPanel.Parent as LayoutPanelClass;            
        }   

        /// <summary>
        /// Sets the horizontal width of a Control in columns.
        /// </summary>
        /// <param name="columns">Width of Control in columns</param>
        public void Span(int columns)
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            
            // One column means no extension, e.g. Span(3) gives an extension of 2 and skips 2
            // columns. Call it right after the insert, before the next one.
            int colext = columns - 1;
            currentLayout.Skip(colext);
            lastLayoutData.ColumnExtension = colext;
        }

        /// <summary>
        /// Expands the width of a Control to fit the whole columns (If there is space)
        /// </summary>
        public void Fit()
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            
            lastLayoutData.HorizontalFitted = true;
        }

        /// <summary>
        /// Anchor a Control to its horizontal width plus adds Fit. <br/>
        /// Use this e.g. for textboxes.
        /// </summary>
        public void Anchor()
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            lastLayoutData.HorizontalAnchored = true;
            lastLayoutData.HorizontalFitted = true;
            // Marks every enclosing layout up to the page panel, so the resizing reaches the page
            // edge.
            for (var panel = currentLayout; panel != null; panel = panel.Parent as LayoutPanelClass) {
                panel.GetLayoutData().HorizontalAnchored = true;
            }
        }

        /// <summary>
        /// Anchor a Control to its vertical width plus adds Fit Vertical. <br/>
        /// Use this e.g. for multiline textboxes or listboxes.
        /// </summary>
        public void AnchorVertical()
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }

            lastLayoutData.VerticalFitted = true;
            lastLayoutData.VerticalAnchored = true;
            // Same chain as Anchor, for the vertical direction.
            for (var panel = currentLayout; panel != null; panel = panel.Parent as LayoutPanelClass) {
                panel.GetLayoutData().VerticalAnchored = true;                
            }
        }

        /// <summary>
        /// Stretches a Control to the right border of the page.
        /// Must also anchor e.g. with Anchor().
        /// </summary>
        public void Stretch()
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            // The control's own column plus the remaining ones, e.g. 2 remaining columns give a
            // span of 3.
            Span(currentLayout.RemainingColumns + 1);
            Anchor();
        }

        /// <summary>
        /// Sets the width group of a Control.
        /// </summary>
        /// <param name="groupName">Name of the width group</param>      
        /// <remarks>
        /// With width groups you can force an equal width for the Controls of each width group.<br/>
        /// If no width group is set the Controls are treated as they were in the default group.
        /// </remarks>
        public void SetWidthGroup(string groupName)
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }            
            // Controls with the same group name are given equal widths when the page is fixed.
            lastLayoutData.WidthGroup = groupName;
        }

        /// <summary>
        /// Create a space between rows.
        /// </summary>
        public void NextRow()
        {
            currentLayout.NextRow();
        }

        /// <summary>
        /// Skips a number of columns at the current line.
        /// </summary>
        /// <param name="columns">Number of columns to skip</param>
        public void Skip(int columns)
        {
            currentLayout.Skip(columns);
        }

        /// <summary>
        /// Add and configure a Control to the page at the current layout position.
        /// </summary>
        /// <param name="control">Control to be added</param>
        /// <param name="name">Name of the control</param>
        /// <param name="text">Text of the Control</param>
        public void AddControl(Control control, string name, string text)
        {
            // Added to the layout before name and text are set; covered subpanels are hidden again
            // by the caller.
            currentLayout.AddControl(control);
            control.Visible = true;
            control.Name = name;
            control.Text = text;
            lastControl = control;
            lastLayoutData = control.GetLayoutData();
            // Names must be unique within the page; Dictionary.Add throws on a duplicate.
            if (!string.IsNullOrEmpty(name)) {
                subControls.Add(name, control);
            }
        }

        /// <summary>
        /// Returns a Control by his name
        /// </summary>
        /// <typeparam name="T">Type of the control</typeparam>
        /// <param name="name">Name of the control</param>
        /// <returns>Resolved control</returns>
        public T? Get<T>(string name) where T : Control
        {
            // An unknown name or a control of another type gives null; a null name throws from the
            // dictionary.
            if (!subControls.TryGetValue(name, out var control)) {
                control = null;
            }
            return control as T;
        }

        /// <summary>
        /// Inserts a picture box. <br />
        /// Use Get()-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the picture box</param>
        /// <param name="width">Width of the picture box</param>
        /// <param name="height">Height of the picture box</param>
        /// <returns>Inserted PictureBox</returns>
        public PictureBox InsertPictureBox(string name, int width, int height)
        {
            var pictureBox = new PictureBox();
            AddControl(pictureBox, name, text);
            pictureBox.Size = new Size(width, height);

            return pictureBox;
        }       

        /// <summary>
        /// Inserts a label.<br />
        /// Use Get()-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of label</param>
        /// <param name="text">Containing text</param>
        /// <returns>Inserted label</returns>
        public Label InsertLabel(string name, string text)
        {
            var label = new Label();
            AddControl(label, name, text);
            // Sized after the text is set, so the text fits exactly.
            label.Size = label.PreferredSize;
            return label;
        }

        /// <summary>
        /// Inserts a Headline Label. This makes the font bold. <br />
        /// Use Get()-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the label</param>
        /// <param name="text">Text of the label</param>
        /// <returns>Inserted label</returns>
        public Label InsertHeadLabel(string name, string text)
        {
            Label label = InsertLabel(name, text);
            var font = new Font(label.Font, FontStyle.Bold);
            label.Font = font;
            // Measured again because bold text is wider.
            label.Size = label.PreferredSize;
            return label;
        }
        
        /// <summary>
        /// Inserts a Caption Label with a fixed width.  <br />
        /// The label will have tha same height and alignment of textboxes in this page.<br />
        /// Use Get()-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the label</param>        
        /// <param name="text">Text of the label</param>
        /// <param name="widthInChars">with of the label in number of characters</param>
        /// <returns>Inserted label</returns>        
        public Label InsertCaptionLabel(string name, string text, int widthInChars)
        {
            var label = InsertLabel(name, text);
            label.Height = textBoxHeight;
            label.TextAlign = ContentAlignment.MiddleLeft;
            // E.g. 10 characters at 7 pixels give 70 pixels.
            label.Width = widthInChars * charWidth;            
            return label;
        }

        /// <summary>
        /// Inserts a Caption Label with an adjustable width.  <br />
        /// The label will have tha same height and alignment of textboxes in this page.<br />
        /// Use Get()-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the label</param>        
        /// <param name="text">Text of the label</param>
        /// <returns>Inserted label</returns>        
        public Label InsertCaptionLabel(string name, string text)
        {
            var label = InsertLabel(name, text);
            label.Height = textBoxHeight;
            label.TextAlign = ContentAlignment.MiddleLeft;
            return label;
        }

        /// <summary>
        /// Inserts a Linklabel.  <br />
        /// The label will have tha same height and alignment of textboxes in this page.<br />
        /// Use Get()-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the linklabel</param>        
        /// <param name="text">Text of the label</param>        
        /// <returns>Inserted LinkLabel</returns>
        public LinkLabel InsertLinkLabel(string name, string text)
        {
            var linkLabel = new LinkLabel();
            AddControl(linkLabel, name, text);
            // Width from the text; the height is then set to match text boxes.
            linkLabel.Size = linkLabel.PreferredSize;         
            linkLabel.Height = textBoxHeight;                               
            linkLabel.TextAlign = ContentAlignment.MiddleLeft;
            return linkLabel;
        }

        /// <summary>
        /// Inserts a Divider line for visual grouping.<br />
        /// Use Get()-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the divider</param>
        /// <param name="widthInChars">Width of the divider in chars - can be changed by span</param>
        /// <returns>Inserted divider</returns>
        public DividerClass InsertDivider(string name, int widthInChars)
        {
            var divider = new DividerClass
            {
                BackColor = SystemColors.ControlDark,
                Width = widthInChars * charWidth
            };
            AddControl(divider, name, "");
            return divider;
        }

        /// <summary>
        /// Inserts a Divider line for visual grouping with a stretched width.<br />
        /// This divider has no name so it cannot be refered by Get() methode.
        /// </summary>        
        /// <returns>Inserted divider</returns>
        public DividerClass InsertStretchedDivider()
        {
            // Starting width only; Stretch makes it reach the right border.
            var divider = new DividerClass
            {
                BackColor = SystemColors.ControlDark,
                Width = 10
            };
            // Unnamed, so it cannot be reached by Get.
            AddControl(divider, "", "");
            Stretch();
            return divider;
        }

        /// <summary>
        /// Inserts a LED.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the led</param>
        /// <param name="onState">State of the led (on/off)</param>
        /// <param name="ledColor">Color of the led</param>
        /// <returns>Inserted LED</returns>
        public LedClass InsertLed(string name, bool onState, LedColorEnum ledColor)
        {
            // Square with the height of a text box as its side.
            var led = new LedClass
            {
                ForeColor = ledColor.GetColor(),
                On = onState,
                Width = textBoxHeight,
                Height = textBoxHeight
            };
            AddControl(led, name, "");
            return led;
        }

        /// <summary>
        /// Inserts a Button with a variable width.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the button</param>
        /// <param name="text">Caption of the button</param>
        /// <returns>Inserted button</returns>
        public Button InsertButton(string name, string text)
        {
            var button = new Button();
            AddControl(button, name, text);            
            button.Width = 10;          
            button.AutoSize = true; // Mono measures the caption only for auto-sized buttons
            button.Size = button.PreferredSize;
            // AutoSize is turned off again so the layout can set the width later.
            button.AutoSize = false;
            return button;
        }

        /// <summary>
        /// Inserts a Button with a fixed width.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the button</param>
        /// <param name="text">Caption of the button</param>
        /// <param name="widthInChars">Width of the button in chars</param>
        /// <returns>New button</returns>
        public Button InsertButton(string name, string text, int widthInChars)
        {
            var button = new Button();
            AddControl(button, name, text);
            button.Width = widthInChars * charWidth;            
            return button;
        }

        /// <summary>
        /// Inserts a one-line textbox.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the textbox</param>
        /// <param name="text">Content of the textbox</param>
        /// <param name="widthInChars">Width of the textbox in chars</param>
        /// <returns>Inserted textbox</returns>
        public TextBox InsertTextBox(string name, string text, int widthInChars)
        {
            return InsertTextBox(name, text, widthInChars, false);
        }

        /// <summary>
        /// Inserts a NumericUpdownBox.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the NumericUpDownTextBox</param>
        /// <param name="text">Value of the NumericUpDown</param>
        /// <returns>Inserted NumericUpDownBox</returns>
        public NumericUpDown InsertNumericUpDownBox(string name, string text)
        {
            var numUpDown = new NumericUpDown();
            AddControl(numUpDown, name, text);
            return numUpDown;
        }

        /// <summary>
        /// Inserts a TrackBar.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the TrackBar</param>
        /// <param name="minimum">Minimum of the TrackBar</param>
        /// <param name="maximum">Maximum of the TrackBar</param>
        /// <param name="value">Current value of the TrackBar</param>
        /// <returns>Inserted TrackBar</returns>
        public TrackBar InsertTrackBar(string name, int minimum, int maximum, int value)
        {
            var trackBar = new TrackBar();
            AddControl(trackBar, name, "");
            trackBar.Minimum = minimum;
            trackBar.Maximum = maximum; 
            trackBar.Value = value; 
            return trackBar;
        }

        /// <summary>
        /// Inserts a one-line textbox that also allows readonly. <br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the textbox</param>
        /// <param name="text">Content of the textbox</param>
        /// <param name="widthInChars">Width of the textbox in chracters</param>
        /// <param name="readOnly">True for readonly</param>
        /// <returns>Inserted TextBox</returns>
        public TextBox InsertTextBox(string name, string text, int widthInChars, bool readOnly)
        {
            var textBox = new TextBox();
            AddControl(textBox, name, text);            
            textBox.Width = widthInChars * charWidth;           
            // Keeps the initial text unselected.
            textBox.SelectionLength = 0;
            textBox.ReadOnly = readOnly;
            return textBox;
        }

        /// <summary>
        /// Inserts a HtmlPanel that is a htmlrenderer which implemented in System.Windows.Forms.Panel.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the HtmlPanel</param>
        /// <param name="text">HTML to be displayed</param>
        /// <param name="widthInChars">Width of the HtmlPanel in chracters</param>
        /// <param name="lineCount">Height of the HtmlPanel in displayed lines</param>
        /// <returns>Inserted HtmlPanel</returns>
        public HtmlRenderer.Forms.HtmlPanel
            InsertHtmlPanel(string name, string text, int widthInChars, int lineCount)
        {
            var htmlPanel = new HtmlRenderer.Forms.HtmlPanel();
            AddControl(htmlPanel, name, text);
            htmlPanel.Width = widthInChars * charWidth;            
            // One extra line for margins: 5 lines at 7 pixels per character give (5 + 1) * 7 * 2 =
            // 84 pixels.
            htmlPanel.Height = (lineCount + 1) * charWidth * 2;
            htmlPanel.AutoScroll = true;
            // No built-in style sheet, so only styles in the given HTML apply.
            htmlPanel.BaseStylesheet = null;
            return htmlPanel;
        }

        /// <summary>
        /// Inserts a one-line textbox that is read only.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the textbox</param>
        /// <param name="text">Content of the textbox</param>
        /// <param name="widthInChars">Width of the textbox in chars</param>
        /// <returns>Inserted textbox</returns>
        public TextBox InsertReadOnlyTextBox(string name, string text, int widthInChars)
        {
            return InsertTextBox(name, text, widthInChars, true);
        }

        /// <summary>
        /// Inserts a one-line textbox in password style.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the textbox</param>
        /// <param name="text">Content of the textbox</param>
        /// <param name="widthInChars">Width of the textbox in chars</param>
        /// <returns>Inserted textbox</returns>
        public TextBox InsertPasswordTextBox(string name, string text, int widthInChars)
        {
            var textBox = InsertTextBox(name, text, widthInChars);            
            textBox.UseSystemPasswordChar = true;
            return textBox;
        }

        /// <summary>
        /// Inserts a multiline textbox.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the textbox</param>
        /// <param name="text">Content of the textbox</param>
        /// <param name="widthInChars">Width of the textbox in chars</param>
        /// <param name="lineCount">Height of the textbox in line</param>
        /// <returns>Inserted textbox</returns>
        public TextBox InsertMultilineTextBox(string name, string text, int widthInChars, int lineCount)
        {
            return InsertMultilineTextBox(name, text, widthInChars, lineCount, false);
        }

        /// <summary>
        /// Inserts a multiline textbox.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the textbox</param>
        /// <param name="text">Content of the textbox</param>
        /// <param name="widthInChars">Width of the textbox in chars</param>
        /// <param name="lineCount">Height of the textbox in line</param>
        /// <param name="readOnly">True for readonly</param>
        /// <returns>Inserted textbox</returns>
        public TextBox InsertMultilineTextBox(string name, string text, int widthInChars, int lineCount, bool readOnly)
        {
            var textBox = InsertTextBox(name, text, widthInChars);
            textBox.Multiline = true;
            // Same height rule as the HTML panel, e.g. 3 lines at 7 pixels give 56 pixels.
            textBox.Height = (lineCount + 1) * charWidth * 2;
            textBox.AcceptsReturn = true;
            textBox.ScrollBars = ScrollBars.Vertical;
            // Set here because the three-argument InsertTextBox always inserts an editable box.
            textBox.ReadOnly = readOnly;
            return textBox;
        }

        /// <summary>
        /// Inserts a multiline textbox that is read only.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the textbox</param>
        /// <param name="text">Content of the textbox</param>
        /// <param name="widthInChars">Width of the textbox in chars</param>
        /// <param name="lineCount">Height of the textbox in line</param>
        /// <returns>Inserted textbox</returns>
        public TextBox InsertReadOnlyMultilineTextBox(string name, string text, int widthInChars, int lineCount)
        {
            return InsertMultilineTextBox(name, text, widthInChars, lineCount, true);
        }

        /// <summary>
        /// Inserts a CheckBox.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the checkbox</param>
        /// <param name="text">Text of the checkbox</param>
        /// <param name="isChecked">displayed state of the checkbox</param>
        /// <returns>Inserted CheckBox</returns>
        public CheckBox InsertCheckBox(string name, string text, bool isChecked)
        {
            var checkBox = new CheckBox();
            AddControl(checkBox, name, text);
            checkBox.Width = checkBox.PreferredSize.Width;
            checkBox.Height = textBoxHeight;
            checkBox.Checked = isChecked;
            checkBox.TextAlign = ContentAlignment.MiddleLeft;
            checkBox.CheckAlign = ContentAlignment.MiddleLeft;
            return checkBox;
        }

        /// <summary>
        /// Inserts a RadioButton.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the RadioButton</param>
        /// <param name="text">Text of the RadioButton</param>
        /// <param name="isChecked">Displayed state of the RadioButton</param>
        /// <returns>Inserted RadioButton</returns>
        public RadioButton InsertRadioButton(string name, string text, bool isChecked)
        {
            var radioButton = new RadioButton();
            AddControl(radioButton, name, text);
            radioButton.Width = radioButton.PreferredSize.Width;
            radioButton.Height = textBoxHeight;
            radioButton.Checked = isChecked;
            return radioButton;
        }

        /// <summary>
        /// Inserts a combobox that can also be used as textbox.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the combobox</param>
        /// <param name="text">Text of the combobox</param>
        /// <param name="widthInChars">Width of the combobox in chars</param>
        /// <param name="items">Content of the combobox</param>
        /// <returns>Inserted ComboBox</returns>
        public ComboBox InsertComboBox(string name, string text, int widthInChars, IList<string>? items)
        {
            var comboBox = new ComboBox();
            AddControl(comboBox, name, text);
            if (items != null) {
                foreach (var item in items) {
                    comboBox.Items.Add(item);
                }
            }
            comboBox.Width = widthInChars * charWidth;
            // DropDown lets the user type text that is not in the list.
            comboBox.DropDownStyle = ComboBoxStyle.DropDown;
            // Set after the items are added so the given text is what shows.
            comboBox.Text = text;
            return comboBox;
        }

        /// <summary>
        /// Inserts a combobox that have to list in readonly mode.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <typeparam name="T">Type of the items</typeparam>
        /// <param name="name">Name of the combobox</param>
        /// <param name="index">Index of the item to be displayed at start up</param>
        /// <param name="widthInChars">With of the combobox in chars</param>
        /// <param name="items">items of the combobox</param>
        /// <returns>Inserted Combobox</returns>
        public ComboBox InsertComboListBox<T>(string name, int index, int widthInChars, IList<T>? items)
        {
            var comboBox = new ComboBox();
            AddControl(comboBox, name, text);
            if (items != null) {
                foreach (var item in items) {
                    comboBox.Items.Add(item);
                }
            }
            comboBox.Width = widthInChars * charWidth;
            // DropDownList allows only list items to be chosen.
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // index must be -1 or a valid item index, or ComboBox throws.
            comboBox.SelectedIndex = index;
            return comboBox;
        }

        /// <summary>
        /// Inserts a combobox in which you can select a color.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the combobox</param>
        /// <param name="color">Color which will be initially displayed</param>
        /// <param name="widthInChars">Width of the combobox in chars</param>
        /// <returns>Inserted ColorComboBox</returns>
        public ColorComboBox InsertColorComboBox(string name, uint color, int widthInChars)
        {
            var colorComboBox = new ColorComboBox();
            AddControl(colorComboBox, name, "");
            // The cast reinterprets the bits as ARGB, e.g. 0xFFFF0000 becomes -65536, opaque red.
            colorComboBox.SelectedColor = Color.FromArgb((int)color);
            colorComboBox.Width = widthInChars * charWidth;
            return colorComboBox;
        }

        /// <summary>
        /// Inserts a progressbar.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the progress bar</param>
        /// <param name="widthInChars">Width of the progress bar in chars</param>
        /// <returns>Inserted progress bar</returns>
        public ProgressBarClass InsertProgressBar(string name, int widthInChars)
        {
            var progressBar = new ProgressBarClass();
            AddControl(progressBar, name, "");
            progressBar.Width = widthInChars * charWidth;            
            progressBar.Height = textBoxHeight;
            return progressBar;
        }

        /// <summary>
        /// Inserts a LisBox.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <typeparam name="T">Type of the items</typeparam>
        /// <param name="name">Name of the LisBox</param>
        /// <param name="widthInChars">With of the list box in chars</param>
        /// <param name="lineCount">Height of the list box in lines</param>
        /// <param name="items">items in the list</param>
        /// <param name="useMultiselect">to true to enable multiselect</param>
        /// <returns>Inserted list box</returns>
        public ListBoxClass InsertListBox<T>(string name, int widthInChars, int lineCount, IList<T>? items, bool useMultiselect)
        {
            var listBoxClass = new ListBoxClass();
            AddControl(listBoxClass, name, "");
            if (items != null) {
                foreach (var item in items) {
                    listBoxClass.Items.Add(item);
                }
            }
            listBoxClass.SelectedIndex = -1;   // prevents IndexChanged event for transferring empty set pages           
            // Same height rule as multiline text boxes: (lineCount + 1) * charWidth * 2.
            listBoxClass.Size = new Size(widthInChars * charWidth, (lineCount + 1) * charWidth * 2);
            // Without this the list box would round its height to whole items.
            listBoxClass.IntegralHeight = false;
            if (useMultiselect) {
                listBoxClass.SelectionMode = SelectionMode.MultiExtended;
            } else {
                listBoxClass.SelectionMode = SelectionMode.One;
            }

            return listBoxClass;
        }

        /// <summary>
        /// Inserts an empty single-select LisBox.
        /// </summary>
        public ListBoxClass InsertListBox<T>(string name, int widthInChars, int lineCount)
        {
            return InsertListBox<T>(name, widthInChars, lineCount, null, false);
        }

        /// <summary>
        /// Inserts a single-select LisBox.
        /// </summary>
        public ListBoxClass InsertListBox<T>(string name, int widthInChars, int lineCount, IList<T>? items)
        {
            return InsertListBox(name, widthInChars, lineCount, items, false);
        }

        /// <summary>
        /// Inserts a ListView.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the ListView</param>
        /// <param name="widthInChars">With of the list box in chars</param>
        /// <param name="lineCount">Height of the ListView in lines</param>
        /// <returns>Inserted ListView</returns>
        public ListView InsertListView(string name, int widthInChars, int lineCount, bool useMultiselect)
        {
            var listView = new ListView();
            AddControl(listView, name, "");
            listView.Size = new Size(widthInChars * charWidth, (lineCount + 1) * charWidth * 2);
            listView.MultiSelect = useMultiselect;
            return listView;
        }

        /// <summary>
        /// Inserts a CheckedListBox.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <typeparam name="T">Type of the items</typeparam>
        /// <param name="name">Name of the CheckedListBox</param>
        /// <param name="widthInChars">With of the CheckedListBox in chars</param>
        /// <param name="lineCount">Height of the CheckedListBox in lines</param>        
        /// <param name="items">items to be displayed</param>
        /// <returns>Inserted CheckedListBox</returns>
        public CheckedListBox InsertCheckedListBox<T>(string name, int widthInChars, int lineCount, IList<T>? items)
        {
            var checkedListBox = new CheckedListBox();
            AddControl(checkedListBox, name, "");
            if (items != null) {
                foreach (var item in items) {
                    checkedListBox.Items.Add(item);
                }
            }
            checkedListBox.Size = new Size(widthInChars * charWidth, (lineCount + 1) * charWidth * 2);
            checkedListBox.IntegralHeight = false;
            checkedListBox.CheckOnClick = true;
            return checkedListBox;
        }

        /// <summary>
        /// Inserts a DataGridView.<br />
        /// Use Get-methode on name to get a reference.
        /// </summary>
        /// <param name="name">Name of the DataGridView</param>
        /// <param name="widthInChars">With of the DataGridView in chars</param>
        /// <param name="heightInRows">Height of the DataGridView in rows</param>
        /// <returns>Inserted DataGridView</returns>
        public DataGridView InsertDataGridView(string name, int widthInChars, int heightInRows)
        {
            var dataGridView = new DataGridView();
            AddControl(dataGridView, name, "");            
            dataGridView.Size = new Size(widthInChars * charWidth, (heightInRows + 1) * charWidth * 2);           
            return dataGridView;
        }

        /// <summary>
        /// Sets a format string for a ListControl. This will change the format of all items in the box.
        /// </summary>
        /// <param name="name">Name of the ListControl</param>
        /// <param name="format">Format string (like c# format strings)</param>
        public void SetListFormatString(string name, string format)
        {
            var listControl = Get<ListControl>(name);
            if (listControl == null) {
                throw new ArgumentException("Control not exists or has no ListFormatString-property", "name");
            }
            listControl.FormatString = format;
            // FormatString applies only when formatting is enabled.
            listControl.FormattingEnabled = true;
        }

        /// <summary>
        /// Sets the Autocompletion for a Textbox.
        /// </summary>
        /// <param name="name">Name of the textbox</param>
        /// <param name="items">Strings to be autocompleted by the textbox</param>
        /// <remarks>
        /// To disable autocompletion set items to null
        /// </remarks>
        public void SetAutoComplete(string name, IList<string>? items)
        {                        
            var textBox = Get<TextBox>(name);
            if (textBox == null) {
                throw new ArgumentException("Control not exists or has no AutoComplete-property", "name");
            }
            if (items != null) {
                textBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
                // The list is replaced, not extended.
                textBox.AutoCompleteCustomSource.Clear();
                foreach (var item in items) {
                    textBox.AutoCompleteCustomSource.Add(item);
                }
            } else {
                textBox.AutoCompleteMode = AutoCompleteMode.None;
                textBox.AutoCompleteSource = AutoCompleteSource.None;
            }
        }


        /// <summary>
        /// Sets the maximum number of characters the user can type or paste into the text box control.
        /// </summary>
        /// <param name="name">Name of the textbox</param>
        /// <param name="value">The maximum number of characters</param>        
        public void SetMaxInputLength(string name, int value)
        {
            var textBox = Get<TextBox>(name);
            if (textBox == null) {
                throw new ArgumentException("Control not exists or has no MaxInputLength-property", "name");
            }
            textBox.MaxLength = value;
        }

        /// <summary>
        /// Sets the minimum value of a NumerUpDown control. If Value is below minimum it will be adjusted.
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="value">Minmum value for the control</param>        
        public void SetMinimum(string name, int value)
        {
            var numericUpDown = Get<NumericUpDown>(name);
            if (numericUpDown == null) {
                throw new ArgumentException("Control not exists or has no MaxInputLength-property", "name");
            }            
            // The value converts to decimal; a current value below it is raised to it.
            numericUpDown.Minimum = value;
        }

        /// <summary>
        /// Sets the maximum value of a NumericUpDown control. If value is above maximum it will be adjusted. 
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="value">Maximum value for the control</param>        
        public void SetMaximum(string name, int value)
        {
            var numericUpDown = Get<NumericUpDown>(name);
            if (numericUpDown == null) {
                throw new ArgumentException("Control not exists or has no MaxInputLength-property", "name");
            }            
            numericUpDown.Maximum = value;
        }

        /// <summary>
        /// Sets the text of a control.
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="value">New of the control</param>
        public void SetText(string name, string value)
        {
            var control = Get<Control>(name);
            if (control == null) {
                throw new ArgumentException("Control not exists", "name");
            }
            control.Text = value;
        }

        /// <summary>
        /// Appends text to a TextBox.
        /// </summary>
        /// <param name="name">Name of the textbox</param>
        /// <param name="value">Text to append</param>
        public void AppendText(string name, string value)
        {
            var textBox = Get<TextBox>(name);
            if (textBox == null) {
                throw new ArgumentException("Control not exists", "name");
            }
            textBox.AppendText(value);
        }
        

        /// <summary>
        /// Gets the text of a control.
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <returns>Text of the control</returns>
        public string GetText(string name)
        {
            var control = Get<Control>(name);
            if (control == null) {
                throw new ArgumentException("Control not exists", "name");
            }
            return control.Text;
        }

        /// <summary>
        /// Sets the ON-State of a LED.
        /// </summary>
        /// <param name="name">Name of the led</param>
        /// <param name="value">ON-State of LED</param>        
        public void SetLedState(string name, bool value)
        {
            var led = Get<LedClass>(name);
            if (led == null) {
                throw new ArgumentException("Control not exists or has no LedState-property", "name");
            }
            led.On = value;
        }

        /// <summary>
        /// Sets the Color of a LED. This will not change the current ON/OFF-State.
        /// </summary>
        /// <param name="name">Name of the led</param>
        /// <param name="color">Color of the LED</param>        
        public void SetLedColor(string name, LedColorEnum color)
        {
            var led = Get<LedClass>(name);
            if (led == null) {
                throw new ArgumentException("Control not exists or has no LedState-property", "name");
            }
            led.ForeColor = color.GetColor();
        }

        /// <summary>
        /// Sets the Checked state of a checkbox or a radio button.
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="value">New Checked state of the control</param>
        public void SetChecked(string name, bool value)
        {
            // A check box is tried before a radio button.
            var checkBox = Get<CheckBox>(name);
            var radioButton = Get<RadioButton>(name);
            if (checkBox != null) {
                checkBox.Checked = value;
            } else if (radioButton != null) {
                radioButton.Checked = value;
            } else {
                throw new ArgumentException("Control not exists or has no checked-property", "name");
            }
        }

        /// <summary>
        /// Gets the Checked state of a checkbox or a radio button.
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <returns>Checked state of the control</returns>
        public bool GetChecked(string name)
        {
            var checkBox = Get<CheckBox>(name);
            var radioButton = Get<RadioButton>(name);
            if (checkBox != null) {
                return checkBox.Checked;
            }
            else if (radioButton != null) {
                return radioButton.Checked;
            }
            else {
                throw new ArgumentException("Control not exists or has no checked-property", "name");
            }
        }

        /// <summary>
        /// Gets the selected color of a ColorComboBox.
        /// </summary>
        /// <param name="name">Name of the ColorComboBox</param>
        /// <returns>Selected color of the ColorComboBox</returns>
        public Color GetSelectedColor(string name)
        {
            var colorComboBox = Get<ColorComboBox>(name);
            if (colorComboBox == null) {
                throw new ArgumentException("Control not exists or has no Color-property", "name");
            }
            return colorComboBox.SelectedColor;
        }

        /// <summary>
        /// Gets the selected color of a ColorComboBox as UInt32.
        /// </summary>
        /// <param name="name">Name of the ColorComboBox</param>
        /// <returns>Selected color of the ColorComboBox as UInt32</returns>
        public uint GetSelectedColorAsUint32(string name)
        {
            // Reverse of SetSelectedColorFromUint32: the ARGB bits are kept and only the sign
            // reading changes.
            return (uint)GetSelectedColor(name).ToArgb();
        }        

        /// <summary>
        /// Sets the Color of the ColorComboBox
        /// </summary>
        /// <param name="name">Name of the ColorComboBox</param>
        /// <param name="value">New color of the ColorComboBox</param>
        public void SetSelectedColor(string name, Color value)
        {                        
            var colorComboBox = Get<ColorComboBox>(name);
            if (colorComboBox == null) {
                throw new ArgumentException("Control not exists or has no Color-property", "name");
            }
            colorComboBox.SelectedColor = value;
        }

        /// <summary>
        /// Sets the Color of the ColorComboBox using an UInt32
        /// </summary>
        /// <param name="name">Name of the ColorComboBox</param>
        /// <param name="value">New color of the ColorComboBox</param>
        public void SetSelectedColorFromUint32(string name, uint value)
        {
            SetSelectedColor(name, Color.FromArgb((int)value));
        }

        /// <summary>
        /// Sets the items of a listbox or combobox.
        /// </summary>
        /// <typeparam name="T">Type of the ListControl</typeparam>
        /// <param name="name">Name of the ListControl</param>
        /// <param name="items">New list items</param>
        public void SetListItems<T>(string name, IList<T>? items)
        {
            var comboBox = Get<ComboBox>(name);
            var listBox = Get<ListBox>(name);
            if (comboBox != null) {                
                // The selected index is kept across the refill and moved to the last item when the
                // new list is shorter; an empty list gives -1.
                var index = comboBox.SelectedIndex;
                comboBox.Items.Clear();
                if (items != null) {
                    foreach (var item in items) {
                        comboBox.Items.Add(item);
                    }
                }
                if (index >= comboBox.Items.Count) { index = comboBox.Items.Count - 1; }
                comboBox.SelectedIndex = index;
            } else if (listBox != null) {
                var index = listBox.SelectedIndex;
                listBox.Items.Clear();
                if (items != null) {
                    foreach (var item in items) {
                        listBox.Items.Add(item);
                    }
                }
                if (index >= listBox.Items.Count) { index = listBox.Items.Count - 1; }
                listBox.SelectedIndex = index;
            } else {
                throw new ArgumentException("Control not exists or has no list-property", "name");
            }
        }

        /// <summary>
        /// Adds an item to a listbox or combobox.
        /// </summary>
        /// <typeparam name="T">Type of the ListControl</typeparam>
        /// <param name="name">Name of the ListControl</param>
        /// <param name="item">New list item</param>
        public void AddListItem<T>(string name, T item)
        {            
            var comboBox = Get<ComboBox>(name);
            var listBox = Get<ListBox>(name);
            if (comboBox != null) {                            
                comboBox.Items.Add(item);                
            } else if (listBox != null) {                
                listBox.Items.Add(item);                
            } else {
                throw new ArgumentException("Control not exists or has no list-property", "name");
            }
        }

        /// <summary>
        /// Removes all items of a listbox or combobox.
        /// </summary>
        /// <param name="name">Name of the ListControl</param>        
        public void RemoveAllListItems(string name)
        {
            var comboBox = Get<ComboBox>(name);
            var listBox = Get<ListBox>(name);
            // List boxes are tried before combo boxes.
            if (listBox != null) {                
                listBox.Items.Clear();
            }else if (comboBox != null) {
                comboBox.Items.Clear();
            } else {
                throw new ArgumentException("Control not exists or has no list-property", "name");
            }
        }


        /// <summary>
        /// Removes an items of a listbox or combobox.
        /// </summary>
        /// <typeparam name="T">Type of the ListControl</typeparam>        
        /// <param name="name">Name of the ListControl</param>
        /// <param name="item">Item to remove</param>
        public void RemoveListItem<T>(string name, T item)
        {
            var comboBox = Get<ComboBox>(name);
            var listBox = Get<ListBox>(name);            
            // Read before removal and restored through SetSelectedIndex, which clamps. The
            // selection keeps its position, not its item, e.g. with 5 items and index 4 selected,
            // removing any item leaves index 3 selected.
            var index = GetSelectedIndex(name);
            if (listBox != null) {
                listBox.Items.Remove(item);
            } else if (comboBox != null) {
                comboBox.Items.Remove(item);
            } else  {
                throw new ArgumentException("Control not exists or has no list-property", "name");
            }
            SetSelectedIndex(name, index);
        }

        /// <summary>
        /// Removes an items of a listbox or combobox.
        /// </summary>
        /// <param name="name">Name of the ListControl</param>
        /// <param name="index">Index of item to remove</param>
        public void RemoveListItemAt(string name, int index)
        {
            var comboBox = Get<ComboBox>(name);
            var listBox = Get<ListBox>(name);
            // Same position rule as RemoveListItem. An index out of range throws from the item
            // collection.
            var selectedIndex = GetSelectedIndex(name);
            if (listBox != null) {
                listBox.Items.RemoveAt(index);
            } else if (comboBox != null) {
                comboBox.Items.RemoveAt(index);
            } else {
                throw new ArgumentException("Control not exists or has no list-property", "name");
            }
            SetSelectedIndex(name, selectedIndex);
        }

        /// <summary>
        /// Gets all selected items of a listbox.
        /// </summary>
        /// <typeparam name="T">Type of the items</typeparam>
        /// <param name="name">Name of the ListBox</param>
        /// <returns>Selected items</returns>
        public List<T> GetSelectedItems<T>(string name)
        {
            var listBox = Get<ListBox>(name);
            if (listBox == null) {
                throw new ArgumentException("Control not exists or has no SelectedItems-property", "name");
            }
            int count = listBox.SelectedItems.Count;
            var items = new List<T>(count);
            for (int i = 0; i < count; i++) {                
                // Each item is cast to T; a wrong T throws InvalidCastException.
                items.Add((T)listBox.SelectedItems[i]!);
            }
            return items;
        }

        /// <summary>
        /// Gets the selected item of a listbox or combobox.
        /// </summary>
        /// <typeparam name="T">Type of the items</typeparam>
        /// <param name="name">Name of the ListControl</param>
        /// <returns>Selected item</returns>
        public T? GetSelectedItem<T>(string name)
        {
            T? item = default;
            var comboBox = Get<ComboBox>(name);
            var listBox = Get<ListBox>(name);
            object? tempItem = null;            
            if (listBox != null) {
                tempItem = listBox.SelectedItem;                
            } else if (comboBox != null) {
                tempItem = comboBox.SelectedItem;                
            } else {
                throw new ArgumentException("Control not exists or has no SelectedItem-property", "name");
            }
            // Nothing selected gives default(T).
            if (tempItem != null) {
                item = (T)tempItem;
            }
            return item;
        }

        /// <summary>
        /// Sets the selected item of a listbox or combobox.
        /// </summary>
        /// <typeparam name="T">Type of the items</typeparam>
        /// <param name="name">Name of the ListControl</param>
        /// <param name="item">item to select</param>
        public void SetSelectedItem<T>(string name, T item)
        {
            var comboBox = Get<ComboBox>(name);
            var listBox = Get<ListBox>(name);
            if (listBox != null) {
                listBox.SelectedItem = item;
            } else if (comboBox != null) {
                comboBox.SelectedItem = item;                
            } else {
                throw new ArgumentException("Control not exists or has no SelectedItem-property", "name");
            }
        }

        /// <summary>
        /// Gets the selected index of a listbox or combobox.
        /// </summary>
        /// <param name="name">Name of the ListControl</param>
        /// <returns>Selected index</returns>
        public int GetSelectedIndex(string name)
        {
            var comboBox = Get<ComboBox>(name);
            var listBox = Get<ListBox>(name);
            if (listBox != null) {
                return listBox.SelectedIndex;
            } else if (comboBox != null) {                
                return comboBox.SelectedIndex;
            } else {
                throw new ArgumentException("Control not exists or has no SelectedIndex-property", "name");
            }
        }

        /// <summary>
        /// Sets the selected index of a listbox or combobox.
        /// </summary>
        /// <param name="name">Name of the ListControl</param>
        /// <param name="index">Index to select</param>
        public void SetSelectedIndex(string name, int index)
        {
            var comboBox = Get<ComboBox>(name);
            var listBox = Get<ListBox>(name);
            if (listBox != null) {
                // Out-of-range values are clamped: above the last item selects the last one (or -1
                // when the list is empty), and any negative value clears the selection.
                if (index >= listBox.Items.Count) {
                    listBox.SelectedIndex = listBox.Items.Count - 1;
                } else if (index < 0) {
                    listBox.SelectedIndex = -1;
                } else {
                    listBox.SelectedIndex = index;
                }
            } else if (comboBox != null) {
                if (index >= comboBox.Items.Count) {
                    comboBox.SelectedIndex = comboBox.Items.Count - 1;
                } else if (index < 0) {
                    comboBox.SelectedIndex = -1;
                } else {
                    comboBox.SelectedIndex = index;
                }
            } else {
                throw new ArgumentException("Control not exists or has no SelectedIndex-property", "name");
            }
        }

        /// <summary>
        /// Changes the checked state of an item of a CheckedListBox.
        /// </summary>
        /// <param name="name">Name of the CheckedListBox</param>
        /// <param name="index">Index of the item</param>
        /// <param name="value">New checked state of item</param>
        public void SetItemChecked(string name, int index, bool value)
        {
            var checkedListBox = Get<CheckedListBox>(name);
            if (checkedListBox == null) {
                throw new ArgumentException("Control not exists or has no ItemChecked-property", "name");
            }
            checkedListBox.SetItemChecked(index, value);
        }

        /// <summary>
        /// Gets the checked state of an item of a CheckedListBox.
        /// </summary>
        /// <param name="name">Name of the CheckedListBox</param>
        /// <param name="index">Index of the item</param>
        /// <returns>Checked state of item</returns>
        public bool GetItemChecked(string name, int index)
        {
            var checkedListBox = Get<CheckedListBox>(name);
            if (checkedListBox == null) {
                throw new ArgumentException("Control not exists or has no ItemChecked-property", "name");
            }
            return checkedListBox.GetItemChecked(index);
        }

        /// <summary>
        /// Gets the checked items
        /// </summary>
        /// <typeparam name="T">Type of the items</typeparam>
        /// <param name="name">Name of the checkedlistbox</param>
        /// <returns>List of checked items</returns>
        public List<T> GetCheckedItems<T>(string name)
        {
            var checkedListBox = Get<CheckedListBox>(name);
            if (checkedListBox == null) {
                throw new ArgumentException("Control not exists or has no CheckedItems-property", "name");
            }
            int count = checkedListBox.CheckedItems.Count;
            var items = new List<T>(count);
            for (int i = 0; i < count; i++) {                
                items.Add((T)checkedListBox.CheckedItems[i]!);
            }
            return items;
        }

        /// <summary>
        /// Gets the control.
        /// </summary>
        /// <param name="name">Name of the control to be returned.</param>
        /// <returns>Control</returns>
        public Control GetControl(string name)
        {
            var control = Get<Control>(name);
            if (control == null) {
                throw new ArgumentException("Control not exists", "name");
            }
            return control;
        }

        /// <summary>
        /// Sets the progress value of a progressbar.
        /// </summary>
        /// <param name="name">Name of the progressbar</param>
        /// <param name="value">Progress value between 0 and 1</param>
        public void SetProgress(string name, double value)
        {
            var progressBar = Get<ProgressBarClass>(name);
            
            if (progressBar == null) {
                throw new ArgumentException("Control not exists or has no Progress-property", "name");
            }
            // Clamped to the range 0 to 1, e.g. 1.5 becomes 1.0 and -0.2 becomes 0.0.
            if (value > 1.0) { value = 1.0; }
            if (value < 0.0) { value = 0.0; }
            progressBar.Progress = value;
        }

        /// <summary>
        /// Redraws the requested control.
        /// </summary>
        /// <param name="name">Name of the control</param>
        public void Refresh(string name)
        {
            var control = Get<Control>(name);
            if (control == null) {
                throw new ArgumentException("Control not exists", "name");
            }
            var listBox = Get<ListBoxClass>(name);
            // ListBoxClass refreshes its items before the whole control is repainted.
            if (listBox != null) {
                listBox.InternalRefresh();
            }            
            control.Invalidate();
        }

        /// <summary>
        /// Enables/Disables the control.
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="isEnabled">True means enable, false means disable</param>
        public void SetEnabled(string name, bool isEnabled)
        {
            var control = Get<Control>(name);
            if (control == null) {
                throw new ArgumentException("Control not exists", "name");
            }
            control.Enabled = isEnabled;
        }

        /// <summary>
        /// Changes the visibility of th control. Invisible Controls will not be hit test visible.
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="isVisible">True means visible, false means invisible</param>
        public void SetVisibility(string name, bool isVisible)
        {
            var control = Get<Control>(name);
            if (control == null) {
                throw new ArgumentException("Control not exists", "name");
            }
            control.Visible = isVisible;
        }

        /// <summary>
        /// Sets the backgroundcolor of a control.
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="color">New backround color</param>
        public void SetBackgroundColor(string name, Color color)
        {
            var control = Get<Control>(name);
            if (control == null)
                throw new ArgumentException("Control not exists", "name");
            control.BackColor = color;
        }

        /// <summary>
        /// Sets the textalignment of a textbox
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="alignment">new alignment</param>
        public void SetTextAlignment(string name, HorizontalAlignment alignment)
        {
            var textBox = Get<TextBox>(name);
            if (textBox == null) {
                throw new ArgumentException("Control not exists or not support TextAlignment", "name");
            }
            textBox.TextAlign = alignment;
        }


        /// <summary>
        /// Sets an error for this control.
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="caption">Short caption of the error</param>
        /// <param name="message">Error message, null or empty string to reset error</param>
        public void SetError(string name, string caption, string message)
        {            
            var control = Get<Control>(name);
            if (control == null) {
                throw new ArgumentException("Control not exists", "name");
            }
            // One error provider for the whole page, created on first use.
            if (errorProvider == null) {
                errorProvider = new ErrorProvider
                {
                    BlinkStyle = ErrorBlinkStyle.NeverBlink
                };
            }
            // A null or empty message clears the error mark and the summary entry; the caption is
            // then ignored.
            if (string.IsNullOrEmpty(message)) {
                errorProvider.SetError(control, null);
                errorDictionary.Remove(name);
            } else {
                
                errorProvider.SetIconAlignment(control, ErrorIconAlignment.MiddleLeft);
                // Icon to the left of the control, moved 2 pixels toward it.
                errorProvider.SetIconPadding(control, -2);
                errorProvider.SetError(control, message);                
                if (string.IsNullOrEmpty(caption)) {
                    errorDictionary[name] = message;
                } else {
                    // E.g. caption "Name" and message "required" give "Name: required" in the
                    // summary.
                    errorDictionary[name] = caption + ": " + message;
                }
            }
        }

        /// <summary>
        /// Sets an error for this control.
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="caption">Short caption of the error</param>
        /// <param name="message">Error message</param>
        /// <param name="state">If true error will be set, if false error will be removed.</param>
        public void SetError(string name, string caption, string message, bool state)
        {
            if (state) {
                SetError(name, caption, message); 
            } else {
                // When state is false, caption and message are ignored.
                SetError(name, null, null);
            }
        }

        /// <summary>
        /// Clears the error on a control.
        /// </summary>
        /// <param name="name">Name of the control</param>
        public void ClearError(string name)
        {
            SetError(name, null, null);
        }

        /// <summary>
        /// Clears all errors of all controls inside a page.
        /// </summary>
        public void ClearAllErrors()
        {
            // Errors can only be set on named controls, so this reaches every control that can
            // have an error.
            foreach(var pair in subControls) {
                ClearError(pair.Key);
            }
        }        

        /// <summary>
        /// Checks if there is an error in this page.
        /// </summary>
        /// <returns>True if there are errors</returns>
        public bool HasError()
        {
            return errorDictionary.Count > 0;
        }        

        /// <summary>
        /// Comnbines the error messages of all subcontrols into one string.
        /// </summary>
        public string GetErrorMessages()
        {
            // One line per error, e.g. "• Name: required".
            var builder = new StringBuilder();
            foreach(var error in errorDictionary.Values) {
                builder.Append('•');
                builder.Append(' ');
                builder.AppendLine(error);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Sets a Tooltip for a control
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="text">Tooltip text, null or empty string to reset</param>
        public void SetTooltip(string name, string text)
        {
            var control = Get<Control>(name);
            if (control == null) {
                throw new ArgumentException("Control not exists", "name");
            }
            // One tooltip object shared by all controls of the page, created on first use.
            if (toolTip == null) {
                toolTip = new ToolTip
                {
                    UseFading = true,
                    ToolTipIcon = ToolTipIcon.None
                };
            }
            toolTip.SetToolTip(control, text);
        }

        /// <summary>
        /// One dispatcher per event kind for all controls: it finds the entries registered for the
        /// sender and passes the page as sender and the control name, empty for unnamed controls.
        /// </summary>
        private void OnClick(object? sender, EventArgs e)
        {
            if (clickEvents != null) {
                foreach (var entry in clickEvents) {
                    if (entry.Control == sender) {
                        entry.Handler(this, new PageEventArgs(entry.Control.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a Click-Event to the last inserted control
        /// </summary>
        /// <param name="handler">Method for handling the event</param>
        public void AddClickEvent(PageEventHandler handler)
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            lastControl.Click += OnClick;
            clickEvents ??= [];
            clickEvents.Add(new ControlEventEntryClass(lastControl, handler));            
        }

        private void OnDoubleClick(object? sender, EventArgs e)
        {
            if (doubleClickEvents != null) {
                foreach (var entry in doubleClickEvents) {
                    if (entry.Control == sender) {
                        entry.Handler(this, new PageEventArgs(entry.Control.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a DoubleClick-Event to the last inserted control
        /// </summary>
        /// <param name="handler">Method for handling the event</param>
        public void AddDoubleClickEvent(PageEventHandler handler)
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            lastControl.DoubleClick += OnDoubleClick;
            doubleClickEvents ??= [];
            doubleClickEvents.Add(new ControlEventEntryClass(lastControl, handler));       
        }

        private void OnCheckedChanged(object? sender, EventArgs e)
        {
            if (checkedChangedEvents != null) {
                foreach (var entry in checkedChangedEvents) {
                    if (entry.Control == sender) {
                        entry.Handler(this, new PageEventArgs(entry.Control.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a Checkedchanged-Event to the last inserted control
        /// </summary>
        /// <param name="handler">Method for handling the event</param>
        public void AddCheckedChangedEvent(PageEventHandler handler)
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            if (lastControl is CheckBox check) {
                check.CheckedChanged += OnCheckedChanged;
            } else if (lastControl is CheckedListBox checkedListBox) {
                // ItemCheck comes before the new state is stored: report the change once it is stored
                checkedListBox.ItemCheck += (s, a) => {
                    if (checkedListBox.IsHandleCreated) {
                        checkedListBox.BeginInvoke(new Action(() => OnCheckedChanged(checkedListBox, EventArgs.Empty)));
                    } else {
                        // Without a window handle there is nothing to defer to, so the handler
                        // runs at once.
                        OnCheckedChanged(checkedListBox, EventArgs.Empty);
                    }
                };
            } else if (lastControl is RadioButton radio) {
                radio.CheckedChanged += OnCheckedChanged;
            }            
            else {
                throw new NotSupportedException("Control has no CheckedChanged Event");
            }
            checkedChangedEvents ??= [];
            checkedChangedEvents.Add(new ControlEventEntryClass(lastControl, handler));            
        }

        private void OnValueChanged(object? sender, EventArgs e)
        {
            if (valueChangedEvents != null) {
                foreach (var entry in valueChangedEvents) {
                    if (entry.Control == sender) {
                        entry.Handler(this, new PageEventArgs(entry.Control.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a Valuechanged-Event to the last inserted control
        /// </summary>
        /// <param name="handler">Method for handling the event</param>
        public void AddValueChangedEvent(PageEventHandler handler)
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            if (lastControl is TrackBar trackBar) {
                trackBar.ValueChanged += OnValueChanged;
            } else {
                throw new NotSupportedException("Control has no ValueChanged Event");
            }
            valueChangedEvents ??= [];
            valueChangedEvents.Add(new ControlEventEntryClass(lastControl, handler));                        
        }

        private void OnIndexChanged(object? sender, EventArgs e)
        {
            if (indexChangedEvents != null) {
                foreach (var entry in indexChangedEvents) {
                    if (entry.Control == sender) {
                        entry.Handler(this, new PageEventArgs(entry.Control.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a IndexChanged-Event to the last inserted control
        /// </summary>
        /// <param name="handler">Method for handling the event</param>
        public void AddIndexChangedEvent(PageEventHandler handler)
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            if (lastControl is ComboBox combo) {
                combo.SelectedIndexChanged += OnIndexChanged;
            } else if (lastControl is ListBox list) {
                list.SelectedIndexChanged += OnIndexChanged;
            } else if (lastControl is CheckedListBox checkedList) {
                checkedList.SelectedIndexChanged += OnIndexChanged;
            }else {
                throw new NotSupportedException("Control has no IndexChanged Event");
            }
            indexChangedEvents ??= [];
            indexChangedEvents.Add(new ControlEventEntryClass(lastControl, handler));                       
        }

        private void OnSelcectionChanged(object? sender, EventArgs e)
        {
            if (selectionChangedEvents != null) {
                foreach (var entry in selectionChangedEvents) {
                    if (entry.Control == sender) {
                        entry.Handler(this, new PageEventArgs(entry.Control.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a SelectionChanged-Event to the last inserted control
        /// </summary>
        /// <param name="handler">Method for handling the event</param>
        public void AddSelectionChangedEvent(PageEventHandler handler)
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            // SelectedValueChanged is raised by every ListControl, so list boxes and combo boxes
            // both qualify.
            if (lastControl is ListControl list) {
                list.SelectedValueChanged += OnSelcectionChanged;
            } else {
                throw new NotSupportedException("Control has no SelectionChanged Event");
            }
            selectionChangedEvents ??= [];
            selectionChangedEvents.Add(new ControlEventEntryClass(lastControl, handler));
        }

        private void OnTextChanged(object? sender, EventArgs e)
        {
            if (textChangedEvents != null) {
                foreach (var entry in textChangedEvents) {
                    if (entry.Control == sender) {
                        entry.Handler(this, new PageEventArgs(entry.Control.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a TextChanged-Event to the last inserted control
        /// </summary>
        /// <param name="handler">Method for handling the event</param>
        public void AddTextChangedEvent(PageEventHandler handler)
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            if (lastControl is TextBox box) {
                box.TextChanged += OnTextChanged;
            } else if (lastControl is ComboBox combo) {
                combo.TextChanged += OnTextChanged;
            } else if (lastControl is NumericUpDown upDown) {
                upDown.TextChanged += OnTextChanged;
            } else {
                throw new NotSupportedException("Control has no TextChanged Event");
            }
            textChangedEvents ??= [];
            textChangedEvents.Add(new ControlEventEntryClass(lastControl, handler));
        }

        private void OnTextBoxLeave(object? sender, EventArgs e)
        {
            if (textBoxLeaveEvents != null) {
                foreach (var entry in textBoxLeaveEvents) {
                    if (entry.Control == sender) {
                        entry.Handler(this, new PageEventArgs(entry.Control.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a Leave-Event to the last inserted textbox
        /// </summary>
        /// <param name="handler">Method for handling the event</param>
        public void AddTextBoxLeaveEvent(PageEventHandler handler)
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            if (lastControl is TextBox box) {
                box.Leave += OnTextBoxLeave;
            }
            else {
                throw new NotSupportedException("Control has no TextChanged Event");
            }
            textBoxLeaveEvents ??= [];
            textBoxLeaveEvents.Add(new ControlEventEntryClass(lastControl, handler));
        }

        private void OnPaint(object? sender, PaintEventArgs e)
        {
            if (paintEvents != null) {
                foreach (var entry in paintEvents) {
                    if (entry.Control == sender) {
                        // The Graphics object belongs to the paint event and is valid only during
                        // the handler.
                        entry.Handler(this, new PagePaintEventArgs(entry.Control.Name, e.Graphics, entry.Control.Font, entry.Control.Size));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a Paint-Event to the last inserted control
        /// </summary>
        /// <param name="handler">Method for handling the event</param>
        public void AddPaintEvent(PagePaintEventHandler handler)
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            if (lastControl is PictureBox pictureBox) {
                pictureBox.Paint += OnPaint;
            } else {
                throw new NotSupportedException("Control has no Paint Event");
            }
            paintEvents ??= [];
            paintEvents.Add(new ControlPaintEventEntryClass(lastControl, handler));
        }

        private void OnResize(object? sender, EventArgs e)
        {
            if (resizeEvents != null) {
                foreach (var entry in resizeEvents) {
                    if (entry.Control == sender) {
                        entry.Handler(this, new PageEventArgs(entry.Control.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a Resize-Event to the last inserted control
        /// </summary>
        /// <param name="handler">Method for handling the event</param>
        public void AddResizeEvent(PageEventHandler handler)
        {
            if (lastControl == null) {
                throw new InvalidOperationException("No Control inserted");
            }
            lastControl.Resize += OnResize;            
            resizeEvents ??= [];
            resizeEvents.Add(new ControlEventEntryClass(lastControl, handler));
        }

        /// <summary>
        /// Stores arbitrary data in the page.
        /// </summary>
        /// <typeparam name="T">Type of the data</typeparam>
        /// <param name="name">Name of the data</param>
        /// <param name="data">Data</param>
        public void SetHiddenData<T>(string name, T data)
        {
            // An existing value with the same name is replaced.
            hiddenDataDictionary[name] = data!;
        }

        /// <summary>
        /// Gets stored data of the page.
        /// </summary>
        /// <typeparam name="T">Type of the data</typeparam>
        /// <param name="name">Name of the data</param>
        /// <returns>Data</returns>
        public T GetHiddenData<T>(string name)
        {            
            // An unknown name throws KeyNotFoundException; a wrong T throws InvalidCastException.
            return (T)hiddenDataDictionary[name];
        }

        /// <summary>
        /// Get string representation of the page.
        /// </summary>
        /// <returns>Text of the page</returns>
        public override string ToString()
        {
            // The page box shows pages by their ToString, and measures its list width from it.
            return Text;
        }
        
        /// <summary>
        /// Links a control to a handler so the shared dispatcher can find the handlers for the
        /// sender.
        /// </summary>
        private class ControlEventEntryClass
        {
            public Control Control;
            public PageEventHandler Handler;

            public ControlEventEntryClass(Control control, PageEventHandler handler)
            {
                Control = control;
                Handler = handler;
            }
        }

        private class ControlPaintEventEntryClass
        {
            public Control Control;
            public PagePaintEventHandler Handler;

            public ControlPaintEventEntryClass(Control control, PagePaintEventHandler handler)
            {
                Control = control;
                Handler = handler;
            }
        }
    }
}
