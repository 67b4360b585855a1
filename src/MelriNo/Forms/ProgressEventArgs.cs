using System;

namespace MelriNo.Forms
  {
  public class ProgressEventArgs : EventArgs
    {
    public ProgressEventArgs(bool abortRequested)
      {
      // AbortRequested is fixed at construction, while the other properties are left for the
      // handler to set.
      this.abortRequested = abortRequested;
      }
    /// <summary>
    /// gets or sets a <see cref="Double"/> that represents the progress
    /// </summary>
    public double ProgressValue
      {
      // Defaults to 0 and is not range-checked here.
      get;
      set;
      }
    /// <summary>
    /// gets or sets a <see cref="String"/> that represents the progress text
    /// </summary>
    public string ProgressText
      {
      get;
      set;
      }
    /// <summary>
    /// gets a <see cref="Boolean"/> that represents whether the abort was request
    /// </summary>
    public bool AbortRequested
      {
      get { return this.abortRequested; }
      }
    /// <summary>
    /// gets or sets a <see cref="Boolean"/> that represents whether the progress has finished
    /// </summary>
    public bool Finished
      {
      get;
      set;
      }
    private bool abortRequested;
    }
  }
