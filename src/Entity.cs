using UnityEngine;

/// <summary>
/// Something that can die: it dies when its collider touches the death area of any Water.
/// </summary>
public abstract class Entity : MonoBehaviour
{
    public virtual void FixedUpdate()
    {
        Collider2D coll = GetComponent<Collider2D>();

        foreach (Water water in FindObjectsOfType<Water>())
        {
            if (coll.IsTouching(water.deathArea))
            {
                Dead();
                return;
            }
        }
    }

    public abstract void Dead();
}
