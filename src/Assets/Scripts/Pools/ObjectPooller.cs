/*
 * Replaces a scene object with a random pooled one in the same spot. PoolObject takes the object's
 * world position and rotation, pulls an object from one of thirteen EZObjectPool pools, parents it
 * under the original's parent and deactivates the original. An ID of 2 draws from the three
 * wood-plank pools; any other ID draws from the ten box pools. Before that, Start picks low- or
 * high-detail prefabs as templates for the ten box pools, according to the GameController's
 * quality mode, and then instantiates those pools.
 */
using UnityEngine;

public class ObjectPooller : MonoBehaviour
{
    /// <summary>
    /// Low-detail templates, each paired by name with a HIGH entry and an op_ pool below; Start
    /// uses this set for any quality mode other than HIGH.
    /// </summary>
    [Header("LOW")]
    [Space(15)]
    public GameObject box1_c1_b_low;
    public GameObject box1_c1_f_low;
    public GameObject box1_c2_b_low;
    public GameObject box1_c2_f_low;
    public GameObject box2_c1_b_low;
    public GameObject box2_c1_f_low;
    public GameObject box2_c2_b_low;
    public GameObject box2_c2_f_low;
    public GameObject box3_c1_b_low;
    public GameObject box3_c1_f_low;

    [Header("HIGH")]
    [Space(15)]
    public GameObject box1_c1_b_high;
    public GameObject box1_c1_f_high;
    public GameObject box1_c2_b_high;
    public GameObject box1_c2_f_high;
    public GameObject box2_c1_b_high;
    public GameObject box2_c1_f_high;
    public GameObject box2_c2_b_high;
    public GameObject box2_c2_f_high;
    public GameObject box3_c1_b_high;
    public GameObject box3_c1_f_high;

    /// <summary>
    /// Start assigns a Template to each of the ten box pools; it neither templates nor instantiates
    /// the three plank pools, which PoolObject uses with whatever setup they already have.
    /// </summary>
    [Header("EZ Obj Pool")]
    [Space(15)]
    public EZObjectPools.EZObjectPool op_box1_c1_b;
    public EZObjectPools.EZObjectPool op_box1_c1_f;
    public EZObjectPools.EZObjectPool op_box1_c2_b;
    public EZObjectPools.EZObjectPool op_box1_c2_f;
    public EZObjectPools.EZObjectPool op_box2_c1_b;
    public EZObjectPools.EZObjectPool op_box2_c1_f;
    public EZObjectPools.EZObjectPool op_box2_c2_b;
    public EZObjectPools.EZObjectPool op_box2_c2_f;
    public EZObjectPools.EZObjectPool op_box3_c1_b;
    public EZObjectPools.EZObjectPool op_box3_c1_f;
    public EZObjectPools.EZObjectPool op_WoodPlank_1;
    public EZObjectPools.EZObjectPool op_WoodPlank_2;
    public EZObjectPools.EZObjectPool op_WoodPlank_3;

    /// <summary>
    /// Scratch out-parameter shared by every TryGetNextObject call; it is read only right after a
    /// call that returned true.
    /// </summary>
    private GameObject outObject;
    public GameController gameController;

