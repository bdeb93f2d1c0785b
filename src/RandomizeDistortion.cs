/*
 * Drives two global shader floats, distortionAmountX and distortionAmountY, toward new random
 * targets at a fixed interval. It also switches the global DISTORTION_ON and DISTORTION_OFF
 * keywords as the component is enabled and disabled. Update counts time; once the interval has
 * passed and no transition is running, it picks targets within the limits. It then starts a
 * coroutine that blends the globals over several physics steps.
 */
using System.Collections;
using UnityEngine;

public class RandomizeDistortion : MonoBehaviour {

    [SerializeField]
    private float _ChangeDistiortionDirectionInterval = 5f;
    [SerializeField]
    private float _ChangeDistiortionTime = 1f;
    [SerializeField]
    private Vector2 _HorizontalDistortionLimits = new Vector2(-3.2f, 3.2f);
    [SerializeField]
    private Vector2 _VerticalDistortionLimits = new Vector2(-0.85f, 0.67f);
    private float _timer = 0;
    private float _HorisontalDistortionTarget;
    private float _VerticalDistortionTarget;
    private bool _TransitionFinished = true;

    void Start() {
    }

    void Update() {
        _timer += Time.deltaTime;
        // The timer keeps counting during a transition, but a new one waits for
        // _TransitionFinished, so transitions never overlap.
        if (_timer >= _ChangeDistiortionDirectionInterval && _TransitionFinished)
        {
            _HorisontalDistortionTarget = Random.Range(_HorizontalDistortionLimits.x, _HorizontalDistortionLimits.y);
            _VerticalDistortionTarget = Random.Range(_VerticalDistortionLimits.x, _VerticalDistortionLimits.y);
            StartCoroutine(ChangeDistortion(_ChangeDistiortionTime));
            _timer = 0;
        }
    }

    private IEnumerator ChangeDistortion(float time = 1f)
    {
        _TransitionFinished = false;
        // Number of physics steps in the blend: 1 second at a fixedDeltaTime of 0.02 gives 50.
        float TimesOfAStep = time / Time.fixedDeltaTime;
        float _HorisontalDistortionCurrent = Shader.GetGlobalFloat("distortionAmountX");
        float _VerticalDistortionCurrent = Shader.GetGlobalFloat("distortionAmountY");

        for (int i = 0; i < TimesOfAStep; i++)
        {
            // In that example the fraction runs from 0 up to 49/50 = 0.98, and the next blend
            // starts from whatever value the global holds then.
            var lerpPosition = i * Time.fixedDeltaTime / time;
            Shader.SetGlobalFloat("distortionAmountX", Mathf.Lerp(_HorisontalDistortionCurrent, _HorisontalDistortionTarget, lerpPosition));
            Shader.SetGlobalFloat("distortionAmountY", Mathf.Lerp(_VerticalDistortionCurrent, _VerticalDistortionTarget, lerpPosition));
            yield return new WaitForFixedUpdate();
        }
        _TransitionFinished = true;
    }

    private void OnEnable()
    {
        Shader.DisableKeyword("DISTORTION_OFF");
        Shader.EnableKeyword("DISTORTION_ON");
    }

    private void OnDisable()
    {
        Shader.DisableKeyword("DISTORTION_ON");
        Shader.EnableKeyword("DISTORTION_OFF");
        // Reset so that a blend stopped part way does not block future ones once the component
        // runs again.
        _TransitionFinished = true;
    }
}
