/*
 * Exposes ListBox's protected RefreshItems so other code can make the list re-read its items.
 */
using System.Windows.Forms;

namespace MelriNo.Forms
  {
  public class ListBoxClass : ListBox
    {
    public void InternalRefresh()
      {
      RefreshItems();
      }
    }
  }
