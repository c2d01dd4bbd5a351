/*
 * Contract for level objects holding a status effect amount that can be set or reset.
 */
using UnityEngine;

public interface ILevelObjectStatusEffect
{
    bool StatusEffectActive{get;}
    Collider GetCollider();
    void AddEffectAmount(int amount);
    void SubEffectAmount(int amount);
    void SetStatusEffect();
    void ResetStatusEffect();
}
