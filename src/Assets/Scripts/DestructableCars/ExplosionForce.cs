/*
 * Explodes when something hits it faster than explosionImpuls. DoExplosion re-rolls the blast
 * values, disables the trigger box, may start a short slow-motion dip, and starts WaitAndExplode.
 * That coroutine waits one physics step, then plays the effect and one of two sounds. It breaks
 * each destructible and ragdolls each zombie inside the radius, then pushes every body found by a
 * fresh overlap query and hides the barrel graphics. doExplosion lets the collision path fire only
 * once, while the public DoExplosion can also be called directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosionForce : MonoBehaviour
{
    [Header("Properties")]
    [Space(15)]
    public float force = 50f;
    public float radius = 5f;
    public float upliftModifer = 5f;
    public float explosionImpuls = 5f;
    [Space(15)]
    public GameObject barelGraphics;

    public GameObject explosionGameObject;
    public ParticleSystem explosionParticles;

    [Header("Audio")]
    [Space(15)]
    public AudioSource explosionAudioSource;
    public AudioClip explosionAudio1;
    public AudioClip explosionAudio2;

    [Header("Trigger Collider")]
    public BoxCollider2D bx2D;

    bool doExplosion = true;

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (!doExplosion)
        {
            return;
        }

        Vector2 relativeVelocity = collision.relativeVelocity;
        if (relativeVelocity.magnitude > explosionImpuls)
        {
            doExplosion = false;
            DoExplosion(relativeVelocity.magnitude);
        }
    }

    void PlayExplosionSound()
    {
        if (!GameProperties.isSoundsEnabled)
        {
            return;
        }

        float volume = UnityEngine.Random.Range(0.6f, 0.75f);
        // The integer overload excludes the upper bound, so ran is 0 or 1 with equal chance.
        int ran = UnityEngine.Random.Range(0, 2);

        if (ran == 0)
        {
            explosionAudioSource.PlayOneShot(explosionAudio1, volume);
        }
        else
        {
            explosionAudioSource.PlayOneShot(explosionAudio2, volume);
        }
    }

    public void DoExplosion(float collisionMagnitude)
    {

        // The inspector values are overwritten at each explosion. For example, force always ends
        // up between 5 and 8.
        force = UnityEngine.Random.Range(5f, 8f);
        radius = UnityEngine.Random.Range(5f, 9f);
        upliftModifer = UnityEngine.Random.Range(1.5f, 2.1f);
        explosionImpuls = UnityEngine.Random.Range(2f, 2.3f);

        bx2D.enabled = false;

        // Only impacts stronger than 10 can trigger slow motion, and then with a 40% chance.
        if (collisionMagnitude > 10f && UnityEngine.Random.Range(0, 100) < 40)
        {
            SlowMotionEffect();
        }

        StartCoroutine(WaitAndExplode());
    }

    void SlowMotionEffect()
    {
        // Time scale eases from 1 to 0.15 over 0.2 s. A second tween, delayed 2 s, brings it back
        // over 0.4 s, and its completion sets exactly 1.
        LeanTween.value(1, 0.15f, 0.2f).setOnUpdate((float timeScale) =>
        {
            Time.timeScale = timeScale;
        });

        LeanTween.value(0.15f, 1, 0.4f).setOnUpdate((float timeScale) =>
        {
            Time.timeScale = timeScale;
        }).setOnComplete(() =>
        {
            Time.timeScale = 1f;
        }).setDelay(2);
    }

    IEnumerator WaitAndExplode()
    {
        // The blast runs after the next physics step rather than inside the collision callback.
        yield return new WaitForFixedUpdate();

        Collider2D[] collidersBeforeDestruction = Physics2D.OverlapCircleAll(transform.position, radius);
        explosionGameObject.transform.position = transform.position;
        explosionParticles.Play();

        PlayExplosionSound();

        int collidersCount = collidersBeforeDestruction.Length;

        for (int i = 0; i < collidersCount; i++)
        {
            // Destructibles break first and zombies get a zero-force ragdoll, so the push loop
            // below can then move them.
            if(collidersBeforeDestruction[i].gameObject.layer == GameController.destObjLayerID)
            {
                collidersBeforeDestruction[i].gameObject.GetComponent<DestructableBase>().BrakeObject();
            }

            if(collidersBeforeDestruction[i].gameObject.layer == GameController.zombieLayerID)
            {
                Zombie zombieContoll = collidersBeforeDestruction[i].gameObject.GetComponent<Zombie>();
                if(zombieContoll != null)
                {
                    zombieContoll.ApplyRagdol(Vector2.zero);
                }
            }
        }

        // A second query runs here instead of reusing the first list, so it can include objects
        // activated by the breaks above.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, radius);
        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].GetComponent<Rigidbody2D>())
            {
                AddExplosionForce(colliders[i].GetComponent<Rigidbody2D>(), force, transform.position, radius, upliftModifer);
            }
        }

        barelGraphics.SetActive(false);
    }

    /// <summary>
    /// Pushes the body away from the centre with an impulse that fades linearly with distance. With
    /// force 6, radius 6 and a body 3 away, wearoff is 0.5 and the impulse is 3. The uplift is a
    /// continuous upward force whose factor does not depend on distance: for example, 1 − 1.8/6 =
    /// 0.7 gives 6 × 0.7 = 4.2.
    /// </summary>
    void AddExplosionForce(Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius, float upliftModifier = 0.0F)
    {
        var dir = (body.transform.position - explosionPosition);
        float wearoff = 1 - (dir.magnitude / explosionRadius);
        Vector3 baseForce = dir.normalized * explosionForce * wearoff;
        baseForce.z = 0f;
        body.AddForce(baseForce, ForceMode2D.Impulse);

        if (upliftModifier != 0)
        {
            float upliftWearoff = 1 - upliftModifier / explosionRadius;
            Vector3 upliftForce = Vector2.up * explosionForce * upliftWearoff;
            upliftForce.z = 0f;
            body.AddForce(upliftForce);
        }
    }
}
