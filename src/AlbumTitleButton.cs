/*
 * Turns a quick press on this object into a request for the album window to open the assigned
 * page. A press counts only if it is released within half a second and no snap-scroll drag starts
 * in between. Awake finds the scroll and subscribes to its drag start to cancel the press. Pointer
 * down arms the flag, a timer disarms it, and pointer up checks it.
 */
using System;
using DRARITEC.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using DRARITEC.DormeNo.View;
using DRARITEC.UI;
using DRARITEC.DormeNo.UI;

public class AlbumTitleButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private PageView _page;

    private bool _onClick;
    private SnapScroll _scroll;
    private AlbumWindow _album;

    private void Awake()
    {
        this._scroll = FindObjectOfType<SnapScroll>();
        this._scroll.StartDrag += this.ScrollStartDrag;
        this._album = FindObjectOfType<AlbumWindow>();
    }
        
    private void ScrollStartDrag()
    {
        this._onClick = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        this._onClick = true;
        // The timer subscription is tied to this game object, so it is disposed when the object is
        // destroyed.
        Observable.Timer(TimeSpan.FromSeconds(0.5))
                  .Subscribe(_ => this._onClick = false)
                  .AddTo(this.gameObject);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (this._onClick)
        {
            ActivateOpenPage();
        }
    }
        
    private void ActivateOpenPage()
    {
        this._album.OpenPage(this._page);
    }
}
