/*
 * Plays scripted boss fights frame by frame and checks animator flags, state-machine states,
 * positions, HP and logged sounds. Five builders take a stage root, lay out an arena of named
 * points, prefabs and tuned fields, and return the boss component. Each fight test passes a
 * builder to Boss.Fight, then interleaves Engine stepping, Boss.Until waits and SendMessage calls
 * that stand in for animation events, in the order the clips would raise them. The rule tests at
 * the end reuse the builders and override a few fields in a lambda first. Engine.log is shared,
 * and both the sound checks and the exception check read it.
 */
using System.Collections.Generic;
using MelteLor;
using UnityEngine;
using Xunit;

// Boss fights J43 Zafira, J44 War Elephant, J45 Asterion's actor, J46 Giant, J47 Dawid Melekh, J48 Dragon and the dragon stones, and the rules they rest on.
public class BossTests3
{
	/// <summary>
	/// Matches a substring of any logged line, so a longer sound name that starts with the one
	/// asked for also counts as sounded.
	/// </summary>
	static bool Sounded(string sound)
	{
		return Engine.log.Exists(line => line.Contains("[sound] " + sound));
	}

	// Zafira on her scorpion between four bounds, the return point, a prisoner under her actor and the pegasus.
	static ZafiraFaris BuildZafira(Transform root)
	{
		// The bounds span x -6 to 6 and y -3 to 3, with the ground at -3. J43 asserts she slashes
		// at x -6, tops out at y 3 and lands back at -3, so these numbers and those asserts must
		// change together.
		Transform arena = Game.Obj("ZafiraArena", root).transform;
		Boss.Point("LeftBound", arena, -6, -3);
		Boss.Point("RightBound", arena, 6, -3);
		Boss.Point("TopBound", arena, 0, 3);
		Boss.Point("BottomBound", arena, 0, -3);
		// J43 waits for her position to equal this point exactly after the death clip, so it has
		// to lie on the ground line at y -3.
		Boss.Point("ReturnPoint", arena, 5, -3);
		// The 20 is the starting HP that J43 counts down: 5 shots leave 15, and 15 more bring her
		// to 0.
		GameObject body = Boss.Body("Zafira", arena, 2, -3, 20, "ArabicKnightBossBeaten", typeof(ZafiraActor));
		ZafiraFaris zafira = body.AddComponent<ZafiraFaris>();
		Boss.Machine(body, "", null, new[] { "Talking", "Running", "Hiding", "Jumping", "Dying" });
		Boss.Moves(body, zafira, "PrepareSlash:prepareSlash", "Run:run", "Shoot:shoot", "Follow:follow", "Jump:jump", "Return:deathReturn");
		Game.Obj("ScorpionProjectilePivot", body.transform);
		Game.Obj("SwordProjectilePivot", body.transform);
		Game.Obj("PrisionerPivot", body.transform);
		zafira.bossGUI = Boss.gui;
		zafira.scorpionDecoy = Stage.Prefab(Stage.Sprite("ScorpionDecoy", null));
		zafira.scorpionProjectile = Stage.Prefab(Stage.Sprite("ScorpionProjectile", null));
		// Both projectile prefabs carry ZafiraProjectile, the scorpion one at speed 5 and the
		// sword one at 8. J43 only looks for the sword clone after OnSlash.
		zafira.scorpionProjectile.AddComponent<ZafiraProjectile>().speed = 5;
		zafira.swordProjectile = Stage.Prefab(Stage.Sprite("SwordProjectile", null));
		zafira.swordProjectile.AddComponent<ZafiraProjectile>().speed = 8;
		zafira.runSpeed = 8;
		zafira.burrowSpeed = 3;
		// The chained assignment gives the jump and the fall the same speed of 12.
		zafira.jumpSpeed = zafira.fallingSpeed = 12;
		zafira.timeToBurrow = 1.5f;
		zafira.timeToJump = 0.5f;
		zafira.returnDuration = 0.5f;
		zafira.returnGravity = 10;
		zafira.shootCooldown = 0.5f;
		zafira.slashGroundCooldown = zafira.slashAirCooldown = 0.2f;
		zafira.slashGroundPrepareTime = zafira.slashAirPrepareTime = 0.1f;
		// The prisoner needs a Rigidbody2D because J43 reads its velocity. Its speed of (4, 0) is
		// why the test expects a positive x velocity one frame after release.
		GameObject prisoner = Stage.Prefab(Stage.Sprite("RunningPrisioner", null));
		prisoner.AddComponent<Rigidbody2D>();
		prisoner.AddComponent<RunningPrisionerZafira>().speed = new Vector2(4, 0);
		body.GetComponent<ZafiraActor>().runningPrisioner = prisoner;
		// The pegasus sits under the root rather than the arena, and J43 finds it by the bare name
		// "Pegasus".
		Stage.Sprite("Pegasus", root).AddComponent<Animator>().gameObject.AddComponent<Pegasus>();
		return zafira;
	}

	[Fact]
	public void J43_ZafiraRunsBurrowsLeapsAndDies()
	{
		Game.Fresh();
		ZafiraFaris zafira = Boss.Fight("Zafira", BuildZafira, "ArabicKnight02WeaponPrize", "ArabicKnight02WeaponOwned");
		Animator animator = zafira.GetComponent<Animator>();
		StateMachine machine = zafira.GetComponent<StateMachine>();

		// runs to the far bound and slashes there
		Assert.Equal("Running", machine.getCurrentState().name);
		Assert.True(animator.GetBool("Walk"));
		Boss.Until(() => animator.GetBool("AttackSword"));
		// She starts at x 2 and ends at the left bound, -6. Precision 0 rounds both values to
		// whole units, so small overshoots still pass.
		Assert.Equal(-6, zafira.transform.position.x, 0);
		zafira.SendMessage("OnSlash");
		Assert.NotNull(GameObject.Find("SwordProjectile(Clone)"));

		// burrows and follows the knight
		Boss.Until(() => machine.getCurrentState().name == "Hiding");
		Assert.True(animator.GetBool("BuryMovement"));
		// This message stands in for the burrow clip's event. The x taken next is the baseline for
		// checking that five frames bring her closer to the knight.
		zafira.SendMessage("OnBuryMovementAnimation");
		float x = zafira.transform.position.x;
		Engine.Step(5);
		Assert.True(Mathf.Abs(zafira.transform.position.x - Stage.Knight.transform.position.x) < Mathf.Abs(x - Stage.Knight.transform.position.x));

		// leaps to the top, slashes in the air and lands running
		Boss.Until(() => machine.getCurrentState().name == "Jumping");
		zafira.SendMessage("OnJumpAnimationEnd");
		Boss.Until(() => animator.GetBool("ReachTop"));
		Assert.Equal(3, zafira.transform.position.y, 0);
		Boss.Until(() => machine.getCurrentState().name == "Running");
		Assert.Equal(-3, zafira.transform.position.y, 0);

		// The GUI must be shown before the bar is read. 15 of 20 HP is three quarters, and a scale
		// of 3 matches a full bar of 4, as in J47, where 5 of 10 HP gives 2.
		zafira.bossGUI.SendMessage("BCShowBossGUI");
		Boss.Shoot(zafira, 5);
		Assert.Equal(15, zafira.GetComponent<Enemy.Enemy>().HP);
		Assert.Equal(3, GameObject.Find("BossGUI/HPBar/Bar").transform.localScale.x);
		Boss.Shoot(zafira, 15);
		Boss.AssertBossDeath("ArabicKnight02WeaponPrize", AchievementConstants.AC_DESERT_STAGE_PART_2, "ArabicKnightBossBeaten");
		Assert.True(animator.GetBool("Defeated"));
		Assert.True(Sounded("Zafira_Death"));
		Boss.Until(() => machine.getCurrentState().name == "Dying");

		// the death clip ends: she falls back to the return point
		zafira.SendMessage("OnDeathAnimationEnd");
		// The wait needs both the ReachGround flag and exact equality with the return point at (5,
		// -3), so a fall that stops short never ends the wait.
		Boss.Until(() => animator.GetBool("ReachGround") && zafira.transform.position == GameObject.Find("ReturnPoint").transform.position);

		// the closing cutscene frees the prisoner and the pegasus
		zafira.SendMessage("releaseCivilian");
		Assert.True(animator.GetBool("ReleaseCivilian"));
		zafira.SendMessage("OnReleasePrisionerAnimationEvent");
		// One frame lets physics apply the prisoner's (4, 0) speed before its velocity is read.
		Engine.Step(1);
		Assert.True(GameObject.Find("RunningPrisioner(Clone)").GetComponent<Rigidbody2D>().velocity.x > 0);
		GameObject.Find("Pegasus").SendMessage("pegasusReleased");
		Assert.True(GameObject.Find("Pegasus").GetComponent<Animator>().GetBool("Release"));
	}

