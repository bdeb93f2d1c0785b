/*
 * Base for full-screen interfaces that the injected controller instantiates and opens; Open and
 * Close are empty hooks for subclasses.
 */
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.UI
{
    public class Interface : SceneObject
    {
        [Dependency] public BaseUiController UIController { get; set; }

        public virtual void Open()
        {

        }

        public virtual void Close()
        {
            
        }
    }
}
