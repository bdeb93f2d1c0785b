/*
 * A clickable grid cell that knows its column, row and four orthogonal neighbours. Awake caches
 * the animation components, and Start routes Button clicks to OnCellTap.
 */
using System.Linq;
using DRARITEC.Animation;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CellularGameCell : MonoBehaviour
{
	protected BaseAnimationController AnimationController { get; private set; }
	protected Animator Animator { get; private set; }
        
        
	/// <summary>
	/// Column index. Xpos and Ypos have only protected setters, so they must be assigned inside a
	/// subclass before SetCellNeighbours is called.
	/// </summary>
	public int Xpos { get; protected set; }
	public int Ypos { get; protected set; }

	public CellularGameCell CellLeft { get; protected set; }
	public CellularGameCell CellTop { get; protected set; }
	public CellularGameCell CellRight { get; protected set; }
	public CellularGameCell CellBottom { get; protected set; }
        

	#region Methods

	protected virtual void Awake()
	{
		AnimationController = GetComponent<BaseAnimationController>();
		Animator = GetComponent<Animator>();
	}

	protected virtual void Start()
	{
		Button btn = GetComponent<Button>();
		btn.onClick.AddListener(OnCellTap);
	}

	public virtual void SetCellData(CellularElement data, int yPos, int xPos)
	{
	}

	/// <summary>
	/// Each neighbour is found by a linear scan of the array for matching coordinates. Rows grow
	/// downward, so Top is at Ypos - 1. Cells on an edge get null for the missing side.
	/// </summary>
	public void SetCellNeighbours(CellularGameCell[] array)
	{
		CellLeft = array.FirstOrDefault(x => x.Xpos == Xpos - 1 && x.Ypos == Ypos);
		CellTop = array.FirstOrDefault(x => x.Xpos == Xpos && x.Ypos == Ypos - 1);
		CellRight = array.FirstOrDefault(x => x.Xpos == Xpos + 1 && x.Ypos == Ypos);
		CellBottom = array.FirstOrDefault(x => x.Xpos == Xpos && x.Ypos == Ypos + 1);
	}

	protected virtual void OnCellTap()
	{
	}

	#endregion

}
