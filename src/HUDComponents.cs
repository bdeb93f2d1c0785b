using UnityEngine;

/// <summary>
/// Serializable so Unity saves these fields and shows them in the inspector.
/// </summary>
[System.Serializable]
public struct HUDComponents {
	//Переменная, содержащая имя компонента
	public string   button_name;

	//Переменная, содержащая данные о префабе.
	public Transform prefab;

	//Переменная, указывающая, активен ли данный компонент или нет
	public bool     isActive;
}
