/*
 * Declares no members; everything comes from UserInputClickInteractiveObject.
 */
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo {
    public class Pandiga : UserInputClickInteractiveObject
    {
    }
}
