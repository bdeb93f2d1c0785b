/*
 * Moves a labyrinth enemy cell by cell along the grid cells tagged with its index, one 0.65-second
 * linear tween per step. Init stores the start cell and index, picks the first target cell and
 * starts the tween; each finished tween calls SearchStep to choose the next neighbour and then
 * starts another tween. The grid is the Labyrinth's shared LabLevelData array, whose visit and
 * current-cell flags are written here. Movement halts when Labyrinth raises Completed or the
 * object is destroyed, both through DOKill.
 */
namespace DRARITEC.DormeNo.Minigames
{
    using DG.Tweening;
    using DRARITEC.Audio;
    using UnityDI;
    using UnityDI.SceneObjectBinding;
    using UnityEngine;

    public class EnemyMovement : SceneObject
    {
        private bool _isBusy;
        private int _posX;
        private int _posY;
        private int _metkaX;
        private int _metkaY;
        private float _startPosX;
        private float _startPosY;
        private CellInfo[,] _pathSearch;
        private Vector3 newPosition;
        private int _index;
        private int cycleInc;
        private ShakingObject _shaking;

        [SerializeField]
        private Sound _moveEnemy = Sound.LabiryntWalk;
        [SerializeField]
        private Sound _enemyAttack = Sound.LabiryntEnemyAttack;

        [Dependency]
        public Labyrinth Labyrinth { get; set; }

        public override void Awake()
        {
            base.Awake();
            this.Labyrinth.Completed += this.LabyrinthOnCompleted;
        }

        /// <summary>
        /// Unsubscribes itself so it runs once, then halts the movement tween.
        /// </summary>
        private void LabyrinthOnCompleted()
        {
            this.Labyrinth.Completed -= this.LabyrinthOnCompleted;
            this.Stop();
        }

        /// <summary>
        /// The enemy's transform must already sit at cell (posX, posY), because every step position
        /// is an offset from its current local position.
        /// </summary>
        public void Init(int posX, int posY, int index)
        {
            _posX = posX;
            _posY = posY;
            _index = index;
            CalculateEnemyPath();

            MoveEnemy();
            _moveEnemy.Play();
            // The parent's ShakingObject is used by the hit handlers to shake the camera.
            _shaking = transform.parent.GetComponent<ShakingObject>();
        }

        /// <summary>
        /// Captures the start local position and the grid, then runs one search so MoveEnemy has a
        /// first newPosition.
        /// </summary>
        private void CalculateEnemyPath()
        {
            _startPosX = transform.localPosition.x;
            _startPosY = transform.localPosition.y;
            _pathSearch = this.Labyrinth.LabLevelData;
            _metkaX = _posX;
            _metkaY = _posY;
            SearchStep();
        }

        /// <summary>
        /// DOKill(false) kills the tweens without completing them, so OnComplete never runs and the
        /// SearchStep chain ends.
        /// </summary>
        public void Stop()
        {
            if (this.transform != null)
            {
                this.transform.DOKill(false);
            }
        }

        public void OnDestroy()
        {
            _moveEnemy.Stop();
            this.Labyrinth.Completed -= this.LabyrinthOnCompleted;
            this.transform.DOKill(false);
        }

        public void OnTriggerEnter2D(Collider2D hero)
        {
            var heroScript = hero.GetComponent<HeroMovement>();
            if (heroScript != null)
            {
                _shaking.IsShakingCamera(1f, 1f, 0f);
                _enemyAttack.Play();
                heroScript.EnemyFighting();
            }
        }

        /// <summary>
        /// Each tween's completion picks the next cell and starts a new tween, so the enemy keeps
        /// moving until its tweens are killed; the walk sound is restarted if it has stopped.
        /// </summary>
        private void MoveEnemy()
        {
            transform.DOLocalMove(this.newPosition, 0.65f).SetEase(Ease.Linear).OnComplete(() =>
            {
                if (!_moveEnemy.IsPlaying())
                {
                    _moveEnemy.Play();
                }
                this.SearchStep();
                MoveEnemy(); // здесь цикл и движение..
            });
        }

