/*
 * Scrolls the renderer's main texture offset each physics step, wrapping at the texture's tiling.
 * The scroll freezes while the linked RunnerController reports a pause through its IsPauseGame
 * event.
 */
using DRARITEC.DormeNo.Minigames.Runner;
using UnityEngine;

public class BackControllerSimple : MonoBehaviour {

    private Renderer rend;

    [Space]
    [SerializeField]
    private RunnerController _rc;
    [SerializeField]
    private float _speedY = 0.23f;
    [SerializeField]
    private float _speedX = 0f;
    private float _Opacity = 1;
    private float _Clamp = 1;

    private bool _GameOnPause;
    private float _timer = 0;
    private Vector2 _uv_tile;

    void Start()
    {
        rend = GetComponent<Renderer>();
        _uv_tile = rend.material.GetTextureScale("_MainTex");
    }


    void FixedUpdate()
    {
        if (!_GameOnPause)
        {
            // The timer is held during a pause, so scrolling resumes from the same offset.
            _timer += 0.01f;
            float x = ((_timer * _speedX) % (_Clamp * _uv_tile.x));
            float y = ((_timer * _speedY) % (_Clamp * _uv_tile.y));


            rend.material.SetTextureOffset("_MainTex", new Vector2(x, y));
        }
        
    }

    private void SetPause(bool isPause)
    {
        if (isPause)
        {
            print("it is pause now!");
            _GameOnPause = true;
        }
        else
        {
            print("heeeeloooooo it's not a pause");
            _GameOnPause =false;
        }
    }

    /// <summary>
    /// Subscribing here and removing the handler in OnDisable keeps it attached only while this
    /// component is active; _rc must be assigned in the inspector.
    /// </summary>
    void OnEnable()
    {
     
        _rc.IsPauseGame += SetPause;
    }

    void OnDisable()
    {
        _rc.IsPauseGame -= SetPause;
    }
}
