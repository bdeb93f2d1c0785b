/*
 * Mirrors the mesh's texture horizontally once at start by flipping each U coordinate.
 */
using UnityEngine;

public class SphereMirror : MonoBehaviour
{
    void Start()
    {
        Vector2[] uvs = transform.GetComponent<MeshFilter>().mesh.uv;
        for (int i = 0; i < uvs.Length; i++)
            uvs[i] = new Vector2(1 - uvs[i].x, uvs[i].y);
        // Reading mesh.uv gives a copy of the array, so the flipped array must be assigned back.
        transform.GetComponent<MeshFilter>().mesh.uv = uvs;
    }

    void Update()
    {

    }
}
