/*
 * Ends a section the first time a Car-tagged object enters this trigger. It locks controls,
 * switches to the result screen, and multiplies the car's velocity by 0.95 each frame until it is
 * at most 1. It then reports the section distance, brakes the car and tells GameController the
 * section is finished. The entered flag makes it fire only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    [Header("Controllers")]
    [Space(15)]
    public LevelController levelController;
    GameController gameController;

    bool entered = false;

    void Start()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Car" && !entered)
        {
            entered = true;
            Rigidbody2D rb2D = collision.gameObject.GetComponent<Rigidbody2D>();

            StartCoroutine(SlowCar(rb2D));
        }
    }

    IEnumerator SlowCar(Rigidbody2D rb2D)
    {
        levelController.LockControlls();
        levelController.levelUIController.SetActualScreen(LevelUIController.ActualScreen.RESULTSCREEN);
            
        // From 20 units per second, this loop takes about 59 frames to get the car down to 1.
        while(rb2D.velocity.magnitude > 1)
        {
            rb2D.velocity = rb2D.velocity * 0.95f;
            yield return null;
        }
        float carDistance = Utils.GetSectionDistance(gameController.actualLevel, gameController.actualSection);
        levelController.CallResultScreenFromSectionEnd(carDistance);
        levelController.carController.ApplyBrakes();
        gameController.FinishSection();
    }
}
