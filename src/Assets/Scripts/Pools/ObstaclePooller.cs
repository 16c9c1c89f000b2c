/*
 * When the car or a car part first enters the trigger, hands every listed ObjectToPoolID object to
 * ObjectPooller.PoolObject and then disables the collider. The poolObjects flag stops any later
 * trigger call from pooling again.
 */
using UnityEngine;

public class ObstaclePooller : MonoBehaviour
{
    public ObjectToPoolID[] objectIDs;
    public ObjectPooller objectPoller;
    public BoxCollider2D boxCollider;

    bool poolObjects = true;

    void Awake()
    {
        objectPoller = GameObject.FindGameObjectWithTag("ObjectPooller").GetComponent<ObjectPooller>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!poolObjects)
            return;

        if (collision.gameObject.layer == GameController.carAndCarPartsLayerID)
        {
            PoolObjects();
        }
    }

    private void PoolObjects()
    {
        poolObjects = false;

        for (int i = 0; i < objectIDs.Length; i++)
        {
            objectPoller.PoolObject(objectIDs[i].ID, objectIDs[i].gameObject);
        }

        boxCollider.enabled = false;
    }
}
