/*
 * Contract for objects that toggle targetability and expose a collider of type T.
 */
using UnityEngine;

public interface ITargetable<T> where T:Collider
{
    void SetIsTargetable(bool isTargetable);
    bool GetIsTargetable();
    T GetCollider();
}
