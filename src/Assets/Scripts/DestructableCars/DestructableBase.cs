/*
 * A breakable object that swaps its body for fragment objects once hit hard enough. A car-layer
 * hit faster than destructionImpulse, or its own speed above three times that when it meets the
 * ground, calls BrakeObject. BrakeObject hides the mesh and collider, activates each fragment with
 * a velocity derived from the stored velocity, and makes the body static. Indestructible on each
 * fragment counts fragments leaving view. Once all have gone, RestoreGameObject deactivates this
 * object and resets the fragment positions saved in Start.
 */
using UnityEngine;

public class DestructableBase : MonoBehaviour
{
    [Header("Fragments")]
    public GameObject[] fragments;
    public Rigidbody2D[] fragmentRigidBodies ;

    public int fragmentsCount;
    public int disabledFragmentsOnScene;

    Vector2 relativeVelocity;
    Vector2[] fragmentsLocalPosition;

    [Header("Audio")]
    [Space(15)]
    public AudioSource audioSource;
    public AudioClip audioClip;

    [Header("Destruction Settings")]
    [Space(15)]
    public float destructionImpulse = 10000f;

    [Header("Components")]
    [Space(15)]
    public Rigidbody2D _rigidbody2D;
    public BoxCollider2D _boxCollider2D;
    public MeshRenderer _meshRenderer;

    [Header("Controllers")]
    [Space(15)]
    public CarControll carController;

    void Start()
    {
        // Needs a scene object tagged LevelController with a LevelController component to exist at
        // Start.
        carController = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>().carController;

        fragmentsCount = fragments.Length;
        disabledFragmentsOnScene = 0;

        fragmentsLocalPosition = new Vector2[fragmentsCount];
        for(int i = 0; i < fragments.Length; i++)
        {
            fragmentsLocalPosition[i] = fragments[i].transform.localPosition;
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.layer != GameController.groundLayerID)
        {
            // This stored velocity is what BrakeObject later spreads across the fragments.
            relativeVelocity = collision.otherRigidbody.velocity;

            if (relativeVelocity.magnitude > destructionImpulse && collision.gameObject.layer == GameController.carAndCarPartsLayerID)
            {
                // Smashing through slows the car. With slowCoef 0.5 its velocity is multiplied by
                // 0.6, and the factor is clamped to 0..1.
                float t = Mathf.Clamp01(carController.slowCoef + 0.1f);
                carController._rigidbody2D.velocity *= t;
                BrakeObject();
            }
        }
        else if (collision.gameObject.layer == GameController.groundLayerID)
        {
            if(_rigidbody2D.velocity.magnitude > destructionImpulse * 3)
            {
                BrakeObject();
            }
        }
    }

    public void OnBecameVisible()
    {
        if (_rigidbody2D.IsSleeping())
        {
            _rigidbody2D.WakeUp();
        }
    }

    public void OnBecameInvisible()
    {
        if (_rigidbody2D.IsAwake())
        {
            _rigidbody2D.Sleep();
        }
    }

    public void BrakeObject()
    {
        _meshRenderer.enabled = false;
        _boxCollider2D.enabled = false;

        if (GameProperties.isSoundsEnabled)
        {
            audioSource.PlayOneShot(audioClip, UnityEngine.Random.Range(0.35f, 0.5f));
        }

        for (int i = 0; i < fragments.Length; i++)
        {
            fragments[i].gameObject.SetActive(true);
            // Each fragment gets the stored velocity times a random 1.2 to 2. It is then scaled
            // component-wise by the cos and sin of a random angle between PI/10 and PI/3.
            fragmentRigidBodies[i].velocity = (relativeVelocity.normalized * relativeVelocity.magnitude) * UnityEngine.Random.Range(1.2f, 2f) * InsideArc();
            fragmentRigidBodies[i].angularVelocity = UnityEngine.Random.Range(20f, 60f);
        }

        _rigidbody2D.bodyType = RigidbodyType2D.Static;
    }

    Vector2 InsideArc()
    {
        float angle = UnityEngine.Random.Range(Mathf.PI / 10, Mathf.PI / 3);
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
    }

    /// <summary>
    /// Reached through Indestructible once every fragment has left view. It deactivates the object
    /// and restores the renderer, collider, dynamic body, counter and fragment local positions.
    /// </summary>
    public void RestoreGameObject()
    {
        this.gameObject.SetActive(false);
        disabledFragmentsOnScene = 0;
        _meshRenderer.enabled = true;
        _boxCollider2D.enabled = true;
        _rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        for (int i = 0; i < fragments.Length; i++)
        {
            fragments[i].transform.localPosition = fragmentsLocalPosition[i];
        }
    }
}
