/*
 * Builds a labyrinth's on-screen pieces inside _labyrinthRect from grid coordinates. Each row and
 * column becomes an anchored UI position and cell size, using the step sizes given to Init. Level
 * building first passes cells through SpawnEnviroment, which places scenery at once but only
 * records hero and enemy start cells. SpawnHeroAndEnemy then creates the enemies and the hero from
 * those records. SetSiblingsPositions orders the spawned pieces in UI draw order, and a dead hero
 * is destroyed and rebuilt at the recorded start cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames
{
    public class LabyrinthDraw : MonoBehaviour
    {
        [SerializeField]
        RectTransform _labyrinthRect;

        [SerializeField]
        GameObject _arrowPrefab;
        [SerializeField]
        GameObject _targetPrefab;
        
        [SerializeField]
        HeroMovement _hero;

        /// <summary>
        /// Cell height and width in layout units; every spawned position and size is a multiple of
        /// these, so Init must run before any spawning.
        /// </summary>
        float _stepRow;
        float _stepColumn;

        /// <summary>
        /// Hero start cell as row (Key) and column (Value); only the last hero start cell passed to
        /// SpawnEnviroment is kept.
        /// </summary>
        KeyValuePair<int, int> _startPosition;
        /// <summary>
        /// Enemy start cells queued by SpawnEnviroment and read by SpawnEnemy.
        /// </summary>
        List<EnemyInfo> _enemyPosition;

        /// <summary>
        /// Spawned scenery and enemies are kept only for SetSiblingsPositions; ClearSiblingsLists
        /// empties them without destroying the objects.
        /// </summary>
        List<GameObject> _envObjectsOnField;
        List<GameObject> _enemyGameObjects;

        public static Vector2 JoystickVector { get; private set; }

        public HeroMovement HeroGo { get; private set; }
        
        public void Awake()
        {
            _enemyPosition = new List<EnemyInfo>();
            _envObjectsOnField = new List<GameObject>();
            _enemyGameObjects = new List<GameObject>();
        }

        public void Init(float row, float column)
        {
            _stepRow = row;
            _stepColumn = column;
        }

        /// <summary>
        /// Drops queued enemy start cells only; enemies already spawned stay in the scene.
        /// </summary>
        public void ClerEnemy()
        {
            _enemyPosition.Clear();
        }

        /// <summary>
        /// Needs the hero already spawned, since the arrow is moved onto HeroGo. Right, and any
        /// direction not matched below, keeps zero rotation; down, left and up turn the arrow by
        /// -90, 180 and 90 degrees.
        /// </summary>
        public void DrawTutorialArrow(int row, int col, Vector2 direction)
        {
            var dotProduct = Vector3.Dot(direction, Vector2.right);

            var arrowRotation = Vector3.zero;
            if (direction == Vector2.down)
            {
                arrowRotation = new Vector3(0, 0, -90);
            }
            else if (direction == Vector2.left)
            {
                arrowRotation = new Vector3(0, 0, 180);
            }
            else if (direction == Vector2.up)
            {
                arrowRotation = new Vector3(0, 0, 90);
            }

            // Resetting local scale, position and anchored position after parenting to the hero
            // makes the arrow sit on the hero rather than at the cell.
            var arrow = SpaunObject(_arrowPrefab, row, col);
            arrow.transform.SetParent(HeroGo.transform);
            arrow.transform.localScale = Vector3.one;
            arrow.transform.localPosition = Vector3.zero;

            var rt = arrow.GetComponent<RectTransform>();
            rt.anchoredPosition = Vector2.zero;

            arrow.transform.eulerAngles = arrowRotation;

            // The first child slides 200 units along its local X in 2 seconds, three times over,
            // and the whole arrow is destroyed when the loops end.
            arrow.transform.GetChild(0).DOLocalMoveX(200, 2).SetLoops(3).OnComplete((() =>
            {
                Destroy(arrow.gameObject);
            }));
        }
        public void DrawTutorialTarget(int row, int col)
        {
            // Unlike other spawns, the target is parented to this object and takes X from col and
            // Y from row. With steps 100 wide and 80 high, row 2, col 3 lands at (300, -160).
            var target = Instantiate(_targetPrefab);
            target.transform.SetParent(transform);
            target.transform.localScale = Vector2.one;

            var rt = target.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector3(_stepColumn * col, -1f * _stepRow * row, 0);
        }

        /// <summary>
        /// Start cells are only recorded and get no scenery. Other cells get a copy of spawn placed
        /// at the cell, stored on cellInfo.CurrentObj and in _envObjectsOnField; a null spawn
        /// leaves the cell empty.
        /// </summary>
        public void SpawnEnviroment(CellInfo cellInfo, GameObject spawn, int row, int column)
        {
            if (cellInfo.isHeroStartCell || cellInfo.isEnemyStartCell)
            {
                if (cellInfo.isHeroStartCell)
                {
                    _startPosition = new KeyValuePair<int, int>(row, column);
                }
                else if (cellInfo.isEnemyStartCell)
                {
                    _enemyPosition.Add(new EnemyInfo
                    {
                        PosX = row,
                        PosY = column,
                        Enemy = spawn,
                        EnemyIndex = cellInfo.EnemyId
                    });
                }
            }
            else
            {
                if (spawn != null)
                {
                    var result = SpaunObject(spawn, row, column);
                    cellInfo.CurrentObj = result;
                    _envObjectsOnField.Add(result);
                }
            }
        }

        /// <summary>
        /// Relies on SpawnEnviroment having recorded the start cells; enemies are created before
        /// the hero.
        /// </summary>
        public void SpawnHeroAndEnemy()
        {
            SpawnEnemy();
            SpawnHero();
        }

        private void SpawnHero()
        {
            HeroGo = Instantiate(_hero, _labyrinthRect.transform);
            ChangeSize(HeroGo.gameObject, _startPosition.Key, _startPosition.Value, false);
            var hero = HeroGo.GetComponent<HeroMovement>();
            hero.Init(_startPosition.Key, _startPosition.Value);
            hero.OnHeroDie += RespawnHero;
        }

        private void RespawnHero()
        {
            // Unsubscribing before Destroy keeps the dead instance from holding a handler into
            // this object.
            HeroGo.GetComponent<HeroMovement>().OnHeroDie -= RespawnHero;
            Destroy(HeroGo.gameObject);
            SpawnHero();
        }

        /// <summary>
        /// Later siblings draw over earlier ones, so scenery with "gate", then "key", then "life"
        /// in its name (any case) is stacked in that order, with enemies on top. Unmatched scenery
        /// stays beneath, and a name matching several words ends at its last group.
        /// </summary>
        public void SetSiblingsPositions()
        {
            var listGates = _envObjectsOnField.Where((x => x.name.ToLower().Contains("gate"))).ToList();
            SetObjectsListAsLastSibling(listGates);
            
            var listKeys = _envObjectsOnField.Where((x => x.name.ToLower().Contains("key"))).ToList();
            SetObjectsListAsLastSibling(listKeys);
            
            var listLives = _envObjectsOnField.Where((x => x.name.ToLower().Contains("life"))).ToList();
            SetObjectsListAsLastSibling(listLives);
            
            SetObjectsListAsLastSibling(_enemyGameObjects);
        }

        private void SetObjectsListAsLastSibling(List<GameObject> objects)
        {
            if (objects == null || objects.Count <= 0)
            {
                return;
            }

            foreach (var go in objects)
            {
                go.transform.SetAsLastSibling(); 
            }
        }

        public void ClearSiblingsLists()
        {
            _envObjectsOnField.Clear();
            _enemyGameObjects.Clear();
        }


        /// <summary>
        /// Each enemy is sized to its cell without touching child sizes, then given its cell and
        /// EnemyIndex through EnemyMovement.Init, which the prefab must carry.
        /// </summary>
        private void SpawnEnemy()
        {
            foreach (var enemyInfo in _enemyPosition)
            {
                var enemy = Instantiate(enemyInfo.Enemy);
                _enemyGameObjects.Add(enemy);
                enemy.transform.SetParent(_labyrinthRect);
                ChangeSize(enemy, enemyInfo.PosX, enemyInfo.PosY, false);
                enemy.GetComponent<EnemyMovement>().Init(enemyInfo.PosX, enemyInfo.PosY, enemyInfo.EnemyIndex);
            }
        }
        
        private GameObject SpaunObject(GameObject spawn, int row, int column)
        {
            var spawnGo = Instantiate(spawn, _labyrinthRect.transform);
            return ChangeSize(spawnGo, row, column);
        }

        /// <summary>
        /// Position and size go on the first RectTransform found on the object or beneath it. With
        /// _stepColumn 100 and _stepRow 80, row 2, column 3 gives anchoredPosition (200, -240) and
        /// sizeDelta (100, 80). The negative Y lays the grid downward from the anchor, and
        /// withChildren also sizes each direct child.
        /// </summary>
        private GameObject ChangeSize(GameObject go, int row, int column, bool withChildren = true)
        {
            go.transform.localScale = Vector3.one;
            RectTransform rt;
            if (go.GetComponentInChildren<RectTransform>() == null)
            {
                rt = go.GetComponent<RectTransform>();
            }
            else
            {
                rt = go.GetComponentInChildren<RectTransform>(); ;
            }
            rt.anchoredPosition = new Vector3(_stepColumn * row, -1f * _stepRow * column, 0);
            rt.sizeDelta = new Vector2(_stepColumn, _stepRow);
            if (withChildren)
            {
                for (int i = 0; i < rt.childCount; i++)
                {
                    var childRt = rt.GetChild(i).GetComponent<RectTransform>();
                    if (childRt != null)
                    {
                        // Children turned 90 or 270 degrees get width and height swapped so they
                        // still fill the cell after rotation. Euler angles are floats, so they are
                        // rounded to whole degrees before matching.
                        var rotation = Mathf.Round(Mathf.Abs(childRt.localRotation.eulerAngles.z));
                        if (rotation == 90 || rotation == 270)
                        {
                            childRt.sizeDelta = new Vector2(_stepRow, _stepColumn);
                        }
                        else
                        {
                            childRt.sizeDelta = new Vector2(_stepColumn, _stepRow);
                        }
                    }
                }
            }
            return go;
        }
        
        /// <summary>
        /// Makes the Image on go and every Image beneath it transparent, then fades each back to
        /// full opacity over one second; go must carry an Image.
        /// </summary>
        private void ResetAlpha(GameObject go)
        {
            var image = go.GetComponent<UnityEngine.UI.Image>();
            var color = image.color;
            color.a = 0;
            image.color = color;
            image.DOFade(1, 1f);
            var imageChildren = go.GetComponentsInChildren<UnityEngine.UI.Image>();
            foreach (var child in imageChildren)
            {
                color = child.color;
                color.a = 0;
                child.color = color;
                child.DOFade(1, 1f);
            }
        }
        
    }
}
