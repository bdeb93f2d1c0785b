/*
 * Scene object that holds an array of character view prefabs, set in the scene.
 */
using UnityDI.SceneObjectBinding;
using DRARITEC.DormeNo.View;
using UnityEngine;

namespace DRARITEC.DormeNo
{
    public class PrefabManager : SceneObject
    {
        public CharacterView[] CharactersPrefabs;
    }
}
