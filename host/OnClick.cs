using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The inspector's persistent call: when the object wakes, its Button calls the named method
    /// of the target component, with the string argument if one is set.
    /// </summary>
    internal class OnClick : MonoBehaviour
    {
        public Component Target;
        public string Method;
        public string Argument;

        public void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() =>
                Target.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Target, Argument == null ? null : new object[] { Argument }));
        }
    }
}
