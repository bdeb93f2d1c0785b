// Stand-in for Easy Movie Texture's MediaPlayerCtrl: shows nothing; a loaded clip goes READY -> PLAYING -> END over a fixed length of engine time.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    private const float ClipLength = 3f;

    public enum MEDIAPLAYER_STATE { NOT_READY, READY, PLAYING, PAUSED, STOPPED, END }

    private MEDIAPLAYER_STATE _state = MEDIAPLAYER_STATE.NOT_READY;
    private float _played;

    public MEDIAPLAYER_STATE GetCurrentState() => _state;

    /// <summary>
    /// Always null in this stub, whereas Easy Movie Texture returns the texture that the video is
    /// drawn into.
    /// </summary>
    public Texture2D GetVideoTexture() => null;

    public void Load(string strFileName)
    {
        Debug.Log("[MediaPlayerCtrl stand-in] Load " + strFileName);
        _played = 0f;
        _state = MEDIAPLAYER_STATE.READY;
    }

    public void Stop()
    {
        if (_state != MEDIAPLAYER_STATE.NOT_READY)
        {
            _state = MEDIAPLAYER_STATE.STOPPED;
        }
    }

    public void UnLoad() => _state = MEDIAPLAYER_STATE.NOT_READY;

    private void Update()
    {
        if (_state == MEDIAPLAYER_STATE.READY)
        {
            _state = MEDIAPLAYER_STATE.PLAYING;
        }
        else if (_state == MEDIAPLAYER_STATE.PLAYING)
        {
            _played += Time.deltaTime;
            if (_played >= ClipLength)
            {
                _state = MEDIAPLAYER_STATE.END;
            }
        }
    }
}
