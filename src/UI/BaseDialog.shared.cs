/*
 * Base for dialogs whose Open and Close go through the shared dialog controller. Open opens the
 * controller's current panel, which need not be this dialog, and Close closes every dialog. The
 * virtual hooks do nothing unless overridden.
 */
using System;
using Managers;

namespace UI
{
  public abstract class BaseDialog : BaseUIElement
  {
    public void Open(bool animate = true)
    {
      AppManager.Instance.GUIManager.DialogController.CurrentPanel.OpenDialog(animate);
    }

    public void Close(bool animate = true, System.Action doneAnimating = null)
    {
      AppManager.Instance.GUIManager.DialogController.CloseAllDialogs(animate, doneAnimating);
    }

    public virtual void OnBeforeOpen ()
    {
      // implement if needed
    }

    public virtual void OnFullyOpened()
    {
      // implement if needed
    }

    public virtual void OnFullyClosed ()
    {
      // implement if needed
    }

    public override void InitializeFromAwake ()
    {
      // implement if needed
    }
  }
}
