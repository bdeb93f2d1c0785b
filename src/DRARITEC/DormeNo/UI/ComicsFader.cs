/*
 * Window that adds a copy of a prefab as its first child, at zero local position and unit scale,
 * so it draws behind existing children.
 */
namespace DRARITEC.DormeNo.UI
{
    using UnityEngine;
    using DRARITEC.UI;

    public class ComicsFader : Window
    {
        public void InstantiateContent(GameObject go)
        {
            var instance = Instantiate(go, transform);
            instance.transform.localPosition = Vector3.zero;
            var rectTransform = instance.GetComponent<RectTransform>();
            instance.transform.localScale = Vector3.one;
            instance.transform.SetAsFirstSibling();
        }
    }
}
