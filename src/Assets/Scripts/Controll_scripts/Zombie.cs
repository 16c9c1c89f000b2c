/*
 * Counts the first collision from the car layer as one zombie hit on the level's car. It then
 * switches to the ragdoll layer and pushes the body with the collision's relative velocity.
 */
using UnityEngine;

public class Zombie : MonoBehaviour
{
    [Header("Body")]
    [Space(15)]
    public Rigidbody2D _rigidbody2D;

    [Header("Goal")]
    [Space(15)]
    public bool isGoal = true;

    CarControll carController;

    void Start()
    {
        // LevelController sets this field when it spawns the car in its Awake.
        carController = GameObject.FindGameObjectWithTag("LevelController").GetComponent<LevelController>().carController;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (isGoal && collision.gameObject.layer == GameController.carAndCarPartsLayerID)
        {
            RemoveGoal();
            carController.zombiesHit += 1;
            ApplyRagdol(collision.relativeVelocity);
        }
    }

    //Zombie no longer counts when the car hits it
    public void RemoveGoal()
    {
        isGoal = false;
    }

    public void ApplyRagdol(Vector2 force)
    {
        // From here on, contacts follow the ragdoll layer's collision rules.
        gameObject.layer = GameController.ragdollLayerID;
        _rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
        _rigidbody2D.AddForce(force, ForceMode2D.Impulse);
    }
}
