// Stand-in for Easy Movie Texture's MediaPlayerFullScreenCtrl: holds the video object.
using UnityEngine;

public class MediaPlayerFullScreenCtrl : MonoBehaviour
{
    public GameObject m_objVideo;
}
