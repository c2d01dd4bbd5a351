/*
 * Boss health that never dies outright: once damage brings it to jumpDownHealth or below, it
 * completes the boss objective and advances the level objective. Spawn makes its room current and
 * registers itself there, and damage is ignored while it is not targetable. The other overrides
 * only forward to the base class.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enemy_Boss_BigBoss_Health : Enemy_Health_Base, ITargetable<Collider>
{
    public Level_Skytek_DefeatBossObjective bossObjective;
    public int jumpDownHealth = 10;
    public Level_Room room;

    /// <summary>
    /// Set on the first drop to jumpDownHealth and never cleared in this class, so SetDamage calls
    /// Kill only once.
    /// </summary>
    private bool m_killed;

    protected override void Awake () {
        base.Awake();
    }
    
    protected override void OnEnable () {
        base.OnEnable();
    }
    
    protected override void OnDisable () {
        base.OnDisable();
    }
    
    protected override void OnDestroy () {
        base.OnDestroy();
    }

    protected override void Start () {
        base.Start();
    }

    protected override void Update () {
        base.Update();
    }
    public override void Spawn()
    {
        base.Spawn();
        if (Level_Manager.Instance.CurrentRoom != room)
        {
            Level_Manager.Instance.SetCurrentRoom(room);
        }
        // The list is created on first use and this health is added only if missing, so spawning
        // again after a respawn adds no duplicate.
        if (room.HealthList == null)
        {
            room.HealthList = new List<Enemy_Health_Base>();
        }
        if (!room.HealthList.Contains(this))
        {
            room.HealthList.Add(this);
        }
    }

    public override void SetDamage(int amount, bool damagedByPlayer)
    {
        if (!m_isTargetable)
        {
            return;
        }

        // A negative amount heals, capped at maxHealth. Example: with jumpDownHealth 10, health 25
        // taking 20 leaves 5 and triggers Kill; later hits only report the hit.
        m_curHealth -= amount;
        if (m_curHealth > maxHealth)
        {
            m_curHealth = maxHealth;
        }

        if (m_curHealth <= jumpDownHealth && !m_killed)
        {
            m_killed = true;
            Kill(true);
        }
        else if (damagedByPlayer)
        {
            OnHitByPlayer(hitDirection);
        }
    }

    public override void Kill(bool spawnRagdoll)
    {
        // The base Kill is not called, so spawnRagdoll is unused and nothing here removes the
        // boss.
        bossObjective.SetComplete();
        Level_Manager.Instance.SetNextObjective();
    }

    public override Collider GetCollider()
    {
        return base.GetCollider();
    }

    public override void SetIsTargetable(bool isTargetable)
    {
        base.SetIsTargetable(isTargetable);
    }

    public override bool GetIsTargetable()
    {
        return base.GetIsTargetable();
    }

    protected override void OnHitByPlayer(Vector3 hitDirection)
    {
        base.OnHitByPlayer(hitDirection);
    }
}
