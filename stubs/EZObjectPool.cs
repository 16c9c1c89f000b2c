// Stand-in for EZ Object Pools (EZObjectPools): a small working pool that hands out copies of its template.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public int PoolSize = 5;
        public bool InstantiateOnStart; // host: a pool the scene fills itself

        void Start()
        {
            if (InstantiateOnStart) InstantiatePool();
        }
        [System.NonSerialized] List<GameObject> pool = new List<GameObject>();

        public void InstantiatePool()
        {
            for (int i = 0; i < PoolSize; i++)
            {
                GameObject copy = Instantiate(Template, transform.position, Quaternion.identity, transform);
                copy.SetActive(false);
                pool.Add(copy);
            }
        }

        public bool TryGetNextObject(Vector3 position, Quaternion rotation, out GameObject obj)
        {
            obj = pool.Find(o => o && !o.activeSelf);
            if (obj == null) return false;
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
            return true;
        }
    }
}
