/*
 * Keeps a locked flag for a sub-menu. Lock and Unlock call the LockExt and UnlockExt hooks only
 * when the state actually changes, so repeated calls never run the subclass hooks twice.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

internal class SubMenuController : ExtendedBehaviour
{
    protected bool IsLocked { get; private set; }


    public SubMenuController()
    {
    }

    public void Lock()
    {
        if (!IsLocked)
        {
            IsLocked = true;
            LockExt();
        }
    }

    public void Unlock()
    {
        if (IsLocked)
        {
            IsLocked = false;
            UnlockExt();
        }
    }

    protected virtual void LockExt()
    {
    }

    protected virtual void UnlockExt()
    {
    }
}
