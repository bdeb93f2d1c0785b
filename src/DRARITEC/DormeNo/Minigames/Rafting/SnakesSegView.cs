/*
 * Only the back image takes the colour, given either directly or as a SnakeColor converted by
 * GetUnityColor; the body image is left unchanged.
 */
using DRARITEC.DormeNo.Minigames.Snakes;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.Minigames.Rafting
{
    // Этот компонент просто один сегмент дороги в ячейке
    // Поддерживает кастомизацию цветом
    public class SnakesSegView : MonoBehaviour
    {
        [SerializeField] Image _bodyPart; 
        [SerializeField] Image _backPart;

        public void SetPartColor(Color color)
        {
            _backPart.color = color;
        }

        public void SetPartColor(SnakeColor snakeColor)
        {
            _backPart.color = snakeColor.GetUnityColor();
        }
    }
}
