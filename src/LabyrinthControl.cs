/*
 * Holds internal constants for labyrinth input: a maximum slide length and a vector delta.
 */
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class LabyrinthControl
{
    internal const int MaxSlideLength = 10000;
    internal const float VectorDelta = 6;
}
