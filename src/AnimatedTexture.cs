/*
 * Cycles a texture array onto the renderer's shared material at a fixed rate, wrapping back to the
 * first frame.
 */
using UnityEngine;

public class AnimatedTexture : MonoBehaviour {

	public Texture2D[] frames;
	public float fps = 30;
	int frameIndex;
	MeshRenderer rendererMy;

	void Start () {
		this.rendererMy = GetComponent<MeshRenderer>();
		this.NextFrame();
		// The period is 1/fps seconds: fps 30 gives about 0.033 s.
		this.InvokeRepeating("NextFrame", 1 / this.fps, 1 / this.fps);
	}

	void NextFrame () {
		this.rendererMy.sharedMaterial.SetTexture("_MainTex", this.frames[this.frameIndex]);
		this.frameIndex = (this.frameIndex + 1) % this.frames.Length;
	}
}
