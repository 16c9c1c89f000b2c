/*
 * Shoots zombies that enter the gun's trigger box. Each hit with ammunition left spends one round,
 * spawns a brief muzzle flash and sound, updates the ammo text and sends the zombie into ragdoll
 * with a random force. Regular zombies add 1 to the car's zombiesGunHit and big zombies add 3. A
 * zombie-layer object with neither component still uses up a round.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class Gun : MonoBehaviour
{
    public int ammunation;
    public Transform firePoint;
    public Transform muzzleFlashPrefab;

    [Header("Audio")]
    [Space(15)]
    public AudioSource gunAudioSource;
    public AudioClip gunFireAudio;

    [Header("Controllers")]
    [Space(15)]
    public LevelUIController levelUIController;
    public CarControll carController;

    BoxCollider2D _boxCollider2D;

    Vector2 shotForce;
    void Start()
    {
        _boxCollider2D = GetComponent<BoxCollider2D>();
        // Forced to a trigger so zombies pass through it and only raise OnTriggerEnter2D.
        _boxCollider2D.isTrigger = true;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == GameController.zombieLayerID && ammunation > 0)
        {
            ammunation--;
            Effect();
            levelUIController.UpdateAmmunationText(ammunation);

            if (collision.gameObject.GetComponent<Zombie>())
            {
                Zombie actualZombie = collision.gameObject.GetComponent<Zombie>();
                actualZombie.RemoveGoal();
                // Knock-back is random, with x between 65 and 85 and y between 60 and 80. Big
                // zombies get the smaller ranges below.
                shotForce = new Vector2(UnityEngine.Random.Range(65f, 85f), UnityEngine.Random.Range(60f, 80f));
                actualZombie.ApplyRagdol(shotForce);
                carController.zombiesGunHit += 1;
            }
            else if (collision.gameObject.GetComponent<BigZombie>())
            {
                shotForce = new Vector2(UnityEngine.Random.Range(45f, 65f), UnityEngine.Random.Range(35f, 70f));
                BigZombie actualZombie = collision.gameObject.GetComponent<BigZombie>();
                actualZombie.RemoveGoal();
                actualZombie.ApplyRagdol(shotForce);
                carController.zombiesGunHit += 3;
            }
        }
    }

    void Effect()
    {
        // Parenting the flash to firePoint keeps it attached to the gun as the car moves, and it
        // is destroyed after 0.05 s.
        Transform muzzleFlashGO = Instantiate(muzzleFlashPrefab, firePoint.position, firePoint.rotation);
        muzzleFlashGO.parent = firePoint;

        if (GameProperties.isSoundsEnabled)
        {
            float volume = UnityEngine.Random.Range(0.9f, 1f);
            float randomPitch = UnityEngine.Random.Range(1f, 1.7f);
            gunAudioSource.pitch = randomPitch;
            gunAudioSource.PlayOneShot(gunFireAudio, volume);
        }

        Destroy(muzzleFlashGO.gameObject, 0.05f);
    }
}
