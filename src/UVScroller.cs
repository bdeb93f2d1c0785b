/*
 * Scrolls the material's main texture offset at a constant rate each physics step, wrapping it at
 * the texture's own tiling so the offset stays small.
 */
using UnityEngine;
public class UVScroller : MonoBehaviour
{
    private Renderer rend;

    [SerializeField]
    private float _speedY = 0.23f;
    [SerializeField]
    private float _speedX = 0f;
    private float _Opacity = 1;
    private float _Clamp = 1;
    private float _timer = 0;
    private Vector2 _uv_tile;

    void Start()
    {
        rend = GetComponent<Renderer>();
        _uv_tile = rend.material.GetTextureScale("_MainTex");
    }

    void FixedUpdate()
    {
            // Advances by a fixed 0.01 per step regardless of fixedDeltaTime, so scroll speed
            // follows the physics step rate.
            _timer += 0.01f;
            float x = ((_timer * _speedX) % (_Clamp * _uv_tile.x));
            float y = ((_timer * _speedY) % (_Clamp * _uv_tile.y));


            rend.material.SetTextureOffset("_MainTex", new Vector2(x, y));
    }
}
