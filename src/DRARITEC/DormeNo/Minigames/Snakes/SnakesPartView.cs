using DRARITEC.DormeNo.Minigames.Rafting;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.Snakes
{
    /// <summary>
    /// Holds two variants of one road segment and exposes the one currently drawn.
    /// </summary>
    public class SnakesPartView : MonoBehaviour
    {
        public SnakesSegView CurrentSelectedSeg { get; private set; }

        // Враппер для вариативного визуального отображения сегментов дорог
        // Есть нормальный сегмент, но при некоторых расположениях змейки может выходный сегмент быть кривым, в этом случае его нужно заменить кастомным
        // Пример - верхний левый угол и направление змейки снизу (тогда для исходного сегмента нужно изменить текстуру)

        [SerializeField] SnakesSegView _normalSeg;
        [SerializeField] SnakesSegView _customSeg;

        private void Awake()
        {
            // The normal segment is selected by default; only EnableCustomSeg switches it, and
            // nothing switches it back.
            CurrentSelectedSeg = _normalSeg;
            _customSeg.gameObject.SetActive(false);
        }

        public void EnableCustomSeg()
        {
            _customSeg.gameObject.SetActive(true);
            CurrentSelectedSeg = _customSeg;
            _normalSeg.gameObject.SetActive(false);
        }


    }
}
