/*
 * Player movement contract: toggle or steer movement, read position and camera yaw, and receive
 * move, stop and cut-plant events.
 */
using System;
using UnityEngine;

namespace DRARITEC.Interactivity.Character {
    public interface IPlayerAgent {
        event Action Moved;
        event Action Stopped;
        event Action CutPlantProgressComplete;
        void Move (bool move);
        void MoveDirection (Vector2 dir);

        Vector3 CurrentWorldPosition { get; }
        float CameraYRotation { get; }
    }
}
