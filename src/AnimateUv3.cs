/*
 * Scrolls the offset of the material's _uv3Tex texture each physics step, wrapping it at the
 * tiling read from the _BumpMap texture.
 */
using UnityEngine;

public class AnimateUv3 : MonoBehaviour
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
          _uv_tile = rend.material.GetTextureScale("_BumpMap");
    }

    void FixedUpdate()
    {
            // Advances by a fixed 0.01 per physics step rather than by elapsed time; with speed
            // 0.23 and tiling 1, the offset wraps after about 435 steps.
            _timer += 0.01f;
            float x = ((_timer * _speedX) % (_Clamp * _uv_tile.x));
            float y = ((_timer * _speedY) % (_Clamp * _uv_tile.y));


            rend.material.SetTextureOffset("_uv3Tex", new Vector2(x, y));
    }
}