	// The elephant with two boats of two seats each, their shields, the rider and archer models of each wave,
	// the allied knights and the viking soldiers' spawn point. Riders are boss parts: the closing cutscene's
	// startCutscene broadcast must not kill the rider whose OnDeath is ending the fight (Enemy.startCutscene).
	static WarElephant BuildElephant(Transform root)
	{
		// J44 checks for a VikingSoldier clone after the elephant's death, and those soldiers use
		// this spawn point.
		Boss.Point("VikingSoldiersSpawnPoint", root, 8, -3);
		GameObject knights = Game.Obj("Knights", root, typeof(KnightGroup));
		Game.Obj("Knight0", knights.transform, typeof(Knight));
		Game.Obj("Knight1", knights.transform, typeof(Knight));
		// The body is built with 1 HP. Its Enemy component is then removed and its tag cleared, so
		// only the riders and archers take shots, and the elephant falls with the last wave.
		GameObject body = Boss.Body("WarElephant", root, 3, 2, 1, null, typeof(Rigidbody2D), typeof(WarElephantActor));
		body.tag = "Untagged";
		Object.Destroy(body.GetComponent<Enemy.Enemy>());
		WarElephant elephant = body.AddComponent<WarElephant>();
		// Each boat has a spawn point with two seats named "0" and "1": x 2 and 4 at y 3 on top,
		// at y 1 below. Boarded looks the seats up by exactly these paths, so renaming a point
		// would break it.
		foreach (string boat in new[] { "Top", "Bottom" })
		{
			Transform back = Game.Obj("Back" + boat + "Boat", body.transform).transform;
			Transform spawn = Boss.Point("SpawnPoint" + boat, back, 5, boat == "Top" ? 3 : 1);
			Boss.Point("0", spawn, 2, boat == "Top" ? 3 : 1);
			Boss.Point("1", spawn, 4, boat == "Top" ? 3 : 1);
			foreach (string shield in new[] { "ShieldWeak", "ShieldMedium", "ShieldStrong" }) Stage.Sprite(shield, back).transform.position = new Vector3(4.5f, 0, 0);
		}
		// Both archer models share one Arrow prefab.
		GameObject arrow = Stage.Prefab(Stage.Sprite("Arrow", null));
		for (int i = 0; i < 2; i++)
		{
			// Archers are built with 1 HP, so one shot each in J44 kills them. Their ShootingEnemy
			// starts disabled with no range limit, and J44 checks the Shoot flag only once they
			// are seated.
			GameObject archer = Stage.Prefab(Boss.Body("VikingArcher" + i, null, 0, 0, 1, null, typeof(VikingElephantRiderArcher)));
			archer.GetComponent<Enemy.Enemy>().boss = true;
			Game.Obj("ShotPivot", archer.transform);
			Enemy.ShootingEnemy shooting = archer.AddComponent<Enemy.ShootingEnemy>();
			shooting.projectiles = new List<GameObject> { arrow };
			shooting.hasShootRange = false;
			shooting.rateOfFire = 5;
			shooting.enabled = false;
			// The models list ends up as archer 0, archer 1, then riders 0 to 2. J44 expects the
			// first wave to seat two of archer 0 and two of rider 0, and the later waves to seat
			// two of archer 1 with rider 1, then rider 2.
			elephant.vikingModels.Add(archer);
		}
		for (int i = 0; i < 3; i++)
		{
			GameObject rider = Stage.Prefab(Boss.Body("VikingRider" + i, null, 0, 0, 1, null, typeof(VikingElephantRider)));
			rider.GetComponent<Enemy.Enemy>().boss = true;
			// Every rider starts with all three shield sprites hidden. J44 expects ShieldWeak to
			// be visible on a first-wave rider.
			foreach (string shield in new[] { "ShieldWeak", "ShieldMedium", "ShieldStrong" }) Stage.Sprite(shield, rider.transform).GetComponent<SpriteRenderer>().enabled = false;
			elephant.vikingModels.Add(rider);
		}
		elephant.vikingSoldierModel = Stage.Prefab(Boss.Body("VikingSoldier", null, 0, 0, 1, null, typeof(Rigidbody2D), typeof(Enemy.VikingSoldier)));
		elephant.knights = knights.GetComponent<KnightGroup>();
		elephant.mainCamera = Stage.Camera;
		elephant.ROF = 0.2f;
		elephant.timePreparingAttack = elephant.timePreparingCharge = 0.1f;
		// Equal minimum and maximum fix the number of moves before each charge at 2.
		elephant.minimumMovesToCharge = elephant.maximumMovesToCharge = 2;
		elephant.chargeSpeed = 30;
		elephant.intervalBetweenVikings = 0.1f;
		elephant.vikinTimeToReachPosition = 0.3f;
		elephant.timeArchersTakeToShoot = 0.5f;
		elephant.minVikingSoldierSpawned = 1;
		elephant.maxVikingSoldierSpawned = 3;
		return elephant;
	}

	// The elephant's opening: the fight starts, it waits for the knight and charges him.
	static CutsceneManager.Action[] Charging(WarElephant elephant)
	{
		// The three actions are the opening cutscene handed to Boss.Fight. By the time Fight
		// returns, J44 expects the KnightHit flag to be set.
		return new[] { Boss.Act(elephant.gameObject, "startFight"), Boss.Act(elephant.gameObject, "waitKnight"), Boss.Act(elephant.gameObject, "chargeKnight") };
	}

