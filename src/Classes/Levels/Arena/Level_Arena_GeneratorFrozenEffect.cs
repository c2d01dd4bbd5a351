/*
 * Tracks a freeze meter on a generator. AddEffectAmount raises it and grows ice cubes taken from
 * iceCubeParent's children. Reaching maxEffectAmount calls SetStatusEffect, which freezes the
 * generator: it stops electricity, cable particles, cable death triggers and audio, and swaps in
 * the frozen material. While the generator is not frozen, Update drains the meter once two seconds
 * pass without a hit. Awake registers the component in the shared static list
 * Level_Manager.objectStatusEffects. DisableGenerator shuts the generator down for good and turns
 * AddEffectAmount into a no-op.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tesla coil status effect for the generators in the Goliswath arena
/// </summary>


public class Level_Arena_GeneratorFrozenEffect : MonoBehaviour, ILevelObjectStatusEffect {

    public Collider hitBox;
    public MeshRenderer meshRenderer;
    public Color frozenColor;
    public Material frozenMaterial;
    public ParticleSystem electroParticles;
    public Transform iceCubeParent;
    public ParticleSystem[] cableParicles;
    public Collider[] cableDeathTriggers;
    public AudioSource enabledAudio;
    /// <summary>
    /// Meter value at which the generator freezes. It is also the divisor for the cube index and
    /// colour blend, so it should be above zero.
    /// </summary>
    public int maxEffectAmount;
    public float meltDelay = 10.0f;

    protected int m_curEffectAmount;
    protected bool m_statusEffectActive;

    private Material m_defaultMaterial;
    private Color m_defaultColor;
    private GameObject[] m_iceCubes;
    private ScaleTransform[] m_scaleScripts;
    private float m_lastHitTimer;
    private float m_meltTimer;
    private bool m_isEnabled;

    public bool StatusEffectActive
    {
        get { return m_statusEffectActive; }
    }

    void Awake () {

        m_isEnabled = true;

        // The default colour and material are captured before any change, so ResetStatusEffect and
        // DisableGenerator can restore them.
        m_defaultColor = meshRenderer.material.GetColor ("_Color");
        m_defaultMaterial = meshRenderer.material;

        m_iceCubes = new GameObject[iceCubeParent.childCount];
        m_scaleScripts = new ScaleTransform[m_iceCubes.Length];

        for (int i = 0; i < iceCubeParent.childCount; i++) {

            m_iceCubes[i] = iceCubeParent.GetChild (i).gameObject;
            // Each cube gets a ScaleTransform at runtime and starts hidden, so the array indices
            // match the child order.
            m_scaleScripts[i] = m_iceCubes[i].AddComponent <ScaleTransform> ();
            m_iceCubes[i].SetActive (false);

        }

        // The shared list is created lazily by the first generator, and the Contains check keeps
        // duplicates out.
        if (Level_Manager.objectStatusEffects == null) Level_Manager.objectStatusEffects = new List <ILevelObjectStatusEffect> ();
        if (!Level_Manager.objectStatusEffects.Contains (this)) Level_Manager.objectStatusEffects.Add (this);
    }

    void OnEnable () {

    }

    void OnDisable () {

    }

    void OnDestroy () {

    }

    void Start () {

        enabledAudio.Play ();

    }

    void Update () {

        // m_lastHitTimer is not refreshed by SubEffectAmount. After two quiet seconds the meter
        // therefore drops by one every frame until it reaches zero; a meter of 5 empties in about
        // five frames.
        if (!StatusEffectActive && m_curEffectAmount > 0) {

            if (m_lastHitTimer < 0) {

                SubEffectAmount (1);

            }


            m_lastHitTimer -= Time.deltaTime;
        }


    }

    #region ILevelObjStatEffect implelentation

    public Collider GetCollider () {

        return hitBox;
    }

    public void AddEffectAmount (int amount) {

        // After DisableGenerator, hits no longer change the meter.
        if (!m_isEnabled) return;

        m_curEffectAmount += amount;

        // The meter is clamped at the maximum. On the first time it gets there, every cube is
        // shown and the freeze is applied.
        if (m_curEffectAmount >= maxEffectAmount) {

            m_curEffectAmount = maxEffectAmount;

            if (!m_statusEffectActive) {

                for (int i = 0; i < m_iceCubes.Length; i++) {

                    m_iceCubes[i].SetActive (true);

                }


                SetStatusEffect ();
            }


        }

        else {

            // Picks the cube for the current fill. With 5 cubes, max 10 and amount 6, Lerp(0, 4,
            // 0.6) is 2.4, which truncates to 2. Large jumps can skip cubes, and those stay hidden
            // until the freeze shows them all.
            int range = (int) Mathf.Lerp (0, (float) m_iceCubes.Length - 1, (float) m_curEffectAmount / (float) maxEffectAmount);

            if (!m_iceCubes[range].activeInHierarchy) {

                m_iceCubes[range].SetActive (true);
                m_scaleScripts[range].StartScale (0.1f, 1.0f, 0.3f, false);



            }

        }

        // A negative amount can push the meter below zero, so it is clamped before the colour
        // blend.
        if (m_curEffectAmount < 0) m_curEffectAmount = 0;


        // The tint moves toward frozenColor in proportion to the meter, so 6 of 10 is 60 percent
        // of the way. Each hit also restarts the two-second drain delay.
        meshRenderer.material.SetColor ("_Color", Color.Lerp (m_defaultColor, frozenColor, m_curEffectAmount / (float) maxEffectAmount));
        m_lastHitTimer = 2.0f;

    }

    public void SubEffectAmount (int amount) {

        // A full meter is never drained; the early return keeps a frozen generator frozen.
        if (m_curEffectAmount >= maxEffectAmount) {

            m_curEffectAmount = maxEffectAmount;
            return;
        }

        m_curEffectAmount -= amount;

        if (m_curEffectAmount < 0) {

            for (int i = 0; i < m_iceCubes.Length; i++) {

                m_iceCubes[i].SetActive (false);

            }

            m_curEffectAmount = 0;

        } else {

            // Uses the same index formula as AddEffectAmount, and shrinks the cube for the new
            // fill from its current scale to 0.1 over 0.3.
            int range = (int) Mathf.Lerp (0, (float) m_iceCubes.Length - 1, (float) m_curEffectAmount / (float) maxEffectAmount);
            m_scaleScripts[range].StartScale (m_iceCubes[range].transform.localScale.x, 0.1f, 0.3f, true);

        }

        meshRenderer.material.SetColor ("_Color", Color.Lerp (m_defaultColor, frozenColor, m_curEffectAmount / (float) maxEffectAmount));
    }

    /// <summary>
    /// Forces every cube to full scale, overriding any in-progress scaling, before the frozen
    /// material is applied.
    /// </summary>
    public void SetStatusEffect () {

        m_statusEffectActive = true;

        electroParticles.Stop ();

        for (int i = 0; i < m_iceCubes.Length; i++) {

            m_iceCubes[i].SetActive (true);
            m_iceCubes[i].transform.localScale = Vector3.one;
        }

        for (int i = 0; i < cableParicles.Length; i++) {

            cableParicles[i].Stop ();

        }

        for (int i = 0; i < cableDeathTriggers.Length; i++) {

            cableDeathTriggers[i].gameObject.SetActive (false);
        }

        enabledAudio.Stop ();

        meshRenderer.material = frozenMaterial;

        m_meltTimer = meltDelay;
    }

    /// <summary>
    /// Clears the meter and restores particles, audio, cables and material; unlike AddEffectAmount,
    /// it does not check m_isEnabled.
    /// </summary>
    public void ResetStatusEffect () {

        m_statusEffectActive = false;
        m_curEffectAmount = 0;

        electroParticles.Play ();
        enabledAudio.Play ();

        for (int i = 0; i < m_iceCubes.Length; i++) {

            m_iceCubes[i].SetActive (false);

        }

        for (int i = 0; i < cableParicles.Length; i++) {

            cableParicles[i].Play ();

        }

        for (int i = 0; i < cableDeathTriggers.Length; i++) {

            cableDeathTriggers[i].gameObject.SetActive (true);
        }


        meshRenderer.material = m_defaultMaterial;
    }

    #endregion

    /// <summary>
    /// One-way shutdown. Setting enabled to false stops Update, and m_isEnabled blocks further
    /// hits. StatusEffectActive keeps whatever value it had.
    /// </summary>
    public void DisableGenerator () {

        if (m_isEnabled) {

            electroParticles.Stop ();
            enabledAudio.Stop ();

            for (int i = 0; i < m_iceCubes.Length; i++) {

                m_iceCubes[i].SetActive (false);

            }

            for (int i = 0; i < cableParicles.Length; i++) {

                cableParicles[i].Stop ();

            }

            for (int i = 0; i < cableDeathTriggers.Length; i++) {

                cableDeathTriggers[i].gameObject.SetActive (false);
            }

            meshRenderer.material = m_defaultMaterial;
            m_isEnabled = false;

            enabled = false;
        }

    }
}
