/*
 * Spins this object around its z axis at rotationSpeed degrees per second.
 */
using UnityEngine;

public class CircularSaw : MonoBehaviour
{
    [Header("Rotation speed")]
    public float rotationSpeed = 0.5f;

    void Update()
    {
        transform.Rotate(0, 0, rotationSpeed * Time.deltaTime);
    }
}
