/*
 * Shows one of several pages at a time in a scrollable area, with an optional list box beside it
 * for choosing pages. The list box items hold the pages, and enumeration, indexing and name lookup
 * all read them. Fix lays everything out once pages are added, selects StartIndex, subscribes to
 * selection changes and resumes the layout suspended in the constructor; pages added afterwards
 * are sized and parented on the spot. A selection change first raises the cancelable
 * PageDeselecting event, which can revert the choice, and otherwise shows the chosen page and
 * raises PageSelected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace MelriNo.Forms
{
   /// <summary>
   /// Cancel starts false; a PageDeselecting handler sets it to keep the current page.
   /// </summary>
   public class PageBoxCancelEventArgs : PageBoxEventArgs
   {
      public PageBoxCancelEventArgs(PageClass page)
         : base(page)
      {
         cancel = false;
      }

      public bool Cancel
      {
         get { return cancel; }
         set { cancel = value; }
      }

      private bool cancel;
   }

   public class PageBoxClass
   {
      /// <summary>
      /// The outer panel's layout stays suspended until Fix. scrollBarSpacing is a vertical
      /// scrollbar's width plus 2, and it is reserved beside the page area and added to the list
      /// box width.
      /// </summary>
      internal PageBoxClass(DialogClass dialog)
      {
         this.dialog = dialog;
         panel = new Panel();
         panel.SuspendLayout();
         spacing = panel.Font.Height / 2 + 1;
         scrollBarSpacing = new VScrollBar().PreferredSize.Width + 2;
         controlPanel = new Panel();
         controlPanel.Parent = panel;
         controlPanel.AutoSize = false;
         controlPanel.AutoScroll = true;
         pageListBox = new ListBox();
         pageListBox.Parent = panel;
         // IntegralHeight is off so Fix can give the list box the exact height of the page area.
         pageListBox.IntegralHeight = false;
         pageListBox.HorizontalScrollbar = true;
      }

      public enum ListVisibilityEnum
      {
         Auto,
         Never,
         Always,
         /// <summary>
         /// Visible and None are aliases of Always and Never.
         /// </summary>
         Visible = Always,
         None = Never
      }

      public Panel Panel
      {
         get { return panel; }
      }
      
      public DialogClass Dialog
      {
         get { return dialog; }
      }

      public ListVisibilityEnum ListVisibility { get; set; }

      public event PageBoxCancelEventHandler PageDeselecting;
      /// <summary>
      /// Returns true when there is no handler or Cancel ends up false. All handlers share one args
      /// object, so the value left by the last handler decides.
      /// </summary>
      protected virtual bool OnPageDeselecting()
      {
         bool success = true;
         PageBoxCancelEventHandler handler = this.PageDeselecting;
         if (handler != null)
         {
            PageBoxCancelEventArgs e = new PageBoxCancelEventArgs(currentPage);
            handler(this, e);
            success = !e.Cancel;
         }
         return success;
      }

      public event PageBoxEventHandler PageSelected;
      protected virtual void OnPageSelected()
      {
         PageBoxEventHandler handler = this.PageSelected;
         if (handler != null)
         {
            PageBoxEventArgs e = new PageBoxEventArgs(currentPage);
            handler(this, e);
         }
      }

      public IEnumerable<PageClass> Pages()
      {
         for (int i = 0; i < pageListBox.Items.Count; ++i)
         {
            yield return pageListBox.Items[i] as PageClass;
         }
      }

      public PageClass this[int index]
      {
         get { return GetPage(index); }
      }

      public int PageCount
      {
         get { return pageListBox.Items.Count; }
      }

      private PageClass GetPage(int index)
      {
         return pageListBox.Items[index] as PageClass;
      }

      public PageClass this[string name]
      {
         get { return GetPage(name); }
      }

      /// <summary>
      /// Linear search returning the first page with that name, or null. A null or empty name
      /// throws, which also applies to the string indexer, Remove, Exists and Select.
      /// </summary>
      private PageClass GetPage(string name)
      {
         PageClass result = null;

         if (string.IsNullOrEmpty(name))
            throw new ArgumentException("name is null or empty", "name");
         foreach (PageClass page in Pages())
         {
            if (page.Name == name)
            {
               result = page;
               break;
            }
         }
         return result;
      }

      public PageClass CurrentPage
      {
         get { return currentPage; }
      }

      private void PrepareForAdd(PageClass page)
      {
         // Only named pages are checked, so several unnamed pages may coexist.
         if (!string.IsNullOrEmpty(page.Name) && GetPage(page.Name) != null)
            throw new ArgumentException("name already exists", "name");
         page.Box = this;
         page.Fix();
         // Before Fix, Fix itself sizes and parents the page panels. Afterwards, each new page is
         // hidden, given the page area's client size and anchored on all sides so it follows
         // resizing.
         if (isFixed)
         {
            controlPanel.VerticalScroll.Value = 0;
            controlPanel.HorizontalScroll.Value = 0;
            page.Panel.Visible = false;
            page.Panel.Size = controlPanel.ClientSize;
            page.Panel.Parent = controlPanel;
            page.Panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         }
      }

      /// <summary>
      /// Moves the 1 x 1 marker to the current page's minimum-size corner so the scroll range
      /// covers that page; the marker is created in Fix.
      /// </summary>
      internal void AdjustCurrentPage()
      {
         if (currentPage != null)
            rightBottomAnchor.Bounds = new Rectangle(currentPage.MinWidth - 1, currentPage.MinHeight - 1, 1, 1);
      }

      /// <summary>
      /// A value of zero or less lets FixPageListBox measure the item texts instead.
      /// </summary>
      public int ListBoxWidthInChars { get; set; }

      /// <summary>
      /// Start width in characters of half a font height each; Fix uses it only when it exceeds the
      /// minimum width.
      /// </summary>
      public int StartWidthInChars { get; set; }

      /// <summary>
      /// Start height in rows of two font heights each; Fix uses it only when it exceeds the
      /// minimum height.
      /// </summary>
      public int StartRowCount { get; set; }

      /// <summary>
      /// Fix selects this index when pages exist, so it must then be a valid index.
      /// </summary>
      public int StartIndex { get; set; }

      public void Add(PageClass page)
      {
         PrepareForAdd(page);
         pageListBox.Items.Add(page);
      }

      public void Insert(int index, PageClass page)
      {
         PrepareForAdd(page);
         pageListBox.Items.Insert(index, page);
      }

      /// <summary>
      /// Swaps in a page with the same name at the same list position. The new panel is visible
      /// only if the old page was current, and the old panel is detached.
      /// </summary>
      public void Replace(PageClass page)
      {
         if (string.IsNullOrEmpty(page.Name))
            throw new ArgumentException("Page has no name. Exchange without name not possible", "page");
         PageClass oldPage = GetPage(page.Name);
         if (oldPage == null)
            throw new ArgumentException("Page with same name not exists", "name");
         
         page.Box = this;
         page.Fix();
         controlPanel.VerticalScroll.Value = 0;
         controlPanel.HorizontalScroll.Value = 0;
         page.Panel.Visible = oldPage == currentPage;
         page.Panel.Size = controlPanel.ClientSize;
         oldPage.Panel.Parent = null;
         page.Panel.Parent = controlPanel;
         page.Panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         pageListBox.Items[pageListBox.Items.IndexOf(oldPage)] = page;
         if (oldPage == currentPage)
            currentPage = page;
      }

      internal void Fix()
      { 
         // All page panels receive the largest width and height among them, so switching pages
         // keeps the page area's size.
         int maxWidth = 0;
         int maxHeight = 0;
         foreach (PageClass page in Pages())
         {
            if (page.Panel.Width > maxWidth)
               maxWidth = page.Panel.Width;
            if (page.Panel.Height > maxHeight)
               maxHeight = page.Panel.Height;
         }
         controlPanel.Top = spacing;
         controlPanel.Left = spacing;
         controlPanel.Height = maxHeight;
         controlPanel.Width = maxWidth;

         foreach(PageClass page in Pages())
         {
            page.Panel.Width = maxWidth;
            page.Panel.Height = maxHeight;
            page.Panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            page.Panel.Parent = controlPanel;
         }
         // Reserves room for the vertical scrollbar beside the pages.
         controlPanel.Width += scrollBarSpacing;

         // Fallback marker corner when there are no pages; otherwise the first page's minimum size
         // is used, not that of the StartIndex page.
         Size StartSize = new Size(120, 80);

         if (pageListBox.Items.Count > 0)
         {
            StartSize = new Size(GetPage(0).MinWidth, GetPage(0).MinHeight);
         }

         rightBottomAnchor = new DividerClass();
         // 1 x 1 ending at the page's corner: Mono makes no control smaller, and a larger one widens the scroll range
         rightBottomAnchor.Bounds = new Rectangle(StartSize.Width - 1, StartSize.Height - 1, 1, 1);
         rightBottomAnchor.Parent = controlPanel;
         rightBottomAnchor.Visible = true;

         FixPageListBox();

         // Auto shows the list only when there is more than one page; Never and Always override
         // that.
         bool showList = pageListBox.Items.Count > 1;
         if (ListVisibility == PageBoxClass.ListVisibilityEnum.Never)
            showList = false;
         else
         {
            if (ListVisibility == PageBoxClass.ListVisibilityEnum.Always)
               showList = true;
         }

         if (showList)
         {
            controlPanel.Left = pageListBox.Left + pageListBox.Width + spacing;
            // The list and the page area both take the taller of the two heights, with a spacing
            // margin around them.
            maxHeight = Math.Max(pageListBox.Height, controlPanel.Height);
            pageListBox.Height = maxHeight;
            controlPanel.Height = maxHeight;
            panel.Height = maxHeight + 2 * spacing;
            panel.Width = controlPanel.Left + controlPanel.Width + spacing;
            pageListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            controlPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         }
         else
         {
            panel.Height = controlPanel.Height + 2 * spacing;
            panel.Width = controlPanel.Left + controlPanel.Width + spacing;
            controlPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pageListBox.Visible = false;
         }
         // The minimum size is capped by the current size; for example, with spacing 7 it is at
         // most 70 high and 140 wider than the page area's left edge.
         panel.MinimumSize = new Size(Math.Min(panel.Width, controlPanel.Left + 20 * spacing),
                                      Math.Min(panel.Height, 10 * spacing));
         int fontHeight = panel.Font.Height;
         // For example, StartRowCount 10 with a 13-pixel font gives 10 * 2 * 13 + 7 = 267; zero
         // leaves the computed height.
         maxHeight = StartRowCount * 2 * fontHeight + spacing;
         if (maxHeight > 0)
            if (maxHeight > panel.MinimumSize.Height)
               panel.Height = maxHeight;
         // For example, 80 characters with a 13-pixel font give 80 * 13 / 2 = 520; zero leaves the
         // computed width.
         maxWidth = StartWidthInChars * fontHeight / 2;
         if (maxWidth > 0)
            if (maxWidth > panel.MinimumSize.Width)
               panel.Width = maxWidth;
         panel.ResumeLayout();
         
         // From here on, PrepareForAdd sizes new pages at once and Select relies on the list box
         // event.
         isFixed = true;
      }

      private void FixPageListBox()
      {
         // The start page is selected before PageChanged is subscribed, so this initial selection
         // raises neither event.
         if (pageListBox.Items.Count > 0)
         {
            pageListBox.SelectedIndex = this.StartIndex;
            currentPage = GetPage(StartIndex);
            currentPage.Panel.Visible = true;
         }
         else
         {
            pageListBox.SelectedIndex = -1;
            currentPage = null;
         }
         pageListBox.SelectedIndexChanged += new EventHandler(PageChanged);
         pageListBox.Left = spacing;
         pageListBox.Top = spacing;
         int width;
         if (this.ListBoxWidthInChars > 0)
            width = ListBoxWidthInChars * (panel.Font.Height / 2 + 1);
         else
         {
            // A label's PreferredWidth measures each item's ToString text, and the widest one
            // wins.
            Label label = new Label();
            width = 0;
            for(int i = 0; i < pageListBox.Items.Count; ++i)
            {
               string text = pageListBox.Items[i].ToString();
               label.Text = text;
               if (label.PreferredWidth > width)
                  width = label.PreferredWidth;
            }
         }
         pageListBox.Width = width + scrollBarSpacing;
         // Uses the preferred height here; Fix may stretch it to the page area's height.
         pageListBox.Height = pageListBox.PreferredHeight;
      }

      /// <summary>
      /// Handles list selection changes once Fix has subscribed it. If no handler cancels, all
      /// pages are hidden and the selected one is shown, focused and marked as the scroll extent. A
      /// null selection collapses the marker to zero size.
      /// </summary>
      private void PageChanged(object sender, EventArgs e)
      {
         if (OnPageDeselecting())
         {
            foreach (PageClass page in Pages())
            {
               page.Panel.Visible = false;
            }
            currentPage = pageListBox.SelectedItem as PageClass;
            if (currentPage != null)
            {
               currentPage.Panel.Visible = true;
               currentPage.Panel.Focus();
               AdjustCurrentPage();
               OnPageSelected();
            }
            else
               rightBottomAnchor.Bounds = new Rectangle(0, 0, 0, 0);
         }
         else
         {
            // The handler is detached while the old selection is restored, so the revert does not
            // raise PageDeselecting again.
            pageListBox.SelectedIndexChanged -= new EventHandler(PageChanged);
            pageListBox.SelectedItem = currentPage;
            pageListBox.SelectedIndexChanged += new EventHandler(PageChanged);
         }
      }

      public void Remove(string name)
      {
         // Does nothing when no page has that name.
         PageClass page = GetPage(name);
         if (page != null)
         {
            controlPanel.Controls.Remove(page.Panel);
            pageListBox.Items.Remove(page);
         }
      }

      public bool Exists(string name)
      {
         return GetPage(name) != null;
      }

      public void Select(string name)
      {
         PageClass page = GetPage(name);
         if (page == null)
            throw new ArgumentException("Page not exists");

         // Before Fix the handler is not subscribed, so the field is set directly. Afterwards,
         // setting the list selection runs PageChanged, which a PageDeselecting handler can
         // cancel.
         if (!isFixed)
            currentPage = page;
         pageListBox.SelectedItem = page;
      }

      public bool HasError()
      {
         bool hasError = false;
         
         // Stops at the first page with an error.
         foreach (PageClass page in Pages())
         {
            if (page.HasError())
            {
               hasError = true;
               break;
            }
         }
         return hasError;
      }
      
      /// <summary>
      /// Selects the first page with errors and shows only that page's messages in a warning box;
      /// that selection goes through PageChanged and can be canceled. Throws
      /// InvalidOperationException when no page has an error, so check HasError first.
      /// </summary>
      public void ShowErrorMessages()
      {
         StringBuilder builder = new StringBuilder();
         builder.AppendLine(Texts.SummaryErrorMessageStart);
         builder.AppendLine();
         bool hasError = false;
         foreach (PageClass page in Pages())
         {
            if (page.HasError())
            {
               pageListBox.SelectedItem = page;
               builder.AppendLine(page.GetErrorMessages());
               hasError = true;
               break;
            }
         }
         if (!hasError)
            throw new InvalidOperationException("No error exists");
         
         builder.AppendLine();
         builder.AppendLine(Texts.SummaryErrorMessageEnd);

         StandardWindows.ShowMessage(MessageIconEnum.Warning, Texts.SummaryErrorMessageTitle, builder.ToString(), MessageButtonsEnum.OK);
      }

      /// <summary>
      /// Scrollable area that hosts the page panels and the scroll-extent marker.
      /// </summary>
      public Panel controlPanel;

      Panel panel;
      DialogClass dialog;
      /// <summary>
      /// Set at the end of Fix.
      /// </summary>
      bool isFixed;
      ListBox pageListBox;
      /// <summary>
      /// A 1 x 1 control whose position sets the scroll range of controlPanel.
      /// </summary>
      DividerClass rightBottomAnchor;
      PageClass currentPage;
      int spacing;
      int scrollBarSpacing;
   }
}
