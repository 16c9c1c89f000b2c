/*
 * Runs on each fragment. When one leaves view it sleeps, deactivates and counts itself on its
 * DestructableBase, which restores the whole object once the count equals fragmentsCount.
 */
using UnityEngine;

public class Indestructible : MonoBehaviour
{
    public DestructableBase destructableBase;
    public Rigidbody2D _rigidbody2D;

    void OnBecameInvisible()
    {
        destructableBase.disabledFragmentsOnScene++;
        _rigidbody2D.Sleep();

        if (destructableBase.fragmentsCount == destructableBase.disabledFragmentsOnScene)
        {
            destructableBase.RestoreGameObject();
        }

        this.gameObject.SetActive(false);
    }

    public void OnBecameVisible()
    {
        if (_rigidbody2D.IsSleeping())
        {
            _rigidbody2D.WakeUp();
        }
    }
}
