/*
 * Runs the boss Lorraine. Start reports her HP to bossGUI and shows that GUI in FinalStage.
 * startFight begins a loop in which each attack's end calls finishedAttacking, which triggers a
 * random next attack. OnThrowBomb launches a bomb toward the knight's position at that moment.
 * OnHit refreshes the HP display. OnDeath ends the loop, slows time and starts a cutscene chosen
 * by whether the knight already owns the prize weapon.
 */
using UnityEngine;
using MelteLor;

namespace Enemy
{
    // Lorraine, the sea stage's second boss: attacks with her weapon one attack after another and throws bombs at the knight
    public class LorraineLearn : MonoBehaviour
    {
        // Weapon animator triggers, one per attack
        private static readonly string[] attacks = { "ShootWeapon1", "ShootWeapon2", "Bomb" };

        public GameObject bossGUI;
        public int weaponAwardedIndex = 2;

        private GameObject root;
        private LorraineWeapon weapon;
        private bool fighting = false;

        void Start()
        {
            root = GameObject.Find("Root");
            weapon = GetComponentInChildren<LorraineWeapon>();

            bossGUI.SendMessage("BCBossHPUpdate", GetComponent<Enemy>().HP, SendMessageOptions.DontRequireReceiver);
            if (Application.loadedLevelName == "FinalStage")
            {
                bossGUI.SendMessage("BCShowBossGUI", SendMessageOptions.DontRequireReceiver);
            }
        }

        void startFight()
        {
            fighting = true;
            attack();
        }

        // Called by the weapon when an attack animation ends
        public void finishedAttacking()
        {
            if (fighting)
            {
                attack();
            }
        }

        private void attack()
        {
            // Random.Range with ints excludes the maximum, so each of the three triggers is
            // equally likely.
            weapon.GetComponent<Animator>().SetTrigger(attacks[Random.Range(0, attacks.Length)]);
        }

        void OnThrowBomb()
        {
            GameObject bomb = Instantiate(weapon.bomb, weapon.transform.Find("ShotPivot").position, transform.rotation);
            // The target is taken once at the throw, so the bomb does not follow the knight
            // afterwards.
            bomb.GetComponent<LorraineBomb>().destination = GryphonKnight.GryphonKnight.instance.transform.position;
            bomb.transform.parent = root.transform;
        }

        void OnHit()
        {
            bossGUI.SendMessage("BCBossHPUpdate", GetComponent<Enemy>().HP, SendMessageOptions.DontRequireReceiver);
        }

        void OnDeath()
        {
            // Clearing fighting first keeps a finishedAttacking that arrives later from starting
            // another attack.
            fighting = false;
            GetComponent<Animator>().SetBool("Defeated", true);

            root.BroadcastMessage("OnBlink", new object[] { 0f, 0.2f, 0.4f, 0.5f });
            Time.timeScale = 0.3f;
            // The prize cutscene plays only if the inventory lacks weaponAwardedIndex, 2 by
            // default.
            if (!GryphonKnight.GryphonKnight.instance.weaponInventory.ownedItems.Contains(weaponAwardedIndex))
            {
                root.BroadcastMessage("startCutscene", "Lorraine02WeaponPrize");
            }
            else
            {
                root.BroadcastMessage("startCutscene", "Lorraine02WeaponOwned");
            }
            GameState.SetBool("IsHit", false);
        }
    }
}