	/// <summary>
	/// Collects the live Enemy components seated in the four boat seats. The isDead filter keeps
	/// vikings that were shot but still exist out of the count.
	/// </summary>
	static List<Enemy.Enemy> Boarded(WarElephant elephant)
	{
		List<Enemy.Enemy> vikings = new List<Enemy.Enemy>();
		// Transform.Find returns null for a missing seat, and the GetComponentsInChildren call on
		// it would then throw.
		foreach (string seat in new[] { "BackTopBoat/SpawnPointTop/", "BackBottomBoat/SpawnPointBottom/" })
			for (int i = 0; i < 2; i++) vikings.AddRange(System.Array.FindAll(elephant.transform.Find(seat + i).GetComponentsInChildren<Enemy.Enemy>(), v => !v.isDead));
		return vikings;
	}

	[Fact]
	public void J44_WarElephantChargesSendsWavesAndFallsWithTheLast()
	{
		Game.Fresh();
		WarElephant elephant = Boss.Fight("WarElephant", BuildElephant, Charging, "WarElephant02");
		Animator animator = elephant.GetComponent<Animator>();
		Assert.True(animator.GetBool("KnightHit"));

		// the knight-hit clip ends: the first wave boards, riders with the weak shield; once seated the archers shoot
		elephant.SendMessage("OnKnightHit");
		// One second covers the 0.1 s spacing between vikings and their 0.3 s ride to the seats.
		Engine.StepSeconds(1);
		List<Enemy.Enemy> wave = Boarded(elephant);
		Assert.Equal(4, wave.Count);
		Assert.Equal(2, wave.FindAll(v => v.name == "VikingArcher0(Clone)").Count);
		Assert.True(wave.Find(v => v.name == "VikingRider0(Clone)").transform.Find("ShieldWeak").GetComponent<Renderer>().enabled);
		Assert.Equal(elephant.transform.Find("BackTopBoat/SpawnPointTop/0").position, wave.Find(v => v.name == "VikingArcher0(Clone)").transform.position);
		Assert.True(wave.Find(v => v.name == "VikingArcher0(Clone)").GetComponent<Animator>().GetBool("Shoot"));

		// w names the wave expected to board next. Each pass first shoots down the four seated
		// vikings at 1 HP each. Passes 2 and 3 wait for waves two and three, and at w 4 the third
		// wave is dead with nothing after it, which is where the death is checked.
		for (int w = 2; w <= 4; w++)
		{
			foreach (Enemy.Enemy viking in wave) Boss.Shoot(viking, 1);
			if (w == 4) break;
			// attacks, then a charge off screen and back; once it stops the next wave boards
			Boss.Until(() => animator.GetBool("Charge"));
			Assert.True(animator.GetBool("PrepareAttack1") || animator.GetBool("PrepareAttack2"));
			// Without this reset the next pass's wait for Charge would succeed at once on the old
			// trigger.
			animator.ResetTrigger("Charge");
			// Waits until four live vikings are seated, which is the sign that the charge has
			// stopped and the next wave has boarded.
			Boss.Until(() => Boarded(elephant).Count == 4);
			Assert.True(animator.GetBool("StopCharge"));
			wave = Boarded(elephant);
			Assert.Equal(2, wave.FindAll(v => v.name == "VikingArcher1(Clone)").Count);
			Assert.Equal(2, wave.FindAll(v => v.name == "VikingRider" + (w - 1) + "(Clone)").Count);
		}
		Boss.AssertBossDeath("WarElephant02", AchievementConstants.AC_WAR_STAGE_PART_1, "WarElephantBossBeaten", AchievementConstants.AC_NO_HIT_ON_WAR_STAGE_PART_1);
		Assert.True(animator.GetBool("Death"));
		// After death the elephant's collider is off and a viking soldier has been spawned.
		Assert.False(elephant.GetComponent<Collider2D>().enabled);
		Assert.NotNull(GameObject.Find("VikingSoldier(Clone)"));
	}

	[Fact]
	public void J45_AsterionActorRunsOffAndBackToTheTalkPoint()
	{
		Game.Fresh();
		Enemy.AsterionActor actor = null;
		Stage.Build(root => {
			Transform arena = Game.Obj("AsterionArena", root).transform;
			Boss.Point("LeftBound", arena, -9.5f, -2);
			Boss.Point("RightBound", arena, 9.5f, -2);
			Boss.Point("TalkPoint", arena, 4, -2);
			// Asterion is built with his state machine and moveset present but disabled on the
			// next line. The chained assignment turns both off, so only the actor and the cutscene
			// move him.
			GameObject body = Boss.Body("Asterion", arena, 2, -2, 10, null, typeof(Enemy.AsterionHornedson), typeof(StateMachine), typeof(Moveset));
			body.GetComponent<Enemy.AsterionHornedson>().runSpeed = 10;
			body.GetComponent<StateMachine>().enabled = body.GetComponent<Moveset>().enabled = false;
			actor = body.AddComponent<Enemy.AsterionActor>();
			// leaveScreen runs at once. transformHuman and giveWeapon both wait on
			// AsterionReachPosition, and giveWeapon adds a 0.5 s delay, so the Human flag comes
			// before GiveWeapon.
			Boss.Cutscene("Asterion02", new CutsceneManager.Action { actor = body, method = "leaveScreen", trigger = "" },
				new CutsceneManager.Action { actor = body, method = "transformHuman", trigger = "AsterionReachPosition" },
				new CutsceneManager.Action { actor = body, method = "giveWeapon", trigger = "AsterionReachPosition", delay = 0.5f });
		});
		Stage.Ready();
		Animator animator = actor.GetComponent<Animator>();
		Stage.Root.GetComponent<CutsceneManager>().startCutscene("Asterion02");
		Engine.Step(1);

		// nearer the right bound and facing left: he turns first, then runs off to the right
		Assert.False(actor.GetComponent<Enemy.AsterionHornedson>().enabled);
		Assert.True(animator.GetBool("Turn") && animator.GetBool("Run"));
		actor.SendMessage("OnTurned");
		Engine.Step(10);
		// He started at x 2, so any larger x after OnTurned and ten frames means he ran right.
		Assert.True(actor.transform.position.x > 2);

		// off screen he comes back from the right bound and stops at the talk point
		Boss.Until(() => animator.GetBool("Human"));
		// The talk point is (4, -2). An exact match, scale x 1 and Run off show he stopped there,
		// and five more frames must not move him.
		Assert.Equal(new Vector3(4, -2, 0), actor.transform.position);
		Assert.Equal(1, actor.transform.localScale.x);
		Assert.False(animator.GetBool("Run"));
		Engine.Step(5);
		Assert.Equal(new Vector3(4, -2, 0), actor.transform.position);
		Boss.Until(() => animator.GetBool("GiveWeapon"));
	}

