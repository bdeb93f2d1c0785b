using UnityEngine;

namespace DRARITEC.DormeNo.SpawnPoints
{
    /// <summary>
    /// Marks where a custom spawn point puts the active character in its base location.
    /// </summary>
    public class CustomSpawnPointPortal : MonoBehaviour
    {
    }
}
