/*
 * Event data holding the page that a page box event refers to.
 */
using System;

namespace MelriNo.Forms
{
   public class PageBoxEventArgs : EventArgs
   {
      public PageBoxEventArgs(PageClass page)
      {
         this.page = page;
      }

      public PageClass Page
      {
         get { return page; }
      }

      private PageClass page;
   }
}