	// The Giant with his spear arm, shield, armour and head collider; beside him the button and six traps.
	static Giant BuildGiant(Transform root)
	{
		Transform arena = Game.Obj("GiantArena", root).transform;
		GameObject button = Stage.Sprite("Button", arena);
		// The button goes dark 0.5 s after it lights. J46 tells on from off by the sprite names
		// ButtonOn and ButtonOff.
		button.AddComponent<GiantButton>().timeToDeactivate = 0.5f;
		button.GetComponent<GiantButton>().activeButton = Engine.BlankSprite("ButtonOn");
		button.GetComponent<GiantButton>().deactiveButton = Engine.BlankSprite("ButtonOff");
		Transform traps = Game.Obj("Traps", arena).transform;
		// Six traps named "0" to "5", each with a 0.2 s prepare time, plus the six delays in the
		// pattern below. With these numbers, at 0.25 s trap 0 (delay 0) is past its prepare time
		// while trap 5's 0.5 s delay has not come. By 0.75 s it has, and the button's 0.5 s
		// timeout has also run out.
		for (int i = 0; i < 6; i++) Stage.Sprite("" + i, traps).AddComponent<Animator>().gameObject.AddComponent<GiantTrap>().prepareTime = 0.2f;
		// 31 HP. J46 strips armour with 12, 10 and 4 damage, which leaves 31 - 12 - 10 - 4 = 5.
		GameObject body = Boss.Body("Giant", arena, 5, 2, 31, "GiantBossBeaten", typeof(CircleCollider2D), typeof(GiantActor));
		body.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
		// The circle is the head: radius 0.4 at height 1.5 above the 2 by 2 box. J46's final
		// volley passes 1.5 to hit it.
		body.GetComponent<CircleCollider2D>().offset = new Vector2(0, 1.5f);
		body.GetComponent<CircleCollider2D>().radius = 0.4f;
		Transform pivot = Game.Obj("Rotation_Pivot", Game.Obj("Arm_Pivot", body.transform).transform).transform;
		// 180 degrees is the arm's rest angle. J46 waits for exactly 180 after the attack.
		pivot.rotation = Quaternion.Euler(0, 0, 180);
		Stage.Sprite("Arm", pivot).AddComponent<Animator>().gameObject.AddComponent<GiantArm>();
		GameObject shield = Stage.Sprite("Shield", body.transform);
		shield.AddComponent<BoxCollider2D>();
		GiantShield guard = shield.AddComponent<GiantShield>();
		guard.speed = 4;
		guard.shieldThreshold = 0.1f;
		guard.maxHeight = 3;
		guard.minHeight = -3;
		foreach (string part in new[] { "Legs", "ChestArmor", "Helmet", "Glow" }) Stage.Sprite(part, body.transform);
		body.transform.Find("Glow").GetComponent<Renderer>().enabled = false;
		Giant giant = body.AddComponent<Giant>();
		// One FX prefab serves all three armour losses.
		giant.loseLegFX = giant.loseChestArmorFX = giant.loseHelmetFX = Stage.Prefab(Game.Obj("ArmourFX", null));
		giant.ROF = 0.3f;
		giant.spearDelay = 0.5f;
		// The spear ranges from 130 to 230 degrees at 60 degrees a second. From 180, the 12.5
		// degrees to J46's 192.5 take about 0.21 s, inside the 0.4 s it steps. The 3-degree
		// threshold matches that test's 189.5 to 195.5 window.
		giant.maxSpearAngle = 230;
		giant.minSpearAngle = 130;
		giant.armAngleSpeed = 60;
		giant.spearAngleThreshold = 3;
		giant.trapPatterns.Add(new Giant.delayTrapTime { delay0 = 0, delay1 = 0.1f, delay2 = 0.2f, delay3 = 0.3f, delay4 = 0.4f, delay5 = 0.5f });
		return giant;
	}

	[Fact]
	public void J46_GiantTracksKnightSetsTrapsLosesArmourAndDies()
	{
		Game.Fresh();
		Giant giant = Boss.Fight("Giant", BuildGiant, "Giant02");
		Animator animator = giant.GetComponent<Animator>();
		Transform arm = giant.transform.Find("Arm_Pivot/Rotation_Pivot");
		Animator spear = arm.Find("Arm").GetComponent<Animator>();

		// the spear turns towards the knight (down-left of him: 192.5 degrees), then returns to rest
		Boss.Until(() => spear.GetBool("Prepare"));
		arm.Find("Arm").SendMessage("OnPrepareAnimationEnd");
		Engine.StepSeconds(0.4f);
		// The window is 192.5 plus or minus the 3-degree spearAngleThreshold from BuildGiant.
		Assert.InRange(arm.eulerAngles.z, 189.5f, 195.5f);
		Boss.Until(() => !spear.GetBool("Prepare"));
		arm.Find("Arm").SendMessage("OnAttackAnimationEnd");
		Boss.Until(() => arm.eulerAngles.z == 180);

		// the trap phase: the button lights and the six traps rise one after another
		Boss.Until(() => spear.GetBool("Trap"));
		arm.Find("Arm").SendMessage("OnTrapAnimationEvent");
		Assert.Equal("ButtonOn", GameObject.Find("Button").GetComponent<SpriteRenderer>().sprite.name);
		Engine.StepSeconds(0.25f);
		Assert.True(GameObject.Find("Traps/0").GetComponent<Animator>().GetBool("Activate"));
		Assert.False(GameObject.Find("Traps/5").GetComponent<Animator>().GetBool("Prepare"));
		Engine.StepSeconds(0.5f);
		Assert.True(GameObject.Find("Traps/5").GetComponent<Animator>().GetBool("Prepare"));
		Assert.Equal("ButtonOff", GameObject.Find("Button").GetComponent<SpriteRenderer>().sprite.name);

		// armour falls off: legs, chest, helmet; then only the head can be hit
		Boss.Shoot(giant, 12);
		Assert.False(giant.transform.Find("Legs").GetComponent<Renderer>().enabled);
		Boss.Shoot(giant, 10);
		Assert.False(giant.transform.Find("ChestArmor").GetComponent<Renderer>().enabled);
		Boss.Shoot(giant, 4);
		Assert.False(giant.transform.Find("Helmet").GetComponent<Renderer>().enabled);
		Assert.True(giant.transform.Find("Glow").GetComponent<Renderer>().enabled);
		Assert.False(giant.GetComponent<BoxCollider2D>().enabled);
		// HP is already 5 here. The assert shows these five shots did nothing once the box
		// collider was off.
		Boss.Shoot(giant, 5);
		Assert.Equal(5, giant.GetComponent<Enemy.Enemy>().HP);
		Boss.Shoot(giant, 5, 1.5f);

		// the shield sinks to the ground, the arm rests, then the defeat
		Boss.Until(() => animator.GetBool("Defeat"));
		Assert.Equal(0, giant.transform.Find("Shield").position.y);
		Boss.AssertBossDeath("Giant02", AchievementConstants.AC_TEMPLE_STAGE_PART_1, "GiantBossBeaten", AchievementConstants.AC_NO_HIT_ON_TEMPLE_STAGE_PART_1);
		// After defeat, the traps have no colliders left.
		Assert.Empty(GameObject.Find("Traps/0").GetComponents<Collider2D>());

		// the death clip's own OnDeathAnimation event does not start the ending again
		animator.ResetTrigger("Defeat");
		giant.SendMessage("OnDeathAnimation");
		Assert.False(animator.GetBool("Defeat"));
	}

