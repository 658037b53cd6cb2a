/*
 * Joins message handling and update stepping, and adds ClearResources so a form can release what
 * it holds.
 */
using UnityEngine;

public interface IBaseForm : IMsgAble, IUpdateAble
{
    void ClearResources();
}
