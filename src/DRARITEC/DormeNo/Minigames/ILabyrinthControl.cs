/*
 * Supplies the labyrinth's current joystick direction as a Vector2.
 */
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames {
    public interface ILabyrinthControl
    {
        Vector2 JoystickVector { get; }
    }
}