	// Dawid on his lion: a ground start P0 linked to the platform P2, linked to the ground P1, linked back to P0;
	// the sling's stones gather at Center then follow StonePattern; two summoning spawners.
	static Enemy.DawidMelekh BuildDawid(Transform root)
	{
		Transform arena = Game.Obj("DawidArena", root).transform;
		// P0 (3, -3) and P1 (7, -3) are on the ground and P2 (5, 0) is the platform. J47 expects
		// P2 after one move and P0 at surrender.
		Transform p0 = Boss.Point("P0", arena, 3, -3), p1 = Boss.Point("P1", arena, 7, -3), p2 = Boss.Point("P2", arena, 5, 0);
		Boss.Point("Center", arena, 0, 2);
		Transform pattern = Game.Obj("StonePattern", arena).transform;
		Boss.Point("0", pattern, 0, 0);
		Boss.Point("1", pattern, -4, 0);
		// Each imp has 1 HP and the Enemy tag, so one shot kills one in the summon rule test.
		GameObject imp = Stage.Prefab(Boss.Body("Imp", null, 0, 0, 1, null));
		imp.tag = "Enemy";
		List<GameObject> spawners = new List<GameObject>();
		for (int i = 0; i < 2; i++)
		{
			SpawnerTimed spawner = Game.Obj("Spawner" + i, arena, typeof(SpawnerTimed)).GetComponent<SpawnerTimed>();
			// The two spawn positions sit at x 2 and x 6, height 3. With numberOfObjects 1, each
			// spawner accounts for one imp in J47.
			Boss.Point("SpawnPosition", spawner.transform, 2 + 4 * i, 3);
			spawner.spawningObject = imp;
			spawner.numberOfObjects = 1;
			spawner.transformOptions = new List<Spawner.TransformOption>();
			spawner.scriptOptions = new List<Spawner.ScriptOption>();
			spawners.Add(spawner.gameObject);
		}
		GameObject stone = Stage.Prefab(Stage.Sprite("Stone", null));
		// The stone starts its flight at the point named Center, (0, 2), and takes 0.3 s to reach
		// it. FlyPatterns stays disabled until then, and J47 waits for it to turn on as the sign
		// of arrival.
		stone.AddComponent<Enemy.DawidProjectile>().timeToReachCenter = 0.3f;
		stone.GetComponent<Enemy.DawidProjectile>().startingPoint = "Center";
		Enemy.FlyPatterns fly = stone.AddComponent<Enemy.FlyPatterns>();
		fly.pattern = pattern;
		fly.movementType = Enemy.FlyPatterns.MovementType.CONSTANT;
		fly.nodeOptions = new List<Enemy.FlyPatterns.NodeOption>();
		fly.timeToReachNode = 0.5f;
		fly.enabled = false;

		GameObject body = Boss.Body("Dawid", arena, 3, -3, 10, "HebrewBossBeaten", typeof(DawidActor));
		Boss.Point("ShotPivot", Game.Obj("ArmPivot", body.transform).transform, 3, -2);
		Enemy.DawidMelekh dawid = body.AddComponent<Enemy.DawidMelekh>();
		// The second argument lists the two variables that the transition strings after the state
		// list test.
		Boss.Machine(body, "if", "maxConsecutiveMoves prepareAttackDuration",
			new[] { "Waiting", "Thinking", "Moving", "Running", "Jumping", "PreparingAttack", "Attacking", "Summoning", "Dying", "Surrendering" },
			"Thinking>Moving:maxConsecutiveMoves>0", "Thinking>PreparingAttack:maxConsecutiveMoves=0", "PreparingAttack>Attacking:prepareAttackDuration>0.5");
		Boss.Moves(body, dawid, "Move:move", "JumpWait:jumpWait", "PrepareAttack:prepareAttack", "LookToCenter:lookToCenter");
		dawid.bossGUI = Boss.gui;
		dawid.projectiles = new List<GameObject> { stone };
		dawid.spawners = spawners;
		dawid.speed = 6;
		dawid.jumpDuration = 0.5f;
		dawid.jumpDelay = 0.2f;
		dawid.gravity = 20;
		// Equal min and max fix one move between attacks. numberOfAttacks 2 matches the two
		// OnSlingAttack messages the tests send. chanceToSummon 100 matches J47 expecting
		// Summoning right after the first attack.
		dawid.minConsecutiveMoves = dawid.maxConsecutiveMoves = 1;
		dawid.numberOfAttacks = 2;
		dawid.chanceToSummon = 100;
		dawid.numberOfSummons = 2;
		dawid.startingDestinationPoint = p0;
		// The links form the cycle P0 to P2 to P1 and back, starting from P0, so the first move
		// goes up to the platform.
		dawid.destinations = new List<Enemy.DawidMelekh.Destination> {
			new Enemy.DawidMelekh.Destination { point = p0, links = new List<Transform> { p2 } },
			new Enemy.DawidMelekh.Destination { point = p2, links = new List<Transform> { p1 } },
			new Enemy.DawidMelekh.Destination { point = p1, links = new List<Transform> { p0 } } };
		return dawid;
	}

	[Fact]
	public void J47_DawidSlingsSummonsHopsAndSurrenders()
	{
		Game.Fresh();
		Enemy.DawidMelekh dawid = Boss.Fight("Dawid", BuildDawid, "Hebrew02WeaponPrize", "Hebrew02WeaponOwned");
		Animator animator = dawid.GetComponent<Animator>();
		StateMachine machine = dawid.GetComponent<StateMachine>();
		Assert.True(animator.GetBool("Mount"));

		// first an attack: the sling is readied, then two stones gather at the centre and fly their pattern
		Boss.Until(() => machine.getCurrentState().name == "PreparingAttack");
		Assert.True(animator.GetBool("PrepareSlingAttack"));
		Boss.Until(() => machine.getCurrentState().name == "Attacking");
		Assert.True(animator.GetBool("SlingAttack"));
		dawid.SendMessage("OnSlingAttack");
		dawid.SendMessage("OnSlingAttack");
		// Find returns one of the stone clones. The checks that follow hold for that one only.
		GameObject stone = GameObject.Find("Stone(Clone)");
		Boss.Until(() => stone.GetComponent<Enemy.FlyPatterns>().enabled);
		// The stone's start is the Center point of BuildDawid.
		Assert.Equal(new Vector3(0, 2, 0), stone.transform.position);
		Engine.StepSeconds(0.3f);
		Assert.True(stone.transform.position.x < 0);

		// then he summons one imp per spawner
		dawid.SendMessage("OnFinishedAttack");
		Assert.Equal("Summoning", machine.getCurrentState().name);
		Engine.Step(2);
		// Two imps, one per spawner, since each spawner is set to a single object.
		Assert.Equal(2, System.Array.FindAll(Object.FindObjectsOfType<Enemy.Enemy>(), e => e.name == "Imp(Clone)").Length);

		// one move: the hop up to the platform, then the next attack
		dawid.SendMessage("OnSummonAnimationEnd");
		Assert.Equal("Jumping", machine.getCurrentState().name);
		dawid.SendMessage("OnJumpStartAnimationEnd");
		Boss.Until(() => machine.getCurrentState().name == "PreparingAttack");
		// (5, 0) is P2, the first link from the starting point P0.
		Assert.Equal(new Vector3(5, 0, 0), dawid.transform.position);

		dawid.bossGUI.SendMessage("BCShowBossGUI");
		Boss.Shoot(dawid, 5);
		Assert.Equal(2, GameObject.Find("BossGUI/HPBar/Bar").transform.localScale.x);
		Boss.Shoot(dawid, 5);
		// One frame lets the state machine move into Dying after the fatal shot.
		Engine.Step(1);
		Assert.Equal("Dying", machine.getCurrentState().name);
		Assert.True(animator.GetBool("Defeated"));
		Boss.AssertBossDeath("Hebrew02WeaponPrize", AchievementConstants.AC_TEMPLE_STAGE_PART_2, "HebrewBossBeaten", AchievementConstants.AC_NO_HIT_ON_TEMPLE_STAGE_PART_2);
		Assert.Contains("Dawid", GameState.GetStringArray("Collections" + AchievementConstants.ST_KILL_ALL_BOSSES_WITH_CROSSBUSTER));

		// the defeat clip ends: he leaps back to where he started and surrenders
		dawid.SendMessage("OnReviveAnimationEnd");
		dawid.SendMessage("OnJumpStartAnimationEnd");
		Boss.Until(() => machine.getCurrentState().name == "Surrendering");
		// (3, -3) is P0, the starting destination he leaps back to before surrendering.
		Assert.Equal(new Vector3(3, -3, 0), dawid.transform.position);
	}