    void Start()
    {
        // Looks the controller up by tag, replacing any value assigned in the inspector.
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();

        if (gameController.qualityMode == DeviceGraphicsController.QualityMode.HIGH)
        {
            op_box1_c1_b.Template = box1_c1_b_high;
            op_box1_c1_f.Template = box1_c1_f_high;
            op_box1_c2_b.Template = box1_c2_b_high;
            op_box1_c2_f.Template = box1_c2_f_high;
            op_box2_c1_b.Template = box2_c1_b_high;
            op_box2_c1_f.Template = box2_c1_f_high;
            op_box2_c2_b.Template = box2_c2_b_high;
            op_box2_c2_f.Template = box2_c2_f_high;
            op_box3_c1_b.Template = box3_c1_b_high;
            op_box3_c1_f.Template = box3_c1_f_high;
        }
        else
        {
            op_box1_c1_b.Template = box1_c1_b_low;
            op_box1_c1_f.Template = box1_c1_f_low;
            op_box1_c2_b.Template = box1_c2_b_low;
            op_box1_c2_f.Template = box1_c2_f_low;
            op_box2_c1_b.Template = box2_c1_b_low;
            op_box2_c1_f.Template = box2_c1_f_low;
            op_box2_c2_b.Template = box2_c2_b_low;
            op_box2_c2_f.Template = box2_c2_f_low;
            op_box3_c1_b.Template = box3_c1_b_low;
            op_box3_c1_f.Template = box3_c1_f_low;
        }

        // Runs only after every box Template is set above, so each pool is built from the prefab
        // that matches the quality mode.
        op_box1_c1_b.InstantiatePool();
        op_box1_c1_f.InstantiatePool();
        op_box1_c2_b.InstantiatePool();
        op_box1_c2_f.InstantiatePool();
        op_box2_c1_b.InstantiatePool();
        op_box2_c1_f.InstantiatePool();
        op_box2_c2_b.InstantiatePool();
        op_box2_c2_f.InstantiatePool();
        op_box3_c1_b.InstantiatePool();
        op_box3_c1_f.InstantiatePool();
    }

    public void PoolObject(int objID, GameObject go)
    {
        // World position of go's local origin, the same as its transform position; the rotation is
        // copied too, so the replacement appears in the same pose.
        Vector2 pos = go.transform.TransformPoint(Vector2.zero);
        Quaternion rot = go.transform.rotation;

        // Random.Range with int arguments excludes the upper bound, giving 0 to 9 for boxes and 0
        // to 2 for planks; both are drawn on every call, though only one is used.
        int objRandomID = Random.Range(0, 10);

        int plankRandomID = Random.Range(0, 3);

        // For example, objID 2 with plankRandomID 1 takes from op_WoodPlank_2, while objID 5 with
        // objRandomID 7 takes from op_box2_c2_f.
        if (objID == 2)
        {
            if (plankRandomID == 0)
            {
                if (op_WoodPlank_1.TryGetNextObject(pos, rot, out outObject))
                {
                    // Parenting under go's parent keeps the replacement in the same hierarchy as
                    // the object it replaces.
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
            else if (plankRandomID == 1)
            {
                if (op_WoodPlank_2.TryGetNextObject(pos, rot, out outObject))
                {
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
            else if (plankRandomID == 2)
            {
                if (op_WoodPlank_3.TryGetNextObject(pos, rot, out outObject))
                {
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
        }
        else
        {
            // Each of the ten values maps to one box pool in field order, so each box pool is
            // chosen with a probability of one in ten.
            if (objRandomID == 0)
            {
                if (op_box1_c1_b.TryGetNextObject(pos, rot, out outObject))
                {
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
            else if (objRandomID == 1)
            {
                if (op_box1_c1_f.TryGetNextObject(pos, rot, out outObject))
                {
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
            else if (objRandomID == 2)
            {
                if (op_box1_c2_b.TryGetNextObject(pos, rot, out outObject))
                {
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
            else if (objRandomID == 3)
            {
                if (op_box1_c2_f.TryGetNextObject(pos, rot, out outObject))
                {
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
            else if (objRandomID == 4)
            {
                if (op_box2_c1_b.TryGetNextObject(pos, rot, out outObject))
                {
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
            else if (objRandomID == 5)
            {
                if (op_box2_c1_f.TryGetNextObject(pos, rot, out outObject))
                {
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
            else if (objRandomID == 6)
            {
                if (op_box2_c2_b.TryGetNextObject(pos, rot, out outObject))
                {
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
            else if (objRandomID == 7)
            {
                if (op_box2_c2_f.TryGetNextObject(pos, rot, out outObject))
                {
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
            else if (objRandomID == 8)
            {
                if (op_box3_c1_b.TryGetNextObject(pos, rot, out outObject))
                {
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
            else if (objRandomID == 9)
            {
                if (op_box3_c1_f.TryGetNextObject(pos, rot, out outObject))
                {
                    outObject.transform
                              .SetParent(go.transform.parent);
                }
            }
        }

        // Runs even when TryGetNextObject returned false, so in that case the original disappears
        // without a replacement.
        go.SetActive(false);
    }
}
