using UnityEngine;

public class VideoCopyTexture : MonoBehaviour 
{
	//USE VIDEO PLAYER Texture Copy 
	public MediaPlayerCtrl m_srcVideo;
	
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		
		if (m_srcVideo != null)
		{
			if (m_srcVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PAUSED ||
			    m_srcVideo.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING)
			{
				if (m_srcVideo.GetVideoTexture() != null)
				{			
					// Reading material makes a per-renderer copy. The texture is reassigned only
					// when the player hands out a different object.
					if (transform.GetComponent<MeshRenderer>().material.mainTexture != m_srcVideo.GetVideoTexture())
					{
						transform.GetComponent<MeshRenderer>().material.mainTexture = m_srcVideo.GetVideoTexture();
					}
				}
			}
		}	
	}
}
