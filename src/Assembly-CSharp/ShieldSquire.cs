/*
 * Keeps the knight invulnerable while the squire has power and lets the squire absorb hits at the
 * cost of its power. Each frame, Update reapplies invulnerability and the Active animation flag
 * unless a hit animation or a potion's invulnerability is in progress, and it orbits the icon
 * while the level is above 0. BCKnightHit plays the hit feedback, counts the use and spends power.
 * invulnerabilityActive and invulnerabilityOver pause the shield for a potion and restore it
 * afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShieldSquire : MonoBehaviour
{
    public float radius = 1f;
    public float speed = 100f;

    private UnityEngine.Transform icon;
    private Squire squire;
    private Animator anim;
    private UnityEngine.GameObject shotPivot;

    private bool isAnimating;

    private bool invulByPotion = false;

    public float inicialLocalPositionZ = 0f;
    private float degrees;

    // Use this for initialization
    void Start()
    {
        squire = GetComponent<Squire>();
        anim = GetComponent<Animator>();
        icon = transform.Find("Icon");

        // The public value is overwritten with the icon's starting depth, and the orbit keeps the
        // icon at that depth.
        inicialLocalPositionZ = icon.transform.localPosition.z;
    }

    void Update()
    {
        anim.SetBool("Active", false);

        // Check if should shield

        if (squire.level > 0 && !isAnimating && !invulByPotion)
        {
            GryphonKnight.GryphonKnight.instance.activateInvulnerability();
            anim.SetBool("Active", true);
        }
        else if (squire.level > 0 && isAnimating 
            && !GryphonKnight.GryphonKnight.instance.isInvulnerable )
        {
            // After a hit, isAnimating stays set until the knight's invulnerability from the hit
            // runs out; then the shield is raised again and the flag cleared.
            GryphonKnight.GryphonKnight.instance.activateInvulnerability();
            isAnimating = false;
        }

        //Posicionamiento Squire
        if (squire.level > 0)
        {
            degrees += speed * Time.deltaTime;
            icon.localPosition = new Vector3(
                radius * UnityEngine.Mathf.Cos(degrees*Mathf.Deg2Rad),
                radius * UnityEngine.Mathf.Sin(degrees*Mathf.Deg2Rad),
                inicialLocalPositionZ);
        }
    }

    void BCKnightHit()
    {
        // The hit is ignored if a previous hit is still animating, the squire has no power, an
        // Invulnerability(Clone) object exists, or the lance is charging.
        if (isAnimating || squire.level <= 0)
            return;

        if (GameObject.Find("Invulnerability(Clone)") != null)
            return;

        GryphonKnight.LanceCharge lc =
            GryphonKnight.GryphonKnight.instance.weaponInUse.GetComponent<GryphonKnight.LanceCharge>();

        if (lc != null && lc.chargingLance)
            return;

        GameObject root = GameObject.Find("Root");

        isAnimating = true;

        root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().playSound("Squire_ShieldHit", gameObject);

        setBestiaryStats();

        anim.SetTrigger("Hit");
        icon.GetComponent<Animator>().SetTrigger("Hit");

        GryphonKnight.GryphonKnight.instance.activateInvulnerability();
        GryphonKnight.GryphonKnight.instance.invulnerabilityBlink();

        // Spends the squire's power through losePower; once the level is 0, Update no longer
        // raises the shield.
        squire.losePower();

        MelteLor.Achievement.addStat(AchievementConstants.ST_SHIELD_USED, 1);
    }

    void invulnerabilityActive()
    {
        anim.SetBool("Active", false);
        invulByPotion = true;
    }

    void invulnerabilityOver()
    {
        if(squire.level > 0 )
            anim.SetBool("Active", true);

        invulByPotion = false;
    }

    private void setBestiaryStats()
    {
        string[] storedBestiary = MelteLor.GameState.GetStringArray("SquireActivation");

        for (int i = 0; i < storedBestiary.Length; i++)
            if (storedBestiary[i].Contains("SquireFound0"))
            {
                int foundTimes = int.Parse(storedBestiary[i].Split(':')[1]) + 1;
                storedBestiary[i] = storedBestiary[i].Split(':')[0] + ":" + foundTimes;

                MelteLor.GameState.SetStringArray("SquireActivation", storedBestiary);
                return;
            }

        List<string> listBestiary = new List<string>(MelteLor.GameState.GetStringArray("SquireActivation"));
        listBestiary.Add("SquireFound0:1");

        MelteLor.GameState.SetStringArray("SquireActivation", listBestiary.ToArray());
    }
}
