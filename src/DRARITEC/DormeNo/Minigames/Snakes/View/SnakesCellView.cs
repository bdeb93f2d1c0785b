using System.Collections.Generic;
using DRARITEC.DormeNo.Minigames.Rafting;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.Snakes.View
{
    public class SnakesCellView : MonoBehaviour
    {
        //Сегменты дорог левый и правый
        [Header("Горизонтальные")]
        [SerializeField] GameObject _rightPart;
        [SerializeField] GameObject _leftPart;
        //Сегменты дорог верхний и нижний
        [Header("Вертикальные")]
        [SerializeField] GameObject _bottomPart;
        [SerializeField] GameObject _topPart;
        //Сегмент дороги под углом
        [Header("Поворот")]
        [SerializeField] GameObject _rotationPart;
        //Входы и выходы
        [Header("Вход и выход")]
        [SerializeField] GameObject _enterPart;
        [SerializeField] GameObject _exitPart;
        [Header("Препятствие")]
        [SerializeField] GameObject _obstaclePart;
        //Мост
        [Header("Мост")]
        [SerializeField] GameObject _bridgePart;
        [SerializeField] GameObject _bridgePartTop;
        [Header("Повороты")]
        [SerializeField] SnakesSegView _firstQSprite;
        [SerializeField] SnakesSegView _secondQSprite;
        [SerializeField] SnakesSegView _thirdQSprite;
        [SerializeField] SnakesSegView _fourthQSprite;
        //Массив всех объектов (полезен для первоначального скрытия)
        List<GameObject> _allObjects;
        List<SnakesSegView> _allRotationParts;
        //Для обеспечения разнообразия в отображемых препятствий
        [Header("Варьируемый элменты")]
        [SerializeField] GameObject[] _borders;
        [SerializeField] GameObject[] _obstacles;


        private void Awake()
        {
            // Every part must be assigned in the inspector; a missing one makes SetActive throw
            // here and stops the rest from hiding.
            _allObjects = new List<GameObject>() { _rightPart, _leftPart, _bottomPart, _topPart, _rotationPart, _enterPart, _exitPart, _obstaclePart, _bridgePart, _bridgePartTop };
            _allRotationParts = new List<SnakesSegView>() { _firstQSprite, _secondQSprite, _thirdQSprite, _fourthQSprite };

            // Hiding runs in Awake so it happens before any EnableBaseGraphics call from another
            // object's Start.
            foreach (var obj in _allObjects)
                obj.SetActive(false);
        }

        private void Start()
        {
            // Each cell hides all borders and obstacles, then shows exactly one random pick of
            // each; both arrays must be non-empty or the indexing throws.
            foreach (var border in _borders)
                border.SetActive(false);

            foreach (var obs in _obstacles)
                obs.SetActive(false);

            // Random.Range with ints excludes the upper bound, so the index stays within
            // 0..Length-1.
            _obstacles[Random.Range(0, _obstacles.Length)].SetActive(true);
            _borders[Random.Range(0, _borders.Length)].SetActive(true);
        }

        //Отображает базовые ячейки по типу
        public void EnableBaseGraphics(SnakesElementType type, SnakeColor color)
        {
            // Empty and any other type draw no base graphics here.
            switch (type)
            {
                case SnakesElementType.Bridge:
                    _bridgePart.SetActive(true);
                    _bridgePartTop.SetActive(true);
                    break;
                case SnakesElementType.Start:
                    _enterPart.SetActive(true);
                    SetColor(color, _enterPart);
                    break;
                case SnakesElementType.Finish:
                    _exitPart.SetActive(true);
                    SetColor(color, _exitPart);
                    break;

                case SnakesElementType.Obstacle:
                    _obstaclePart.SetActive(true);
                    break;
            }

            // Отображаем сегементы ячейкм связанные с кроком
            if (type == SnakesElementType.Start)
            {
                // Отображаем все сегменты для отрисовки возможных направлений направлений
                _rightPart.SetActive(true);
                _leftPart.SetActive(true);
                _topPart.SetActive(true);
                _bottomPart.SetActive(true);

                // Меняем видимый сегмент отрисовщика
                _rightPart.GetComponent<SnakesPartView>().EnableCustomSeg();
                _leftPart.GetComponent<SnakesPartView>().EnableCustomSeg();
                _topPart.GetComponent<SnakesPartView>().EnableCustomSeg();
                _bottomPart.GetComponent<SnakesPartView>().EnableCustomSeg();

                // Выключаем все сегменты чтоб потом их правильно включить
                _rightPart.SetActive(false);
                _leftPart.SetActive(false);
                _topPart.SetActive(false);
                _bottomPart.SetActive(false);
            }
        }

        //Отображает поворот
        public void UpdatePathInCell(SnakeDirection curCellDir, SnakeDirection prevCellDir, SnakeColor color, bool isEnable)
        {
            // Stays null for a direction pair that no branch matches; with isEnable true that pair
            // throws on SetPartColor.
            SnakesSegView snakesPart = null;

            // Выключаем все возможные варианты
            foreach (var part in _allRotationParts)
            {
                part.gameObject.SetActive(false);
            }

            var angle = GetRotationAngleBuDirections(curCellDir, prevCellDir, out snakesPart);

            if (isEnable)
            {
                // Красим и ставим поворот в нужном нам визуальном блоке
                snakesPart.SetPartColor(color);
                snakesPart.gameObject.SetActive(true);

                // Поворачиваем
                _rotationPart.transform.eulerAngles = new Vector3(0, 0, angle);
            }

            // Отображаем или выключаем весь поворот
            _rotationPart.SetActive(isEnable);
        }

        // Отображает прямую дорогу
        public void UpdatePathInCell(SnakeDirection direction, SnakeColor color, bool isEnable, SnakesElementType type = SnakesElementType.Empty)
        {
            // A start cell has only one outgoing segment, so all earlier ones and the corner are
            // cleared before the new one is shown.
            if(type == SnakesElementType.Start && isEnable)
            {
                // Выключаем все сегменты
                _rightPart.SetActive(false);
                _leftPart.SetActive(false);
                _bottomPart.SetActive(false);
                _topPart.SetActive(false);
                _rotationPart.SetActive(false);
            }

            // The direction is mapped to the side the snake comes from, for example BottomToTop
            // lights the bottom part; an unknown direction gives null and the next line throws.
            var part = GetPartByDirection(direction);
            part.SetActive(isEnable);

            if (isEnable)
            {
                // Нужно чтобы синхронизировать с другим (возможным) типом отображения одного направления
                var snakesPart = part.GetComponent<SnakesPartView>().CurrentSelectedSeg;
                snakesPart.SetPartColor(color);
            }
        }

        // Вычисляет угол на который нужно провернуть поворот для корректного отображения, учитывая направления
        float GetRotationAngleBuDirections(SnakeDirection firstDir, SnakeDirection secondDir, out SnakesSegView snakesPart)
        {
            //Second - в какой мы пришли, first - в какой уходим

            // У нас может прийти змейка с верхнего конца ячейки и уйти вниз, в этом случае нужно отобразить третий сегмент и повернуть его на 180 градусов
            if (firstDir == SnakeDirection.TopToBottom && secondDir == SnakeDirection.LeftToRight)
            {
                snakesPart = _thirdQSprite;
                return 180f;
            }
            // У нас может прийти змейка с верхнего конца ячейки и уйти вправо, в этом случае нужно отобразить второй сегмент и повернуть его на -90 градусов
            else if (firstDir == SnakeDirection.TopToBottom && secondDir == SnakeDirection.RightToLeft)
            {
                snakesPart = _secondQSprite;
                return -90f;
            }
            // У нас может прийти змейка с нижнего конца ячейки и уйти вправо, в этом случае нужно отобразить четвертый сегмент и повернуть его на 90 градусов
            else if (firstDir == SnakeDirection.BottomToTop && secondDir == SnakeDirection.LeftToRight)
            {
                snakesPart = _fourthQSprite;
                return 90f;
            }
            // У нас может прийти змейка с нижнего конца ячейки и уйти вверх, в этом случае нужно отобразить первый сегмент
            else if (firstDir == SnakeDirection.BottomToTop && secondDir == SnakeDirection.RightToLeft)
            {
                snakesPart = _firstQSprite;
                return 0;
            }
            // У нас может прийти змейка с левого конца ячейки и уйти вверх, в этом случае нужно отобразить первый сегмент
            else if (firstDir == SnakeDirection.LeftToRight && secondDir == SnakeDirection.TopToBottom)
            {
                snakesPart = _firstQSprite;
                return 0;
            }
            // У нас может прийти змейка с левого конца ячейки и уйти вниз, в этом случае нужно отобразить второй сегмент (и повернуть его на -90)
            else if (firstDir == SnakeDirection.LeftToRight && secondDir == SnakeDirection.BottomToTop)
            {
                snakesPart = _secondQSprite;
                return -90;
            }
            // У нас может прийти змейка с правого конца ячейки и уйти вверх, в этом случае нужно отобразить четвертый сегмент и повернуть его на 90
            else if (firstDir == SnakeDirection.RightToLeft && secondDir == SnakeDirection.TopToBottom)
            {
                snakesPart = _fourthQSprite;
                return 90f;
            }
            // У нас может прийти змейка с правого конца ячейки и уйти вниз, в этом случае нужно отобразить третий сегмент и повернуть его на 180
            else if (firstDir == SnakeDirection.RightToLeft && secondDir == SnakeDirection.BottomToTop)
            {
                snakesPart = _thirdQSprite;
                return 180;
            }

            // Pairs on one axis, such as the same direction twice, fall through here.
            snakesPart = null;
            return 0;
        }

        //Получение визуального сегмента дороги по направлению дороги
        GameObject GetPartByDirection(SnakeDirection dir)
        {
            switch (dir)
            {
                case SnakeDirection.BottomToTop: return _bottomPart;
                case SnakeDirection.TopToBottom: return _topPart;
                case SnakeDirection.RightToLeft: return _rightPart;
                case SnakeDirection.LeftToRight: return _leftPart;

                default: return null;
            }
        }

        // Включает/выключает графику финиша (для случаев когда в финише пересекаторская и фрукт не должен отображаться
        public void SetFruitVisible(bool isVisble)
        {
            _exitPart.SetActive(isVisble);
        }

        void SetColor(SnakeColor color, GameObject part)
        {
            // Start and finish parts must carry SnakesSegView directly on their own object.
            var snakessegget = part.GetComponent<SnakesSegView>();
            snakessegget.SetPartColor(color);
        }
    }
}
