using MelriNo;
using MelriNo.Forms;
using System;


namespace MelriNo.Dranerel.Device.Sections.Forms
{
  /// <summary>
  /// Adapter that can generate controls equal to dranerel sections. 
  /// </summary>
  public class AdapterClass
  {
    SectionClass section;
    PageClass page;
    /// <summary>
    /// Number of link labels still to be placed in the subpanel opened by the last divider. It is a
    /// field, so it carries over between elements and between calls.
    /// </summary>
    int horizontalControlCount;


    public AdapterClass(SectionClass section, PageClass page)
    {
      this.section = section;
      this.page = page;
    }


    /// <summary>
    /// Insert screen protocol controls into dialog
    /// </summary>
    /// <param name="linkEventHandler">Click handler for link controls</param>
    public void InsertControlsIntoDialog(PageEventHandler linkEventHandler)
    {
      // Elements are inserted in section order, so that order sets the layout and decides which
      // link labels follow a divider into its subpanel.
      int controlCount = section.GetElementCount();

      for (int i = 0; i < controlCount; i++)
      {
        // get current element
        ElementClass element = section.GetElement(i);

        // insert element into dialog
        InsertControlIntoDialog(element, linkEventHandler);
      }
    }



    public void InsertGroupControlsIntoDialog()
    {
      // Same as InsertControlsIntoDialog, but skips elements marked HiddenInGroup and passes no
      // link click handler.
      int controlCount = section.GetElementCount();

      for (int i = 0; i < controlCount; i++)
      {
        // get current element
        ElementClass element = section.GetElement(i);

        // check if element should be hidden in group
        if (!element.HiddenInGroup)
        {
          // insert element into dialog
          InsertControlIntoDialog(element, null);
        }
      }
    }



    /// <summary>
    /// Set tooltip of element control if element has a hint
    /// </summary>
    /// <param name="element">element of control</param>
    void SetTooltip(ElementClass element)
    {
      // A null or empty hint sets no tooltip.
      if (!string.IsNullOrEmpty(element.Hint))
      {
        // The tooltip is keyed by element.Id, so it is set only after the control with that Id has
        // been inserted.
        page.SetTooltip(element.Id, element.Hint);
      }
    }



    /// <summary>
    /// Insert control into dialog - handle no entry element type
    /// </summary>
    /// <param name="element">element to display</param>
    void InsertControlIntoDialog(ElementClass element, MelriNo.Forms.PageEventHandler linkEventHandler)
    {
      // check if element is visible
      if (!element.Hidden)
      {
        // verify if its a link control
        if (element is LinkElementClass)
        {
          page.InsertLinkLabel(element.Id, element.Caption);

          // linkEventHandler is null when called from InsertGroupControlsIntoDialog.
          page.AddClickEvent(linkEventHandler);

          SetTooltip(element);

          // check if labels should be inserted in a horizontal line or only on control line
          if (horizontalControlCount > 0)
          {
            // Example: a divider with AdditionalInfo 3 opens a subpanel, and the next three links
            // count it down 3→2→1→0. The subpanel is closed after the third.
            --horizontalControlCount;

            // end subpanel only if it was opened
            if (horizontalControlCount == 0)
            {
              page.EndSubPanel();
            }
          }
          else
          {
            // end label in stretch
            page.Span(2);
            // A link that is not in a divider's subpanel takes its own line across both columns.
            page.Fit();
          }
        }
        // verify if its a number or date time control
        else if (element is NumberElementClass ||
          element is DateTimeElementClass)
        {
          // insert label and text box into dialog
          page.InsertCaptionLabel(element.Id + "_caption", element.Caption);

          if (element.ReadOnly)
          {
            page.InsertReadOnlyTextBox(element.Id, element.Data, 32);
          }
          else
          {
            page.InsertTextBox(element.Id, element.Data, 32);
          }

          page.Fit();

          SetTooltip(element);
        }
        // verify if its a label control
        else if (element is LabelElementClass)
        {
          // check if head label is required
          if (element.AdditionalInfo > 0)
          {
            // An AdditionalInfo above zero selects a head label instead of a plain label.
            page.InsertHeadLabel(element.Id, element.Caption);
          }
          else
          {
            page.InsertLabel(element.Id, element.Caption);
          }

          page.Span(2);
          page.Fit();

          SetTooltip(element);

        }
        // verify if its a divider control
        else if (element is DividerElementClass)
        {
          // insert divider line
          page.InsertDivider("", 16);
          page.Stretch();

          SetTooltip(element);

          // control was not required to have a label - i.e. start a subpanel to possibly
          // put more than one label above a control
          horizontalControlCount = element.AdditionalInfo;

          // start a subpanel here only if we actually need it
          if (horizontalControlCount > 0)
          {
            // The third argument is the number of link labels that will be placed in this
            // subpanel.
            page.BeginSubpanel("", 2, horizontalControlCount);
          }
        }
        // verify if its a checkbox control
        else if (element is CheckBoxElementClass)
        {
          // insert label and text box into dialog
          page.InsertCaptionLabel(element.Id + "_caption", element.Caption);

          if (element.ReadOnly)
          {
            // A read-only checkbox is shown as its print text in a text box, not as a disabled
            // checkbox.
            page.InsertReadOnlyTextBox(element.Id, element.GetPrintData(), 32);
          }
          else
          {
            // insert checkbox control
            page.InsertCheckBox(element.Id, "", element.Data.ParseBoolean());
          }
          page.Fit();

          SetTooltip(element);

        }
        // verify if its a string control
        else if (element is StringElementClass)
        {
          // insert label and text box into dialog
          page.InsertCaptionLabel(element.Id + "_caption", element.Caption);

          // A read-only password always shows a fixed "***", never its data or length.
          if (element.ReadOnly)
          {
            // only display stars for password, otherwise display real values
            if (element is PasswordElementClass)
              page.InsertReadOnlyTextBox(element.Id, "***", 32);
            else
              page.InsertReadOnlyTextBox(element.Id, element.Data, 32);
          }
          else
          {
            // insert TextBox control
            // distinguish if we have a passworded text box
            if (element is PasswordElementClass)
            {
              page.InsertPasswordTextBox(element.Id, element.Data, 32);
            }
            else
            {
              page.InsertTextBox(element.Id, element.Data, 32);
            }
          }

          // additional info -1 == invisible, 0 == default string, else password
          page.SetVisibility(element.Id, ((StringElementClass)element).AdditionalInfo > 0);

          // The text box is visible only when AdditionalInfo is above zero. Zero and negative
          // values hide it.
          page.Fit();

          SetTooltip(element);
        }
        // verify if its a list control
        else if (element is ListElementClass)
        {
          // insert label and text box into dialog
          page.InsertCaptionLabel(element.Id + "_caption", element.Caption);

          // get additional info list item
          int listItem = Convert.ToInt32(element.Data);

          // check if control should be read only
          if (element.ReadOnly)
          {
            page.InsertReadOnlyTextBox(element.Id, element.GetPrintData(), 32);
          }
          else
          {
            // insert combo list control
            page.InsertComboListBox(element.Id, listItem, 32,
              (((ListElementClass)element)).VisibleItems);
          }

          page.Fit();

          SetTooltip(element);
        }
      }
    }


