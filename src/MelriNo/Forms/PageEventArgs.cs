/*
 * Event data holding a single string, set in the constructor and read-only through Name.
 */
using System;

namespace MelriNo.Forms
  {
  public class PageEventArgs : EventArgs
    {
    private string name;

    public PageEventArgs(string name)
      {
      this.name = name;
      }
    public string Name
      {
      get { return name; }
      }
    }
  }
