using UnityEngine;
using UnityEngine.UI;

namespace UnityUi.Localization
{
    /// <summary>
    /// Shows the text of Key in the Text on the same object, when enabled.
    /// </summary>
    public class UiTextLocalizer : MonoBehaviour
    {
        [SerializeField] private string _key;

        public string Key
        {
            get { return _key; }
        }

        private void OnEnable()
        {
            var text = GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(_key))
            {
                text.text = Localization.Get(_key.Trim());
            }
        }
    }
}
