/*
 * Keeps a fairy icon circling its object and, when the squire is at full power, revives the knight
 * after a death. OnBlinkFinish starts the revive: it freezes game time, drains the squire to power
 * 0 and sets healing. Update then heals the knight each frame on real time and plays the healing
 * animation. Once HP reaches the maximum, reviveAndResume restores time, colliders, music and
 * focus and grants a spell of invulnerability. Each revive is counted in the stored bestiary.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FairySquire : MonoBehaviour
{
    public float radius = 1f;
    public float speed = 100f;

    public float healingPerSecond;
    public float healingRotationRatio = 5;
    public float reviveInvulnerabilityTime;
    public float animationFPS;
    public List<Sprite> healingAnimation;
    
    private UnityEngine.Transform icon;
    private Squire squire;
    private GryphonKnight.GryphonKnight knight;
    private UnityEngine.SpriteRenderer healingAnimationRenderer;
    private Animator anim;

    private bool healing;
    private float partialHealing;

    private float degrees;
    
    private GameObject root;
    
    /// <summary>
    /// Real-time stamp of the previous Update, taken from realtimeSinceStartup because
    /// Time.deltaTime is zero while timeScale is 0 during a revive.
    /// </summary>
    private float lastFrameTime;
    private float timeToChangeFrame;
    private int currentAnimationFrame;

    void Start()
    {
        squire = GetComponent<Squire>();
        anim = GetComponent<Animator>();
        icon = transform.Find("Icon");
        knight = GryphonKnight.GryphonKnight.instance;
        healingAnimationRenderer = transform.Find("HealingSurge").GetComponent<SpriteRenderer>();

        root = GameObject.Find("Root");
        lastFrameTime = Time.realtimeSinceStartup;
        timeToChangeFrame = 1 / animationFPS;
    }

    void Update()
    {
        float deltaTime = Time.realtimeSinceStartup - lastFrameTime;
        lastFrameTime = Time.realtimeSinceStartup;

        if (MelteLor.GameState.GetInt("Paused") == 0)
        {
            // While healing, the orbit uses real time multiplied by healingRotationRatio, since
            // game time stands still; otherwise it uses scaled game time.
            float dTime = healing ? speed * deltaTime * healingRotationRatio
            : speed * Time.deltaTime;

            degrees += dTime;
            icon.localPosition = new Vector3(radius * UnityEngine.Mathf.Cos(degrees * Mathf.Deg2Rad),
                radius * UnityEngine.Mathf.Sin(degrees * Mathf.Deg2Rad), 0);

            // The knight may revive only while the squire's level equals its count of power
            // levels, its top level.
            knight.shouldRevive = squire.level == squire.powerLevels.Count;

            if (healing && knight.HP < knight.maximumHP)
                heal(deltaTime);

            // Checked after healing so the frame that fills HP also ends the revive.
            if (knight.HP >= knight.maximumHP && healing)
            {
                reviveAndResume();
            }
        }

    }

    void OnBlinkFinish()
    {
        if (knight.shouldRevive && knight.HP <= 0)
        {
            MelteLor.Achievement.unlockAchievement(AchievementConstants.AC_REVIVE_FAIRY);
            setBestiaryStats();

            root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>().allowNewSounds();
            root.GetComponent<MelteLor.SFXManager>().allowNewSounds();
            root.transform.Find("GlobalSFX").GetComponent<MelteLor.SFXManager>()
                .playSound("Squire_Fairy", gameObject);

            partialHealing = 0;
            healing = true;
            squire.setPower(0);

            // Freezes game time; this component keeps running on real time, and reviveAndResume
            // sets the scale back to 1.
            Time.timeScale = 0;

            currentAnimationFrame = 0;
            timeToChangeFrame = 1/animationFPS;
            healingAnimationRenderer.sprite = healingAnimation[currentAnimationFrame];
        }
    }

    void heal(float dTime)
    {
        // Fractional healing accumulates until whole points can be added. With 3 HP per second and
        // 0.2 s frames, 0.6 adds nothing, then 1.2 adds 1 HP and leaves 0.2.
        partialHealing += healingPerSecond * dTime;
        
        if(partialHealing >= 1)
        {
            knight.HP += Mathf.FloorToInt(partialHealing);
            partialHealing -= Mathf.FloorToInt(partialHealing);
        }
        timeToChangeFrame -= dTime;
        if(timeToChangeFrame <= 0)
        {
            // Wraps to frame 0 after the last sprite: with four sprites, frame 3 goes to 0.
            currentAnimationFrame = currentAnimationFrame > healingAnimation.Count -2 ? 0 : currentAnimationFrame + 1;
            healingAnimationRenderer.sprite = healingAnimation[currentAnimationFrame];
            timeToChangeFrame = 1 / animationFPS;
        }

        root.BroadcastMessage("BCHPUpdate", knight.HP);
    }

    void reviveAndResume()
    {
        healing = false;
        knight.HP = knight.maximumHP;
        
        knight.GetComponent<Animator>().SetTrigger("Revive");
        
        root.GetComponent<MelteLor.SFXManager>().resumeLastMusicPlaying();
        root.BroadcastMessage("BCHPUpdate", knight.HP);

        root.SendMessage("setFocus", root);

        foreach (Collider2D collider in knight.GetComponents<Collider2D>())
            collider.enabled = true;

        foreach (Collider2D collider in knight.GetComponentsInChildren<Collider2D>())
            collider.enabled = true;

        Time.timeScale = 1;

        knight.activateInvulnerability(reviveInvulnerabilityTime);
        knight.invulnerabilityBlink();
        healingAnimationRenderer.sprite = null;
    }

    private void setBestiaryStats()
    {
        string[] storedBestiary = MelteLor.GameState.GetStringArray("SquireActivation");

        // Entries have the form key:count. The first entry containing SquireFound5 has its count
        // raised, so SquireFound5:2 becomes SquireFound5:3, and the array is stored. With no
        // match, a new entry SquireFound5:1 is appended.
        for (int i = 0; i < storedBestiary.Length; i++)
            if (storedBestiary[i].Contains("SquireFound5"))
            {
                int foundTimes = int.Parse(storedBestiary[i].Split(':')[1]) + 1;
                storedBestiary[i] = storedBestiary[i].Split(':')[0] + ":" + foundTimes;

                MelteLor.GameState.SetStringArray("SquireActivation", storedBestiary);
                return;
            }

        List<string> listBestiary = new List<string>(MelteLor.GameState.GetStringArray("SquireActivation"));
        listBestiary.Add("SquireFound5:1");

        MelteLor.GameState.SetStringArray("SquireActivation", listBestiary.ToArray());
    }

    void OnUnequip()
    {
        knight.shouldRevive = false;
    }
}