        /// <summary>
        /// Checks neighbours in a fixed order (row +1, row −1, column +1, column −1) and takes the
        /// first one tagged with this enemy's index that is not yet visited. Row +1 lowers local y
        /// by StepRow and column +1 raises local x by StepColumn; e.g. from (3,4) with (3,5) on the
        /// path and unvisited, the marker moves to (3,5) and newPosition.y drops by StepRow. All
        /// four neighbours are read by index, so path cells need neighbours inside the array on
        /// every side.
        /// </summary>
        private void SearchStep()
        {
            _pathSearch[_metkaX, _metkaY].isEnemyVisit = true;
            _pathSearch[_metkaX, _metkaY].isEnemyCurrentCell = false;

            if (_pathSearch[_metkaX, _metkaY + 1].EnemyId == _index && !_pathSearch[_metkaX, _metkaY + 1].isEnemyVisit)
            {
                _metkaY += 1;
                cycleInc = 0;
                _pathSearch[_metkaX, _metkaY].isEnemyVisit = true;
                _pathSearch[_metkaX, _metkaY].isEnemyCurrentCell = true;
                _startPosY = _startPosY - this.Labyrinth.StepRow;
                newPosition = new Vector3(_startPosX, _startPosY, 0);
            }
            else if (_pathSearch[_metkaX, _metkaY - 1].EnemyId == _index &&
                     !_pathSearch[_metkaX, _metkaY - 1].isEnemyVisit)
            {
                _metkaY -= 1;
                cycleInc = 0;
                _pathSearch[_metkaX, _metkaY].isEnemyVisit = true;
                _pathSearch[_metkaX, _metkaY].isEnemyCurrentCell = true;
                _startPosY = _startPosY + this.Labyrinth.StepRow;
                newPosition = new Vector3(_startPosX, _startPosY, 0);
            }
            else if (_pathSearch[_metkaX + 1, _metkaY].EnemyId == _index &&
                     !_pathSearch[_metkaX + 1, _metkaY].isEnemyVisit)
            {
                _metkaX += 1;
                cycleInc = 0;
                _pathSearch[_metkaX, _metkaY].isEnemyVisit = true;
                _pathSearch[_metkaX, _metkaY].isEnemyCurrentCell = true;
                _startPosX = _startPosX + this.Labyrinth.StepColumn;
                newPosition = new Vector3(_startPosX, _startPosY, 0);
            }
            else if (_pathSearch[_metkaX - 1, _metkaY].EnemyId == _index &&
                     !_pathSearch[_metkaX - 1, _metkaY].isEnemyVisit)
            {
                _metkaX -= 1;
                cycleInc = 0;
                _pathSearch[_metkaX, _metkaY].isEnemyVisit = true;
                _pathSearch[_metkaX, _metkaY].isEnemyCurrentCell = true;
                _startPosX = _startPosX - this.Labyrinth.StepColumn;
                newPosition = new Vector3(_startPosX, _startPosY, 0);
            }
            else
            {
                // At a dead end the visit marks for this path are cleared and the search retried,
                // so the enemy turns back, e.g. from the end of a straight path it heads back
                // toward its start. cycleInc caps this at 10 retries in a row; after that
                // newPosition stays unchanged and the next tween does not move the enemy.
                if (cycleInc == 10)
                {
                    return;
                }

                cycleInc++;
                ClearData();
                SearchStep();
            }
        }

        /// <summary>
        /// If the hero occupies the enemy's current grid cell, clears that mark and makes the hero
        /// fight; returns true whenever the hero's cell mark was found, even if no hero object
        /// could be fetched.
        /// </summary>
        private bool TryHeroHit()
        {
            if (this.Labyrinth.LabLevelData[_metkaX, _metkaY].isHeroCurrentCell)
            {
                var heroGo = this.Labyrinth.GetHeroGo();
                if (heroGo != null)
                {
                    HeroMovement heroScript = heroGo.GetComponent<HeroMovement>();
                    this.Labyrinth.LabLevelData[_metkaX, _metkaY].isHeroCurrentCell = false;
                    if (heroScript != null)
                    {
                        _shaking.IsShakingCamera(1f, 1f, 0f);
                        _enemyAttack.Play();
                        heroScript.EnemyFighting();
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Resets the visit marks on every cell of this enemy's path; exceptions are logged, not
        /// rethrown.
        /// </summary>
        private void ClearData()
        {
            try
            {
                // Rows are derived as total length over the first dimension, e.g. 60 cells with
                // GetLength(0) = 10 gives 6.
                int arrayY = _pathSearch.Length / _pathSearch.GetLength(0);
                for (int tmpRow = 0; tmpRow < arrayY; tmpRow++)
                {
                    for (int tmpColumn = 0; tmpColumn < _pathSearch.GetLength(0); tmpColumn++)
                    {
                        if (_pathSearch[tmpColumn, tmpRow].EnemyId == _index)
                        {
                            _pathSearch[tmpColumn, tmpRow].isEnemyVisit = false;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }
}