	// The dragon's head on its pivot (head and headbutt limits), its claw (hits count for the head), eye and
	// breath pivots, three horns; three shooter pivots and four block pivots in the arena.
	static Dragon BuildDragon(Transform root)
	{
		Transform arena = Game.Obj("DragonArena", root).transform;
		Transform shooters = Game.Obj("ShooterPivots", arena).transform, blocks = Game.Obj("BlockPivots", arena).transform;
		// Three shooter pivots at x -2, 0 and 2, height 3. Four block pivots at x -3, -1, 1 and 3,
		// height 4.5.
		for (int i = 0; i < 3; i++) Boss.Point("" + i, shooters, -2 + 2 * i, 3);
		for (int i = 0; i < 4; i++) Boss.Point("" + i, blocks, -3 + 2 * i, 4.5f);
		// The dragon's pivot rests at (5, 1), and the tests compare its position with exactly this
		// value. The head moves between y 3 and -1, and the headbutt limit is at x 2.
		Transform pivot = Boss.Point("DragonPivot", arena, 5, 1);
		Boss.Point("HeadLimitUp", pivot, 5, 3);
		Boss.Point("HeadLimitDown", pivot, 5, -1);
		Boss.Point("HeadbuttLimit", pivot, 2, 1);
		// 40 HP, so the horn thresholds fall at 30, 20 and 10.
		GameObject body = Boss.Body("Dragon", pivot, 5, 1, 40, "DragonBossBeaten", typeof(DragonActor));
		Boss.Point("BreathPivot", body.transform, 4.5f, 1);
		Boss.Point("EyePivot", body.transform, 5, 1.5f);
		Boss.Point("FX", body.transform, 5, 1);
		// The claw is a separate body with a large HP of its own. J48 reads only the dragon's HP
		// after hitting it.
		GameObject claw = Boss.Body("ClawPivot", body.transform, 3, -3, 1000, null, typeof(Claw));
		Boss.Point("FX", Game.Obj("Claw", claw.transform).transform, 3, -3);
		Boss.Point("FX", Game.Obj("BackClaw", claw.transform.Find("Claw")).transform, 3, -3);
		for (int i = 1; i <= 3; i++)
		{
			Stage.Sprite("Horn" + i, body.transform);
			// Each broken horn starts hidden, and J48 checks that it appears once its threshold is
			// crossed.
			Stage.Sprite("BrokenHorn" + i, body.transform).GetComponent<Renderer>().enabled = false;
		}
		Dragon dragon = body.AddComponent<Dragon>();
		dragon.mainCamera = Stage.Camera;
		// One FX prefab is shared by all six effect fields.
		dragon.clawPunchFX = dragon.hornFX1 = dragon.hornFX2 = dragon.hornFX3 = dragon.smokeExplosionFX = dragon.headFallingFX = Stage.Prefab(Game.Obj("DragonFX", null));
		dragon.blockModel = Stage.Prefab(Stage.Sprite("Block", null));
		// The shooter model has its colliders and RotatingTrap disabled and its tag cleared. J48
		// treats the Enemy tag on a clone as the sign that the shooter has arrived at its pivot.
		GameObject shooter = Stage.Prefab(Boss.Body("RotatingTrap", null, 0, 0, 3, null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(EdgeCollider2D), typeof(RotatingTrap)));
		shooter.GetComponent<BoxCollider2D>().enabled = shooter.GetComponent<CircleCollider2D>().enabled = shooter.GetComponent<EdgeCollider2D>().enabled = false;
		shooter.GetComponent<RotatingTrap>().enabled = false;
		shooter.AddComponent<DragonShooter>().timeToReachPosition = 0.3f;
		shooter.tag = "Untagged";
		dragon.shooterModel = shooter;
		GameObject ray = Stage.Prefab(Game.Obj("DragonRay", null));
		foreach (string part in new[] { "Point", "Body", "Butt" }) Stage.Sprite(part, ray.transform).AddComponent<BoxCollider2D>();
		Enemy.DeathRay death = ray.AddComponent<Enemy.DeathRay>();
		death.duration = 0.4f;
		// Two 0.1 s stages inside a 0.4 s ray.
		for (int i = 0; i < 2; i++) death.stages.Add(new Enemy.DeathRay.RayStage { point = Engine.BlankSprite("RayPoint"), body = Engine.BlankSprite("RayBody"), duration = 0.1f });
		dragon.breathModel = ray;
		dragon.ROF = 0.3f;
		// Two eye or claw moves come before each breath, breathQuantity rays each time.
		// consecutiveClaw and consecutiveEye of 1 force the two moves to alternate, which J48
		// asserts.
		dragon.minimumMovesToBreath = dragon.maximumMovesToBreath = 2;
		dragon.breathQuantity = 2;
		dragon.breathInterval = 0.1f;
		dragon.breathSpeed = 4;
		dragon.consecutiveClaw = dragon.consecutiveEye = 1;
		dragon.blockInterval = 0.2f;
		return dragon;
	}