    /// <summary>
    /// Validate data of visible and writable controls and show errors
    /// </summary>
    public void ValidateDataFromDialog()
    {
      // read out screen value
      int controlCount = section.GetElementCount();

      // Keep this filter the same as the one in ReadDataFromDialog, so the controls that are
      // validated are the ones that are read.
      for (int i = 0; i < controlCount; i++)
      {
        ElementClass element = section.GetElement(i);

        // validate if this control is visible and not read only
        if (!element.Hidden && !element.ReadOnly &&
          !(element is NoDataElementClass) &&
          !(element is FlashElementClass))
        {
          ResultClass result;

          // check if element is a list control
          if (element is ListElementClass)
          {
            // A list is validated with its selected index as text, which is the same form
            // ReadDataFromDialog stores in Data.
            result = element.ValidateData(page.GetSelectedIndex(element.Id).ToString());
          }
          // check if element is a checkbox control
          else if (element is CheckBoxElementClass)
          {
            result = element.ValidateData(page.GetChecked(element.Id).Format());
          }
          // standard data validation required
          else
          {
            result = element.ValidateData(page.GetText(element.Id));
          }

          // display error message in text label otherwise clear label
          page.SetError(element.Id, element.Caption, result.ErrorMessage);
        }
      }
    }


    /// <summary>
    /// Read data of visible and writable controls into elements
    /// </summary>
    public void ReadDataFromDialog()
    {
      // read out screen value
      int controlCount = section.GetElementCount();

      for (int i = 0; i < controlCount; i++)
      {
        ElementClass element = section.GetElement(i);

        // prepare data to read when control is visible and not read only -
        // also discard elements NoDataElementClass and FlashElementClass
        // these elements have nothing meaningful to read
        if (!element.Hidden && !element.ReadOnly &&
            !(element is NoDataElementClass) &&
            !(element is FlashElementClass))
        {

          // check if element is a list control
          if (element is ListElementClass)
          {
            element.Data = page.GetSelectedIndex(element.Id).ToString();
          }
          // check if element is a checkbox control
          else if (element is CheckBoxElementClass)
          {
            // Stored as bool.ToString(), so "True" or "False". WriteDataToDialog reads it back
            // with ParseBoolean.
            element.Data = page.GetChecked(element.Id).ToString();
          }
          // standard data validation required
          else
          {
            element.Data = page.GetText(element.Id);
          }
        }
      }
    }



    /// <summary>
    /// Read-only elements are written too, unlike on read. Read-only lists and checkboxes were
    /// inserted as text boxes, so they get SetText.
    /// </summary>
    public void WriteDataToDialog()
    {
      // prepare screen for input with values
      int controlCount = section.GetElementCount();

      for (int i = 0; i < controlCount; i++)
      {
        ElementClass element = section.GetElement(i);

        // prepare data to write back to protocol
        if (!element.Hidden && !(element is NoDataElementClass) &&
          !(element is FlashElementClass))
        {
          if (element is ListElementClass)
          {
            // Convert.ToInt32 returns 0 for null and throws FormatException on non-numeric data.
            // In read-only mode the value must be a valid index into VisibleItems.
            int data = Convert.ToInt32(element.Data);

            if (element.ReadOnly)
            {
              page.SetText(element.Id,
                ((((ListElementClass)element).VisibleItems[data])).ToString());
            }
            else
            {
              page.SetSelectedIndex(element.Id, data);
            }
          }
          // check if element is a checkbox control
          else if (element is CheckBoxElementClass)
          {
            bool checkedState = element.Data.ParseBoolean();

            if (element.ReadOnly)
            {
              page.SetText(element.Id, checkedState.Format(Texts.NoYes));
            }
            else
            {
              page.SetChecked(element.Id, element.Data.ParseBoolean());
            }
          }
          // element is neither a list control nor a checkbox control - also handle unknown element types
          else
          {

            // display value
            page.SetText(element.Id, element.Data);
          }
        }
      }
    }


  }
}
