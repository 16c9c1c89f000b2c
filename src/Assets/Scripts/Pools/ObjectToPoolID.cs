/*
 * Holds the ID PoolObject reads: 2 picks a plank, others a box.
 */
using UnityEngine;

public class ObjectToPoolID : MonoBehaviour
{
    public int ID;
}
