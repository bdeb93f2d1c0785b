using UnityEngine;

public class WaterControllerSimple : MonoBehaviour {
    //Ссылка на рендер нашей воды
    Renderer rend;

    //Скорость анимации
    [SerializeField] float _speedY = 0.23f;
    [SerializeField] float _speedX = 0;
    //Таймер для работы скорости
    float _timer;
    //Записываем размер тайла в переменную
    Vector2 _uv_tile;
    float _Opacity = 1;
    float _Clamp = 1;


	void Start () {
        rend = GetComponent<Renderer>();
        _uv_tile = rend.material.GetTextureScale("_BumpMap");
	}

	void FixedUpdate () {
        // A fixed 0.01 per physics tick, so the scroll speed depends on the fixed timestep.
        _timer += 0.01f;
        // The offset wraps at the tile size of the bump map, e.g. tile 2 wraps every 2 units. The
        // X speed feeds the first component and the Y speed the second.
        float x = _timer * _speedX % (_Clamp * _uv_tile.x);
        float y = _timer * _speedY % (_Clamp * _uv_tile.y);
        rend.material.SetTextureOffset("_BumpMap", new Vector2(x, y));
	}
}
