using System;

namespace MelriNo.Forms
  {
  /// <summary>
  /// A <see cref="ManagedDialogClass"/> is a dialog that gets saved in the <see cref="DialogManager.Dialogs"/> list to adress it by the given dialog name (to open, close, send message... etc.) 
  /// </summary>
  public class ManagedDialogClass
    {
    #region constructors

    /// <summary>
    /// builds a <see cref="ManagedDialogClass"/> with the given parameters
    /// </summary>
    /// <param name="name">the name by which the dialog is managed</param>
    public ManagedDialogClass(string name)
      {
      // BaseDialog and Name are assigned before registration, so DialogManager receives a complete
      // instance.
      this.BaseDialog = new DialogClass();
      this.Name = name;

      // Only named dialogs are registered; with a null or empty name the dialog cannot be
      // addressed through DialogManager.
      if (!String.IsNullOrEmpty(name))
        {
        DialogManager.Add(this);
        }
      }
    #endregion
    #region properties

    /// <summary>
    /// gets the name of the dialog
    /// </summary>
    public string Name
      {
      get;
      private set;
      }
    /// <summary>
    /// gets the BaseDialog
    /// </summary>
    protected internal DialogClass BaseDialog
      {
      get;
      private set;
      }
    #endregion
    #region methods

    /// <summary>
    /// closes this <see cref="ManagedDialogClass"/>
    /// </summary>
    public virtual void Close()
      {
      // A modal form is ended with a Cancel result; a modeless one is simply closed.
      if (BaseDialog.Form.Modal)
        {
        BaseDialog.CloseModal(MessageResultEnum.Cancel);
        }
      else
        {
        BaseDialog.Close();
        }
      }
    /// <summary>
    /// shows this <see cref="ManagedDialogClass"/>
    /// </summary>
    public virtual void Show()
      {
      BaseDialog.Show();
      }
    #endregion
    }
  }
