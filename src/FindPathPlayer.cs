/*
 * Turns the player left or right as it runs the maze, comparing each cell trigger it enters with
 * the previous cell number.
 */
using UnityEngine;

public class FindPathPlayer : MonoBehaviour
{
    [SerializeField]
    private Animator _rotateAnimator;

    [SerializeField]
    private Animator _charAnimator;

    private int _currentCellNumber;
    private bool _headToRightSide = true;

    public Animator RotateAnimator { get { return _rotateAnimator; } }
    public Animator CharAnimator { get { return _charAnimator; } }

    /// <summary>
    /// Called with the entry's number before the run, so the first comparison starts there.
    /// </summary>
    public void InitCurrentCell(int cellNum)
    {
        _currentCellNumber = cellNum;
    }

    void OnTriggerEnter(Collider other)
    {
        // Every trigger the player touches must carry a FindPathCell component.
        var _cellNum = other.gameObject.GetComponent<FindPathCell>().CellData.Number;

        RotatePlayerByPath(_cellNum);
    }

    /// <summary>
    /// A step of +1 faces right and a step of -1 faces left. Any other change, such as a vertical
    /// step of Width, keeps the current facing. The flag avoids setting an unchanged animator
    /// parameter again.
    /// </summary>
    private void RotatePlayerByPath(int newCellNumber)
    {
        if (newCellNumber - _currentCellNumber == 1 && !_headToRightSide)
        {
            _headToRightSide = true;
            RotateAnimator.SetBool("Right", true);
        }
           
        if (newCellNumber - _currentCellNumber == -1 && _headToRightSide)
        {
            _headToRightSide = false;
            RotateAnimator.SetBool("Right", false);
        }

        _currentCellNumber = newCellNumber;
    }
}
