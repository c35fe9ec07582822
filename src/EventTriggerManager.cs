/*
 * Forwards the collider from OnTriggerEnter, and the first contact point from OnCollisionEnter, to
 * callbacks set from outside. Null callbacks passed to the setters are ignored, so a handler once
 * set cannot be cleared through them.
 */
using UnityEngine;
using XLua;

public class EventTriggerManager : MonoBehaviour
{
    System.Action<Collider> m_TriggerEnterCallback;
    System.Action<Vector3> m_CollisionEnterCallback;

    public void SetTriggerEnterCallback(System.Action<Collider> callback)
    {
        if (callback != null)
        {
            m_TriggerEnterCallback = callback;
        }
    }

    public void SetCollisionEnterCallback(System.Action<Vector3> callback)
    {
        if (callback != null)
        {
            m_CollisionEnterCallback = callback;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (m_TriggerEnterCallback != null)
        {
            m_TriggerEnterCallback(other);
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        // Only the first contact point is passed on, and it is read before checking whether a
        // callback is set.
        ContactPoint contact = other.contacts[0];
        Vector3 position = contact.point;
        if (m_CollisionEnterCallback != null)
        {
            m_CollisionEnterCallback(position);
        }
    }

}
