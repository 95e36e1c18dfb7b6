/*
 * TreeNavigation pans Content by dragging and zooms it with the wheel between 0.24 and 1.5. After
 * each move it clamps the position so the scaled content can sit at most 90 units past the
 * viewport edges. Changed fires on centring, drag start and scroll. TalentHover turns pointer
 * enter and exit and selection changes into Entered and Exited callbacks, passing a screen
 * position on entry.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Warrior.Core;

namespace Warrior.Mod;

// Dragging pans and the wheel zooms with clamped bounds so an empty viewport cannot be lost.
public sealed class TreeNavigation:MonoBehaviour,IBeginDragHandler,IDragHandler,IEndDragHandler,IScrollHandler
{
    public RectTransform Content;public Action Changed;public bool Dragging{get;private set;}
    public float Zoom{get;private set;}=Minimum;public const float Minimum=.24f;
    public void Centre(){SetZoom(Minimum);Content.anchoredPosition=Vector2.zero;Changed?.Invoke();}
    /// <summary>
    /// The position is scaled by the zoom ratio, so going from 0.24 to 0.48 doubles the pan offset
    /// before it is clamped.
    /// </summary>
    public void SetZoom(float value){float previous=Zoom;Zoom=Mathf.Clamp(value,Minimum,1.5f);Content.localScale=Vector3.one*Zoom;Content.anchoredPosition*=Zoom/previous;Clamp();}
    /// <summary>
    /// The limit per axis is half the overflow of the scaled content over the view plus 90, never
    /// below zero. Content 2000 wide at zoom 0.5 in a 600 view gives (1000-600)/2+90 = 290.
    /// </summary>
    void Clamp(){var view=(RectTransform)transform;Vector2 limit=Vector2.Max(Vector2.zero,(Content.sizeDelta*Zoom-view.rect.size)/2+new Vector2(90,90));Vector2 p=Content.anchoredPosition;Content.anchoredPosition=new Vector2(Mathf.Clamp(p.x,-limit.x,limit.x),Mathf.Clamp(p.y,-limit.y,limit.y));}
    /// <summary>
    /// Clearing eligibleForClick keeps a drag from also clicking whatever is under the pointer.
    /// </summary>
    public void OnBeginDrag(PointerEventData data){Dragging=true;data.eligibleForClick=false;Changed?.Invoke();}
    /// <summary>
    /// The pointer delta is in screen pixels, so dividing by the canvas scale factor converts it to
    /// canvas units.
    /// </summary>
    public void OnDrag(PointerEventData data){data.eligibleForClick=false;Content.anchoredPosition+=data.delta/GetComponentInParent<Canvas>().scaleFactor;Clamp();}
    public void OnEndDrag(PointerEventData data){data.eligibleForClick=false;Dragging=false;}
    /// <summary>
    /// Each wheel notch multiplies or divides the zoom by 1.15, and SetZoom then clamps it.
    /// </summary>
    public void OnScroll(PointerEventData data){Changed?.Invoke();SetZoom(Zoom*Mathf.Pow(1.15f,data.scrollDelta.y));}
}
public sealed class TalentHover:MonoBehaviour,IPointerEnterHandler,IPointerExitHandler,ISelectHandler,IDeselectHandler
{
    public Action<Vector2> Entered;public Action Exited;
    public void OnPointerEnter(PointerEventData data)=>Entered?.Invoke(data.position);
    public void OnPointerExit(PointerEventData data)=>Exited?.Invoke();
    /// <summary>
    /// Selection has no pointer position, so the element's own screen point is used; with a null
    /// camera the world position is taken as already in screen space.
    /// </summary>
    public void OnSelect(BaseEventData data)=>Entered?.Invoke(RectTransformUtility.WorldToScreenPoint(null,transform.position));
    public void OnDeselect(BaseEventData data)=>Exited?.Invoke();
}
