/*
 * A managed dialog for choosing a whole number within a range, with a combo box that picks the
 * step size and a NumericUpDown that holds the value. Edits normally reach subscribers at once
 * through upDownValueChange. Typing a digit, comma or period switches to a manual mode: the box
 * turns yellow and the value is sent only when OK is clicked, after which immediate sending
 * resumes. The step size also moves typed values down to a multiple of it.
 */
using MelriNo.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MelriNo.Forms
  {
  public class UpDownDialogClass : ManagedDialogClass
    {
    // event
    public event PageEventHandler upDownValueChange;

    private PageClass page;
    private NumericUpDown numericUpDown;
    /// <summary>
    /// Upper bound of the value; a step size above it is rejected.
    /// </summary>
    private int uRange;
    private List<string> incrementList = new List<string>() { "1", "2", "5", "10", "20", "50", "100", "200", "500", "1000", "2000", "5000" };

    /// <summary>
    /// True while changes are sent at once; false between a typed digit or separator and the OK
    /// click.
    /// </summary>
    private bool autoTransmit = true;

    public UpDownDialogClass(string name, string caption, int currentValue, int lRange, int uRange)
      : base(name)
      {
      BaseDialog.Header.Caption = caption;
      this.uRange = uRange;

      page = new PageClass("UpDownPage", "", 6);


      #region step size

      page.InsertCaptionLabel("", Texts.UpDownBoxStepSize);
      page.InsertComboBox("IncrementComboListBox", "1", 10, incrementList);
      page.AddTextChangedEvent(new PageEventHandler(IncrementComboListBoxTextChangeEvent));

      #endregion
      #region data

      // caption
      page.InsertCaptionLabel("", Texts.UpDownBoxValue);
      // box
      numericUpDown = new NumericUpDown();
      page.AddControl(numericUpDown, "NumericUpDownBox", "1");
      numericUpDown.KeyPress += new KeyPressEventHandler(KeyPressEvent);
      numericUpDown.Minimum = lRange;
      numericUpDown.Maximum = uRange;
      numericUpDown.Value = currentValue;
      page.AddTextChangedEvent(new PageEventHandler(TextChangeEvent));

      #endregion
      #region button ok

      page.InsertButton("OkButton", Texts.ButtonOk);
      page.SetEnabled("OkButton", false);
      page.AddClickEvent(new PageEventHandler(ButtonClickEvent));

      #endregion
      
      BaseDialog.PageBox.Add(page);
      BaseDialog.TopMost = true;
      }



    #region overridden

    protected virtual void OnUpDownValueChange()
      {
      if (upDownValueChange != null)
        {
        // The argument's Name carries the value box's current text, not a control name.
        PageEventArgs args = new PageEventArgs(page.GetText("NumericUpDownBox"));
        upDownValueChange(page, args);
        }
      }

    #endregion
    #region EventHandler

    private void ButtonClickEvent(PageClass sender, PageEventArgs e)
      {
      OnUpDownValueChange();
      page.SetBackgroundColor("NumericUpDownBox", Color.White);
      page.SetEnabled("OkButton", false);
      autoTransmit = true;
      }
    private void TextChangeEvent(PageClass sender, PageEventArgs e)
      {
      int temp = 0;
      if (!ParseExtensions.TryParseInt32(page.GetText(e.Name), out temp))
        {
        page.SetError(e.Name, "", Texts.ErrorInvalidEntry);
        }
      else
        {
        page.SetError(e.Name, "", "");
        }
      // Moves the value to a multiple of the step, toward zero, then clamps it to the range; e.g.
      // with step 5, 23 becomes 20 and −23 becomes −20. A step of 0 turns this off.
      if (numericUpDown.Increment != 0 && (temp % numericUpDown.Increment) != 0)
        {
        numericUpDown.Value = Math.Min(numericUpDown.Maximum, Math.Max(numericUpDown.Minimum, temp - (temp % (int)numericUpDown.Increment)));
        }
      if (autoTransmit)
        {
        OnUpDownValueChange();
        page.SetBackgroundColor("NumericUpDownBox", Color.White);
        }
      }
    private void KeyPressEvent(object sender, KeyPressEventArgs e)
      {
      // Only digits and separators switch to manual mode; other keys leave immediate sending on.
      if ((e.KeyChar >= '0' && e.KeyChar <= '9') || e.KeyChar == ',' || e.KeyChar == '.')
        {
        autoTransmit = false;
        page.SetEnabled("OkButton", true);
        page.SetBackgroundColor("NumericUpDownBox", Color.Yellow);
        }
      }
    private void IncrementComboListBoxTextChangeEvent(PageClass sender, PageEventArgs e)
      {
      int temp = 1;
      ResultClass res = true;
      // A negative index means the text was typed. Empty text selects the first entry instead,
      // which leaves the step at 1 in this call.
      if (page.GetSelectedIndex(e.Name) < 0)
        {
        string tempEntry = page.GetText(e.Name);
        if (tempEntry == "")
          {
          page.SetSelectedIndex(e.Name, 0);
          }
        else
          {
          res &= ParseExtensions.TryParseInt32(tempEntry, out temp);
          }
        }
      else
        {
        temp = ParseExtensions.ParseInt32(incrementList[page.GetSelectedIndex(e.Name)]);
        }
      // A step above the upper bound sets Increment to 0, which turns off the rounding of typed
      // values. A negative or unparsable step only shows an error and keeps the old Increment. A
      // step of 0 is accepted.
      if (temp > uRange)
        {
        page.SetError(e.Name, "", Texts.ErrorValueGreaterMax);
        numericUpDown.Increment = 0;
        }
      else if (!res || temp < 0)
        {
        page.SetError(e.Name, "", Texts.ErrorInvalidEntry);
        }
      else
        {
        page.SetError(e.Name, "", "");
        numericUpDown.Increment = temp;
        }
      }

    #endregion
    }
  }
