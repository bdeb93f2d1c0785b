using UnityEngine;

public class WaterController_Curve : MonoBehaviour {
    float timer = 0f;
    Renderer rend;

    [SerializeField] AnimationCurve _OffsetX;
    [SerializeField] AnimationCurve _OffsetY;
    [SerializeField] AnimationCurve _Opacity;
    float _timer;

    float _Clamp = 1;

    void Start ()
    {
        rend = GetComponent<Renderer>();
    }

    void FixedUpdate()
    {
        // The wrapped timer below is the one passed to the curves.
        _timer += 0.01f;
        if(_timer >= _Clamp)
        {
            _timer %= _Clamp;
        }

        // The curves are evaluated with the wrapped timer, which stays within the curve length.
        rend.material.SetFloat("_RippleOpacity", _Opacity.Evaluate(_timer));
        rend.material.SetTextureOffset("_BumpMap", new Vector2(_OffsetX.Evaluate(_timer), _OffsetY.Evaluate(_timer)));

        timer += Time.deltaTime;
    }

}
