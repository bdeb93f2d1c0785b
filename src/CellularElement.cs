using System;

/// <summary>
/// Serialized data of one grid cell; Number is its 1-based place in the level's row-major list.
/// </summary>
[Serializable]
public class CellularElement
{
	public int Number;

	public virtual void Create(int number)
	{
		Number = number;
	}
}
