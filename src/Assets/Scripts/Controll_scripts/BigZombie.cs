/*
 * Counts the first hit from the car layer as three zombies on the level's car, then makes the body
 * dynamic and pushes it with the collision's relative velocity.
 */
using UnityEngine;

//Big zombie counts as three zombies
public class BigZombie : MonoBehaviour
{
    [Header("Body")]
    [Space(15)]
    public Rigidbody2D _rigidbody2D;

    [Space(15)]
    public bool isGoal = true;

    CarControll carController;

    void Start()
    {
        carController = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>().carController;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Clearing isGoal makes every later hit return here, as does a hit from any other layer.
        if (!isGoal || collision.gameObject.layer != GameController.carAndCarPartsLayerID)
        {
            return;
        }

        RemoveGoal();
        carController.zombiesHit += 3;
        ApplyRagdol(collision.relativeVelocity);
    }

    public void RemoveGoal()
    {
        isGoal = false;
    }

    public void ApplyRagdol(Vector2 force)
    {
        _rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        _rigidbody2D.AddForce(force, ForceMode2D.Impulse);
        gameObject.layer = GameController.ragdollLayerID;
    }
}
