/*
 * Drives a global shader distortion for the runner minigame. It periodically picks random
 * horizontal and vertical targets and moves the distortionAmountX and distortionAmountY globals
 * toward them in a coroutine. Update counts time and starts a transition once the interval has
 * passed and the previous transition is done; it resets the timer while RunnerController reports a
 * pause. OnEnable and OnDisable subscribe to that pause event and switch the DISTORTION_ON and
 * DISTORTION_OFF keywords.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRARITEC.DormeNo.Minigames.Runner;

public class RunnerDistortionController : MonoBehaviour {

    [SerializeField, Range(-0.01f, 0.01f)]
    float StartdistortX = 0f;
    [SerializeField, Range(-0.01f, 0.01f)]
    float StartdistortY = 0f;

    float _timer = 0f;

    float _HorisontalDistortionTarget;

    float _VerticalDistortionTarget;

    [SerializeField, Space]
    RunnerController _rc;

    bool _GameOnPause = false;

    [SerializeField]
    float _FirstChangeDistortionIn = 8.0f;

    [Header("Время смены дисторшна:"), Tooltip("Время складывается из времени ожидания начала смены + время самой смены дисторшны")]
    [Space, SerializeField]
    float _ChangeDistiortionDirectionInterval = 5.0f;
    /// <summary>
    /// Current wait before the next transition. It is _FirstChangeDistortionIn at Start, then
    /// interval plus transition time after each transition starts. For example, 5 + 1 = 6 seconds
    /// leaves 5 seconds between the end of one transition and the start of the next.
    /// </summary>
    float changeDistiortionDirectionInterval = 5.0f;

    [SerializeField]
    float _ChangeDistiortionTime = 1.0f;

    /// <summary>
    /// For limits and dead zones, Start takes absolute values. After that, x is the magnitude used
    /// for the negative side and y for the positive side.
    /// </summary>
    [Space, Header("Максимальный дисторшн по вертикальной и горизонтальным осям:"), SerializeField]
    Vector2 _HorizontalDistortionLimits = new Vector2(-0.02f, 0.02f);
    [SerializeField]
    Vector2 _VerticalDistortionLimits = new Vector2(-0.03f, 0.03f);

    [Space, Header("Мёртвая зона дисторшна:"), SerializeField]
    Vector2 _DeadzoneHorizontalDistortion = new Vector2(-0.005f, 0.005f);

    [SerializeField]
    Vector2 _DeadzoneVerticalDistortion = new Vector2(-0.005f, 0.005f);

    [Space, SerializeField, Range(0f,1f)]
    float _HorisontalLeftProbability = 0.5f;

    [SerializeField, Range(0f,1f)]
    float _VerticalUpProbability = 0.2f;

    /// <summary>
    /// False while a ChangeDistortion coroutine is running. Update starts a new one only when this
    /// is true.
    /// </summary>
    bool _TransitionFinished = true;

    void Start(){
        Shader.SetGlobalFloat("distortionAmountX", StartdistortX);
        Shader.SetGlobalFloat("distortionAmountY", StartdistortY);

        changeDistiortionDirectionInterval = _FirstChangeDistortionIn;

        _DeadzoneHorizontalDistortion = AbsVector2(_DeadzoneHorizontalDistortion);
        _DeadzoneVerticalDistortion = AbsVector2(_DeadzoneVerticalDistortion);
        _HorizontalDistortionLimits = AbsVector2(_HorizontalDistortionLimits);
        _VerticalDistortionLimits = AbsVector2(_VerticalDistortionLimits);

        // Caps each dead zone at its limit per axis so that Random.Range's lower bound never
        // exceeds its upper bound. For example, a dead zone of 0.005 with a limit of 0.02 stays
        // 0.005, while 0.05 would become 0.02.
        _DeadzoneHorizontalDistortion = ReturnMinimumByAxis(_DeadzoneHorizontalDistortion, _HorizontalDistortionLimits);
        _DeadzoneVerticalDistortion = ReturnMinimumByAxis(_DeadzoneVerticalDistortion, _VerticalDistortionLimits);

        print("deadzone x: " + _DeadzoneHorizontalDistortion.x + "   deadzone y: " + _DeadzoneHorizontalDistortion.y);
        print("limits X: " + _HorizontalDistortionLimits.x);
    }

    void Update () {

        if (!_GameOnPause)
        {
            _timer += Time.deltaTime;

            if (_timer >= changeDistiortionDirectionInterval && _TransitionFinished)
            {
                if (ReturnRandomBool(_HorisontalLeftProbability))
                {
                    // A true draw gives a positive target between the dead zone and the limit, and
                    // otherwise a negative one, between -0.02 and -0.005 with the defaults.
                    _HorisontalDistortionTarget = Random.Range(_DeadzoneHorizontalDistortion.y, _HorizontalDistortionLimits.y);
                }
                else
                {
                    _HorisontalDistortionTarget = Random.Range(_DeadzoneHorizontalDistortion.x, _HorizontalDistortionLimits.x) * -1;
                }
                print("Horisontal random: " + _HorisontalDistortionTarget);

                if (ReturnRandomBool(_VerticalUpProbability))
                {
                    _VerticalDistortionTarget = Random.Range(_DeadzoneVerticalDistortion.y, _VerticalDistortionLimits.y);
                }
                else
                {
                    _VerticalDistortionTarget = Random.Range(_DeadzoneVerticalDistortion.x, _VerticalDistortionLimits.x) * -1;
                }
                print("vertical random: " + _VerticalDistortionTarget);


                StartCoroutine(ChangeDistortion(_ChangeDistiortionTime));
                changeDistiortionDirectionInterval = _ChangeDistiortionDirectionInterval + _ChangeDistiortionTime;
                _timer = 0;
            }
        }
        else
        {
            // While paused, the timer stays at zero, so a full interval elapses after resuming
            // before a new transition starts.
            _timer = 0;
            _TransitionFinished = true;
            StopCoroutine(ChangeDistortion(_ChangeDistiortionTime));
        }
    }

    #region utils
    bool CheckIfEven(int number)
    {
        return number % 2 == 0 ? true : false;
    }

    Vector2 AbsVector2(Vector2 vector)
    {
        return new Vector2(Mathf.Abs(vector.x), Mathf.Abs(vector.y));
    }

    Vector2 ReturnMinimumByAxis(Vector2 vector, Vector2 another_vector)
    {
        return new Vector2(Mathf.Min(vector.x, another_vector.x), Mathf.Min(vector.y, another_vector.y));
    }

    bool ReturnRandomBool(float probability)
    {

        int min = 0;
        int max = 100;

        bool result = true;

        // Draws an integer from 0 to 99 and returns false when it exceeds probability times 100.
        // For example, probability 0.2 returns true for draws 0 to 20.
        if (Random.Range(min, max) > probability * 100f)
        {
            result = false;
        }

        return result;
    }
    #endregion

    void OnEnable()
    {
        _rc.IsPauseGame += SetPause;
        Shader.DisableKeyword("DISTORTION_OFF");
        Shader.EnableKeyword("DISTORTION_ON");
    }

    void OnDisable()
    {
        _rc.IsPauseGame -= SetPause;
        Shader.DisableKeyword("DISTORTION_ON");
        Shader.EnableKeyword("DISTORTION_OFF");
        
    }

    IEnumerator ChangeDistortion(float time = 1f)
    {
        _TransitionFinished = false;
        print("Starting to distort: " + _TransitionFinished);

        // Number of fixed-time steps in the transition. For example, time 1 with a fixedDeltaTime
        // of 0.02 gives 50 steps, each advancing the lerp fraction by 0.02.
        float TimesOfAStep = time / Time.fixedDeltaTime;

        // Starts from the globals' current values, so a new transition continues from wherever the
        // previous one ended or stopped.
        float _HorisontalDistortionCurrent = Shader.GetGlobalFloat("distortionAmountX");
     float _VerticalDistortionCurrent = Shader.GetGlobalFloat("distortionAmountY");

        for (int i = 0; i < TimesOfAStep; i++)
        {
            if (_GameOnPause)
            {
                // A pause abandons the transition midway and marks it finished, so Update can
                // start a fresh one later.
                _TransitionFinished = true;
                yield break;
            }
            float lerpPosition = i * Time.fixedDeltaTime / time;

            Shader.SetGlobalFloat("distortionAmountX", Mathf.Lerp(_HorisontalDistortionCurrent, _HorisontalDistortionTarget, lerpPosition));
            Shader.SetGlobalFloat("distortionAmountY", Mathf.Lerp(_VerticalDistortionCurrent, _VerticalDistortionTarget, lerpPosition));
            
            yield return new WaitForFixedUpdate();
        }
        _TransitionFinished = true;
    }

    void SetPause(bool isPause)
    {
        if (isPause)
        {
            print("it is pause now!");
            _GameOnPause = true;
        }
        else
        {
            print("heeeeloooooo it's not a pause");
            _GameOnPause = false;
        }
    }
}