	[Fact]
	public void J48_DragonShootsBreathesHeadbuttsLosesHornsAndEnds()
	{
		Game.Fresh();
		Dragon dragon = Boss.Fight("Dragon", BuildDragon, "Ending");
		Animator animator = dragon.GetComponent<Animator>();
		// The parent is DragonPivot. The breath and death tests track this pivot, not the head
		// itself.
		Transform pivot = dragon.transform.parent;

		// an eye attack sends a shooter to a free pivot, a claw attack drops blocks twice; eye and claw alternate
		List<string> moves = new List<string>();
		for (int move = 0; move < 2; move++)
		{
			Boss.Until(() => animator.GetBool("EyeAttack") || animator.GetBool("ClawAttack"));
			moves.Add(animator.GetBool("EyeAttack") ? "EyeAttack" : "ClawAttack");
			// Clearing the trigger stops the next pass's wait from matching the same move again.
			animator.ResetTrigger(moves[move]);
			if (moves[move] == "EyeAttack")
			{
				dragon.SendMessage("OnEyeAnimationEvent");
				// Waits for the clone to exist and carry the Enemy tag, not just to be spawned.
				Boss.Until(() => GameObject.Find("RotatingTrap(Clone)") != null && GameObject.Find("RotatingTrap(Clone)").tag == "Enemy");
				Assert.True(GameObject.Find("RotatingTrap(Clone)").GetComponent<Animator>().GetBool("Arrive"));
				// parent.parent is ShooterPivots, so the shooter landed under one of the numbered
				// pivots.
				Assert.Equal("ShooterPivots", GameObject.Find("RotatingTrap(Clone)").transform.parent.parent.name);
			}
			else
			{
				dragon.SendMessage("OnClawAnimationEvent");
				Engine.StepSeconds(0.5f);
				// Four block clones after 0.5 s with a 0.2 s blockInterval.
				Assert.Equal(4, System.Array.FindAll(Object.FindObjectsOfType<SpriteRenderer>(), r => r.name == "Block(Clone)").Length);
			}
			dragon.SendMessage("waitingAnimationFinish");
		}
		Assert.NotEqual(moves[0], moves[1]);

		// after the moves, the breath: rays out while the head sweeps, then back to its place
		Boss.Until(() => animator.GetBool("BreathAttack"));
		dragon.SendMessage("OnBreathAnimationEvent");
		Engine.Step(2);
		Assert.NotNull(dragon.transform.Find("DragonRay(Clone)"));
		// The head sweeps during the breath, so the pivot is off its rest point of (5, 1).
		Assert.NotEqual(new Vector3(5, 1, 0), pivot.position);
		Boss.Until(() => !animator.GetBool("BreathAttack"));
		Boss.Until(() => pivot.position == new Vector3(5, 1, 0));

		// the knight past the headbutt limit is butted back two units
		Stage.Knight.transform.position = new Vector3(3, 1, 10);
		Engine.Step(1);
		Assert.True(animator.GetBool("Headbutt"));
		dragon.SendMessage("knockbackStart");
		// Putting the knight at x 4.5 after knockbackStart makes the push measurable: 4.5 minus 2
		// gives the 2.4 to 2.6 window.
		Stage.Knight.transform.position = new Vector3(4.5f, 1, 10);
		Engine.StepSeconds(0.5f);
		Assert.InRange(Stage.Knight.transform.position.x, 2.4f, 2.6f);
		dragon.SendMessage("knockbackEnd");
		Stage.Knight.transform.position = new Vector3(-4, 0, 10);
		dragon.SendMessage("OnHeadbuttAnimationEvent");
		Assert.False(animator.GetBool("Headbutt"));

		// horns break at 3/4 (a hit on the claw counts), 1/2 and 1/4 of his HP
		Boss.Shoot(dragon.transform.Find("ClawPivot"), 11);
		Assert.Equal(29, dragon.GetComponent<Enemy.Enemy>().HP);
		Assert.True(dragon.transform.Find("BrokenHorn1").GetComponent<Renderer>().enabled);
		Boss.Shoot(dragon, 10);
		Assert.True(dragon.transform.Find("BrokenHorn2").GetComponent<Renderer>().enabled);
		Assert.Equal(dragon.shooterQuantityHard, dragon.shooterQuantity);
		Boss.Shoot(dragon, 10);
		Assert.False(dragon.transform.Find("Horn3").GetComponent<Renderer>().enabled);
		// The kill is held back until the pivot is back at rest.
		Boss.Until(() => pivot.position == new Vector3(5, 1, 0));
		Boss.Shoot(dragon, 9);
		// The Ending fight passes null where the other bosses pass a stage achievement.
		Boss.AssertBossDeath("Ending", null, "DragonBossBeaten");
		Assert.True(animator.GetBool("Defeat"));
		Assert.False(dragon.transform.Find("BrokenHorn3").GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void J48_NineDragonStonesReachTheShadow()
	{
		Game.Fresh();
		GameObject specter = null, stones = null, blank = null;
		Stage.Build(root => {
			blank = Stage.Sprite("BlankScreen", root);
			blank.AddComponent<GUI.BlankScreen>();
			specter = Stage.Sprite("KnightShadow", root);
			specter.transform.position = new Vector3(2, 1, 0);
			specter.AddComponent<Animator>();
			specter.AddComponent<KnightShadowActor>();
			GameObject shadow = Game.Obj("Shadow", root, typeof(BossManager));
			shadow.GetComponent<BossManager>().bosses.Add(specter);
			stones = Game.Obj("DragonStones", root, typeof(DragonStonePivot));
			stones.GetComponent<DragonStonePivot>().shadow = shadow;
			GameObject fx = Stage.Prefab(Game.Obj("StoneFX", null));
			for (int i = 0; i < 9; i++)
			{
				DragonStone stone = Stage.Sprite("Stone" + i, stones.transform).AddComponent<DragonStone>();
				stone.transform.position = new Vector3(i - 4, -4, 0);
				// Stones 0 to 8 sit at x -4 to 4, height -4, rising one after another with delays
				// of 0 to 0.4 s.
				stone.delay = i * 0.05f;
				stone.upSpeed = 20;
				stone.toShadowStartingPosition = new Vector3(i - 4, 7, 0);
				stone.toShadowTime = 0.3f;
				// Offsets run from -1.2 to 1.2. Around a shadow at (2, 1), stone 0 aims for (0.8,
				// 1) and stone 8 for (3.2, 1).
				stone.shadowOffset = new Vector3((i - 4) * 0.3f, 0, 0);
				stone.shadow = shadow;
				stone.FX = fx;
				stone.mainCamera = Stage.Camera;
			}
			// The stone actions are on DragonStones. The third one waits on allStonesArrived, and
			// the test polls that action's flags.
			Boss.Cutscene("ShadowToDragon", new CutsceneManager.Action { actor = specter, method = "startShake", trigger = "" },
				new CutsceneManager.Action { actor = stones, method = "riseStones", trigger = "" },
				new CutsceneManager.Action { actor = stones, method = "wait", trigger = "allStonesArrived" });
		});
		Stage.Ready();
		CutsceneManager cutscenes = Stage.Root.GetComponent<CutsceneManager>();
		cutscenes.startCutscene("ShadowToDragon");
		// Holding the action lets the test poll activated and acted directly, rather than
		// inferring them from the scene.
		CutsceneManager.Action arrived = cutscenes.currentCutscene.actions.Find(a => a.trigger == "allStonesArrived");
		Engine.Step(3);
		Assert.True(GameObject.Find("DragonStones/Stone0").transform.position.y > -4);

		// the stones rise off screen, then fly in from above around the (shaking) shadow
		Boss.Until(() => GameObject.Find("DragonStones/Stone0").GetComponent<Renderer>().isVisible == false);
		Boss.Until(() => arrived.activated);
		// Each stone must end within 0.1 of the shadow's (2, 1, 0) plus its own offset.
		for (int i = 0; i < 9; i++)
			Assert.True(Vector3.Distance(new Vector3(2 + (i - 4) * 0.3f, 1, 0), GameObject.Find("DragonStones/Stone" + i).transform.position) < 0.1f);
		Engine.Step(2);
		// The blank screen starting to fade in is the first visible result of the arrival.
		Assert.True(blank.GetComponent<SpriteRenderer>().color.a > 0);
		Assert.True(arrived.acted);

		// the boss manager passed stopShake on to the shadow: back at rest; then shadow and stones go
		Engine.Step(3);
		Assert.Equal(new Vector3(2, 1, 0), specter.transform.position);
		Engine.StepSeconds(0.6f);
		// Unity's overloaded == compares destroyed objects equal to null, so these checks pass
		// once shadow and stones are gone.
		Assert.True(specter == null);
		Assert.True(stones == null);
	}

	// Rules the fights rest on.

	[Theory]
	[InlineData(2, 4)]
	[InlineData(1, 5)]
	public void DragonRepeatsEyeOrClawAtMostItsLimitThenBreathes(int consecutive, int movesToBreath)
	{
		Game.Fresh();
		Dragon dragon = Boss.Fight("Dragon", root => {
			Dragon d = BuildDragon(root);
			d.consecutiveEye = d.consecutiveClaw = consecutive;
			d.minimumMovesToBreath = d.maximumMovesToBreath = movesToBreath;
			return d;
		}, "Ending");
		Animator animator = dragon.GetComponent<Animator>();
		string moves = "";
		// Logs each eye or claw move as its first letter, E or C, until the breath comes. The wait
		// includes BreathAttack, so the loop ends instead of hanging.
		while (!animator.GetBool("BreathAttack"))
		{
			Boss.Until(() => animator.GetBool("EyeAttack") || animator.GetBool("ClawAttack") || animator.GetBool("BreathAttack"));
			foreach (string move in new[] { "EyeAttack", "ClawAttack" })
				if (animator.GetBool(move)) { moves += move[0]; animator.ResetTrigger(move); dragon.SendMessage("waitingAnimationFinish"); }
		}
		Assert.Equal(movesToBreath, moves.Length);
		// With consecutive 2, a run such as "EEE" fails the test.
		Assert.DoesNotContain(new string('E', consecutive + 1), moves);
		Assert.DoesNotContain(new string('C', consecutive + 1), moves);
	}

	[Fact]
	public void DragonKilledAwayFromItsPlaceReturnsThereFirst()
	{
		Game.Fresh();
		Dragon dragon = Boss.Fight("Dragon", root => {
			Dragon d = BuildDragon(root);
			// Zero moves to breath makes the breath the first attack, so the head is off its place
			// when the 40-HP shot lands.
			d.minimumMovesToBreath = d.maximumMovesToBreath = 0;
			return d;
		}, "Ending");
		Transform pivot = dragon.transform.parent;
		Boss.Until(() => dragon.GetComponent<Animator>().GetBool("BreathAttack"));
		Engine.StepSeconds(0.2f);
		Assert.NotEqual(new Vector3(5, 1, 0), pivot.position);
		Boss.Shoot(dragon, 40);
		// No cutscene starts at the moment of death. The pivot must first return to (5, 1), and
		// only then does the boss's death get checked.
		Assert.Null(Stage.Root.GetComponent<CutsceneManager>().currentCutscene);
		Boss.Until(() => pivot.position == new Vector3(5, 1, 0));
		Boss.AssertBossDeath("Ending", null, "DragonBossBeaten");
		Assert.DoesNotContain(Engine.log, line => line.Contains("Exception"));
	}

	[Fact]
	public void ElephantKilledWhileChargingFallsWhenTheChargeEnds()
	{
		Game.Fresh();
		WarElephant elephant = Boss.Fight("WarElephant", root => {
			WarElephant e = BuildElephant(root);
			e.numberOfWaves = 1;
			// One wave and one move to charge make the next charge come with the only wave aboard.
			e.minimumMovesToCharge = e.maximumMovesToCharge = 1;
			return e;
		}, Charging, "WarElephant02");
		Animator animator = elephant.GetComponent<Animator>();
		elephant.SendMessage("OnKnightHit");
		Engine.StepSeconds(1);
		List<Enemy.Enemy> wave = Boarded(elephant);
		Boss.Until(() => animator.GetBool("Charge"));
		// takeDamage is called directly with the knight's projectile, so the vikings die
		// mid-charge without shots.
		foreach (Enemy.Enemy viking in wave) viking.takeDamage(1, Stage.Knight.weaponInUse.projectile);
		Assert.False(animator.GetBool("Death"));
		// The death waits for StopCharge, and the WarElephant02 cutscene is current once it comes.
		Boss.Until(() => animator.GetBool("StopCharge"));
		Assert.True(animator.GetBool("Death"));
		Assert.Equal("WarElephant02", Stage.Root.GetComponent<CutsceneManager>().currentCutscene.name);
	}

	[Theory]
	[InlineData("killed")]
	[InlineData("destroyed")]
	public void DawidSummonsAgainOnceASummonIsGone(string how)
	{
		Game.Fresh();
		Enemy.DawidMelekh dawid = Boss.Fight("Dawid", root => {
			Enemy.DawidMelekh d = BuildDawid(root);
			d.numberOfSummons = 1;
			// Removing index 1 leaves only Spawner0, so one imp fills the summons.
			d.spawners.RemoveAt(1);
			return d;
		}, "Hebrew02WeaponPrize");
		StateMachine machine = dawid.GetComponent<StateMachine>();
		// Counts only live imps, so a killed imp that still exists is not counted.
		System.Func<Enemy.Enemy[]> imps = () => System.Array.FindAll(Object.FindObjectsOfType<Enemy.Enemy>(), e => e.name == "Imp(Clone)" && !e.isDead);
		Boss.Until(() => machine.getCurrentState().name == "Attacking");
		dawid.SendMessage("OnSlingAttack");
		dawid.SendMessage("OnSlingAttack");
		dawid.SendMessage("OnFinishedAttack");
		Engine.Step(2);
		Enemy.Enemy imp = imps()[0];

		// while the imp lives the spawner is full: the next attack ends without a summon
		machine.switchState("Attacking");
		dawid.SendMessage("OnSlingAttack");
		dawid.SendMessage("OnSlingAttack");
		dawid.SendMessage("OnFinishedAttack");
		Assert.NotEqual("Summoning", machine.getCurrentState().name);

		if (how == "killed") Boss.Shoot(imp, 1);
		else Object.Destroy(imp.gameObject);
		// 0.2 s gives the death or destruction time to register before the next attack.
		Engine.StepSeconds(0.2f);
		machine.switchState("Attacking");
		dawid.SendMessage("OnSlingAttack");
		dawid.SendMessage("OnSlingAttack");
		dawid.SendMessage("OnFinishedAttack");
		Assert.Equal("Summoning", machine.getCurrentState().name);
		Engine.Step(2);
		// Exactly one live imp after the second summon.
		Assert.Single(imps());
	}
}
