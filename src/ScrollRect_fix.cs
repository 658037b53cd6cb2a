/*
 * Subclasses ScrollRect, overriding LateUpdate and Rebuild only to call the base implementations
 * unchanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRect_fix : ScrollRect
{
    protected override void LateUpdate()
    {
        base.LateUpdate();
    }

    public override void Rebuild(CanvasUpdate executing)
    {
        base.Rebuild(executing);
    }

}
