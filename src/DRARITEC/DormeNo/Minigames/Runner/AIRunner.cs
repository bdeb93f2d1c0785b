/*
 * Drives a RunnerPlayerAgent from a segment's path by simulating swipes. UpdateAi reads the path
 * cell for the character's position and turns lane changes or jump cells into a drag direction. A
 * coroutine then ends the drag 0.1 seconds later.
 */
using System.Collections;
using DRARITEC.DormeNo.Minigames.Runner;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.Runner
{
    public class AIRunner : MonoBehaviour
    {
        [SerializeField]
        private RunnerPlayerAgent _playerAgent = null;

        private PathRunner _path         = null;
        private int        _posSegment   = 0;
        private int        _currentPath  = 1;

        private int _index = 0;

        public void UpdatePath(PathRunner path, int pos)
        {
            _path = path;
            _posSegment = pos;
        }

        public void SetStart()
        {
            _playerAgent.SetStart();
        }
        public void SetRun()
        {
            _playerAgent.SetRun();
        }

        public void UpdateAi()
        {
            _playerAgent.UpdateChar(false);

            Vector2 direction = Vector2.zero;

            if (_path == null) return;

            CellPath cell = _path.GetCellPath(_index);

            // Maps world z to a lane: above 2.49 is lane 0, below -2.49 is lane 2, and anything
            // else is lane 1.
            int posChar = transform.position.z > 2.49f ? 0 : 
                transform.position.z < -2.49f ? 2 : 1;

            // Swipes left when the path moves to a lower lane or the character sits past the
            // tracked lane, and right in the opposite cases. A jump cell overrides either with an
            // upward swipe.
            if (_currentPath > cell.path || posChar > _currentPath)
            {
                direction = new Vector2(-100, 0);
            }
            else if (_currentPath < cell.path || posChar < _currentPath)
            {
                direction = new Vector2(100, 0);
            }
            _currentPath = cell.path;

            if (cell.type == 'j')
            {
                direction = new Vector2(0, 100);
            }

            // The next cell index is the offset from the segment position divided by 3, wrapped
            // modulo 12, e.g. an offset of 40 gives 13, which wraps to 1.
            _index = Mathf.Clamp((int)((transform.position.x - _posSegment) / 3f) % 12, 0, 12);

            if (direction == Vector2.zero) return;

            _playerAgent.OnDrag(direction, Vector2.zero);
            StartCoroutine(OnEndDrag());
        }

        private IEnumerator OnEndDrag()
        {
            yield return new WaitForSeconds(0.1f);
            _playerAgent.OnEndDrag(Vector2.zero);
        }
    }
}
