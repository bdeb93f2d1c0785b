/*
 * Receives 2D trigger-enter callbacks and takes no action on them.
 */
namespace DRARITEC.DormeNo.Minigames
{
    using DRARITEC.Audio;
    using UnityEngine;
    using UnityEngine.UI;

    public class DestoyInteractiveObj : MonoBehaviour
    {
        public void OnTriggerEnter2D(Collider2D other)
        {
        }
    }
}
