/*
 * Builds five boss arenas in code and drives each fight step by step. Each Build method attaches a
 * boss's components, tuning values, prefabs and named pivot objects under the root it is given.
 * Each J test then steps the engine clock and sends animation-event messages by hand in the order
 * the fight needs, asserting animator parameters, state-machine states and positions along the
 * way, and ends with the shared boss-death check. Two shorter tests reuse the Treant and Elf
 * builders to pin single rules.
 */
using System.Collections.Generic;
using MelteLor;
using UnityEngine;
using Xunit;

// Boss fights J38 Treant, J39 Elf and Gorilla, J40 Frogmoth, J41 Eugenia, J42 Ifrit, and the rules they rest on.
public class BossTests2
{
	/// <summary>
	/// Collects component T from the direct children of parent only, not from deeper descendants,
	/// in child order; it returns an empty list when none match.
	/// </summary>
	static List<T> Under<T>(Transform parent) where T : Component
	{
		List<T> found = new List<T>();
		foreach (Transform child in parent) if (child.GetComponent<T>() != null) found.Add(child.GetComponent<T>());
		return found;
	}

	// Treant: six fungi (boss parts) on its body, ten fungus pivots, landing pivot mirrored across the arena.
	static Treant BuildTreant(Transform root)
	{
		// The landing pivot at (-4, -2) mirrors this start point (4, -2) across x = 0, which J38
		// checks along with the flipped localScale.x of -1.
		GameObject body = Boss.Part("Treant", root, 4, -2, typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D));
		Treant treant = body.AddComponent<Treant>();
		treant.mainCamera = Stage.Camera;
		treant.minimumMovesToJump = 2;
		treant.maximumMovesToJump = 3;
		treant.smokeFX = Stage.Prefab(Stage.Sprite("SmokeFX", null));
		treant.rootProjectile = Stage.Prefab(Boss.Part("RootProjectile", null, 0, 0, typeof(Animator), typeof(BoxCollider2D), typeof(RootProjectile)));
		GameObject fungus = Stage.Prefab(Boss.Body("FloatingFungus", null, 0, 0, 1, null, typeof(Rigidbody2D), typeof(FloatingFungus)));
		fungus.GetComponent<Enemy.Enemy>().notForEnemyAchievments = true;
		treant.fungusProjectile = fungus;
		Game.Obj("RootPivot", body.transform).transform.position = new Vector3(2, -4, 0);
		// Ten fungus targets in a row at y 3, x running -6 to 3;
		// TreantFungusAttackFillsAtMostEveryPivot relies on there being exactly ten distinct
		// positions.
		for (int i = 0; i < 10; i++) Game.Obj("FungusPivot" + i, body.transform).transform.position = new Vector3(-6 + i, 3, 0);
		Game.Obj("FungusBirthPivot", body.transform).transform.position = new Vector3(4, 0, 0);
		Game.Obj("LandingPivot", body.transform).transform.position = new Vector3(-4, -2, 0);
		Game.Obj("SmokeFXPivot", body.transform);
		Game.Obj("Eyes_Treant", Game.Obj("EyePivot", body.transform).transform, typeof(Animator));
		// Six fungi stepped along the body, from (3, -1) to (4.5, 1.5); J38 shoots fungus 0 first
		// and the other five at the end.
		for (int i = 0; i < 6; i++) Boss.Body("Fungus" + i, body.transform, 3 + i * 0.3f, -1 + i * 0.5f, 1, null, typeof(Fungus)).GetComponent<Enemy.Enemy>().boss = true;
		return treant;
	}

	[Fact]
	public void J38_TreantRootsLeapsSendsFungiAndDies()
	{
		Game.Fresh();
		Treant treant = Boss.Fight("Treant", BuildTreant, "Treestache02");
		Animator animator = treant.GetComponent<Animator>();

		// Just over one second in, the first root attack has fired; the root projectile spawns
		// only after its animation-end message.
		Engine.StepSeconds(1.1f);
		Assert.True(animator.GetBool("Attack1"));
		treant.SendMessage("OnRootAnimationEnd");
		Engine.Step(1);
		RootProjectile rootShot = Stage.Root.GetComponentInChildren<RootProjectile>();
		Assert.NotNull(rootShot);

		List<Fungus> fungi = Under<Fungus>(treant.transform);
		Boss.Shoot(fungi[0]);
		// After a fungus is shot, five floating fungi spawn on the fungus-birth event, and 3 s
		// later each one has settled on its target.
		Engine.StepSeconds(5);
		Assert.True(animator.GetBool("Attack3"));
		treant.SendMessage("OnFungusBirth");
		Engine.StepSeconds(3);
		List<FloatingFungus> floating = Under<FloatingFungus>(Stage.Root.transform);
		Assert.Equal(5, floating.Count);
		foreach (FloatingFungus f in floating) Assert.Equal(f.targetPosition, f.transform.position);

		Engine.StepSeconds(5);
		Assert.True(animator.GetBool("Jump"));
		treant.SendMessage("OnJumpAnimationEnd");
		// Steps frame by frame, at most 600 frames, until the Land trigger is set, so the position
		// check runs on landing rather than after a fixed time.
		for (int i = 0; i < 600 && !animator.GetBool("Land"); i++) Engine.Step(1);
		Assert.Equal(new Vector3(-4, -2, 0), treant.transform.position);
		Assert.Equal(-1, treant.transform.localScale.x);

		for (int i = 1; i < 6; i++) Boss.Shoot(fungi[i]);
		// By this point all six fungi have been shot, which ends the fight; the cured eyes and the
		// disabled root collider are checked after the death.
		Boss.AssertBossDeath("Treestache02", AchievementConstants.AC_FOREST_STAGE_PART_1, "TreeStacheBossBeaten");
		Assert.True(treant.transform.Find("EyePivot/Eyes_Treant").GetComponent<Animator>().GetBool("Cured"));
		Assert.False(rootShot.GetComponent<Collider2D>().enabled);
		// each fungus counted once: after its defeat the Treant leaps back and attacks no more
		Assert.Equal(6, Engine.log.FindAll(line => line.Contains("[sound] Treant_Death")).Count);
		// Triggers stay set until they are reset, so these are cleared first; later GetBool reads
		// then show only triggers raised after this point.
		animator.ResetTrigger("Jump");
		animator.ResetTrigger("Land");
		Engine.StepSeconds(10);
		Boss.Until(() => animator.GetBool("Jump"));
		treant.SendMessage("OnJumpAnimationEnd");
		Boss.Until(() => animator.GetBool("Land"));
		// With the attack triggers cleared after the last landing, ten more seconds with none of
		// them set shows that the defeated Treant no longer attacks.
		foreach (string attack in new[] { "Attack1", "Attack2", "Attack3" }) animator.ResetTrigger(attack);
		Engine.StepSeconds(10);
		Assert.False(animator.GetBool("Attack1") || animator.GetBool("Attack2") || animator.GetBool("Attack3"));
	}

	// Elf and gorilla: the gorilla hops between three branches (the last where the knight waits), the elf rides it.
	static Elf BuildElf(Transform root)
	{
		GameObject smoke = Stage.Prefab(Stage.Sprite("SmokeFX", null));
		GameObject g = Boss.Part("Gorilla", root, 5, -3, typeof(BoxCollider2D), typeof(Animator), typeof(Rigidbody2D));
		g.tag = "Enemy";
		Gorilla gorilla = g.AddComponent<Gorilla>();
		Game.Obj("Saddle", g.transform).transform.localPosition = new Vector3(0, 0.5f, 0);
		// The transition strings are passed through unchanged to the state-machine helper; J39
		// checks the Gorilla's "Hopping" state and the Elf's state names against them.
		Boss.Machine(g, "fttttb", null, null, "Waiting>Jumping:4", "Waiting>Preparing:3", "Jumping>Preparing:1", "Jumping>Returning:5=1",
			"Preparing>Returning:5=1", "Preparing>Preparing:3", "Preparing>Hopping:0<0", "Hopping>Returning:5=1", "Hopping>Preparing:1", "Returning>Waiting:1");
		Boss.Moves(g, gorilla, "Jump:jump", "Return:back", "Prepare:prepare");
		gorilla.returnPoint = Game.Obj("GorillaReturn", root);
		gorilla.returnPoint.transform.position = new Vector3(5, -3, 0);
		gorilla.smokeFX = smoke;
		gorilla.smokeFXPivot = gorilla.returnPoint;
		gorilla.timeBetweenJumps = 10;
		gorilla.chargeTimeBetweenJumps = 0.5f;
		gorilla.jumpDuration = 1;
		gorilla.jumpVerticalSpeed = 2;
		gorilla.chargeMultiplier = 2;
		// hitsToStop is 3: J39 lands three shots to stop the charge, while
		// GorillaChargeGoesOnWithFewerHitsThanHitsToStop lands only two.
		gorilla.hitsToStop = 3;
		gorilla.stunDuration = 0.5f;
		gorilla.gorillaStunDuration = 2;
		// Each branch lists the indexes of the other two branches in linksIndexes, so the three
		// branches form a fully linked triangle.
		gorilla.branches = new[] {
			new Gorilla.Branch { branch = Game.Obj("Branch0", root), linksIndexes = new[] { 1, 2 } },
			new Gorilla.Branch { branch = Game.Obj("Branch1", root), linksIndexes = new[] { 0, 2 } },
			new Gorilla.Branch { branch = Game.Obj("Branch2", root), linksIndexes = new[] { 0, 1 } } };
		gorilla.branches[0].branch.transform.position = new Vector3(3, 2, 0);
		gorilla.branches[1].branch.transform.position = new Vector3(0, 2, 0);
		gorilla.branches[2].branch.transform.position = new Vector3(-4, 0, 10);

		// The Elf has 3 HP, so the three shots in J39 bring it to exactly 0.
		Elf elf = Boss.Body("Elf", root, 6, -3, 3, "ElfBossBeaten", typeof(Rigidbody2D), typeof(Elf)).GetComponent<Elf>();
		Game.Obj("ProjectileExitPoint", Game.Obj("BowPivot", Game.Obj("Arm", Game.Obj("ArmPivot", elf.transform).transform).transform).transform);
		Boss.Machine(elf.gameObject, "iittt", null, null, "Talking>Mounting:4", "Mounting>Following:2", "Following>Thinking:2", "Thinking>Jumping:1>2",
			"Thinking>Shooting:0>0", "Shooting>Thinking:2", "Jumping>Standing:2", "Standing>ShootStanding:3", "Standing>Mounting:4", "ShootStanding>Standing:2");
		Boss.Moves(elf.gameObject, elf, "Follow:follow", "Jump:jump", "Think:", "Mount:mount");
		// The two references are set both ways so that the Elf and the Gorilla can each reach the
		// other.
		elf.gorilla = gorilla;
		gorilla.elf = elf;
		elf.returnPoint = Game.Obj("ElfReturn", root);
		elf.returnPoint.transform.position = new Vector3(6, -3, 0);
		elf.projectile = Stage.Prefab(Stage.Sprite("Arrow", null));
		elf.smokeFX = smoke;
		elf.smokeFXPivot = elf.returnPoint;
		elf.bossGUI = Boss.gui;
		return elf;
	}

	[Fact]
	public void J39_ElfRidesGorillaChargesAndElfDies()
	{
		Game.Fresh();
		Elf elf = Boss.Fight("Elf", BuildElf, "Elf02WeaponPrize");
		Gorilla gorilla = elf.gorilla;
		StateMachine elfState = elf.GetComponent<StateMachine>(), gorillaState = gorilla.GetComponent<StateMachine>();
		Assert.Equal("Mounting", elfState.getCurrentState().name);

		elf.SendMessage("OnMountAnimation");
		Engine.StepSeconds(1);
		Assert.True(gorilla.GetComponent<Animator>().GetBool("Jump"));
		gorilla.SendMessage("OnJumpingAnimationEnd");
		Engine.StepSeconds(1.5f);
		Assert.True(gorilla.isOnATree);
		// Casting to Vector2 compares x and y only, so the rider is checked as sitting on the
		// Gorilla whatever the z values.
		Assert.Equal((Vector2)gorilla.transform.position, (Vector2)elf.transform.position);
		Assert.Equal("Shooting", elfState.getCurrentState().name);
		elf.SendMessage("OnShootProjectileSpawn");
		Assert.NotNull(Stage.Root.transform.Find("Arrow(Clone)"));

		// Three shots match hitsToStop; the Gorilla's charge then goes through the yelling and
		// leave-tree events, and the test steps until the knight is stunned.
		for (int i = 0; i < 3; i++) Boss.Shoot(gorilla);
		elf.SendMessage("OnShootAnimationEnd");
		Assert.Equal("Jumping", elfState.getCurrentState().name);
		elf.SendMessage("OnWhirlAnimation");
		gorilla.SendMessage("OnYellingAnimationEnd");
		// Bounded wait of up to 120 frames for the Gorilla to reach Hopping before the leave-tree
		// event is sent.
		for (int i = 0; i < 120 && gorillaState.getCurrentState().name != "Hopping"; i++) Engine.Step(1);
		gorilla.SendMessage("OnLeaveTreeAnimationEnd");
		for (int i = 0; i < 120 && !Stage.Knight.stunned; i++) Engine.Step(1);
		Assert.True(Stage.Knight.stunned);
		Assert.True(Stage.Knight.GetComponent<Animator>().GetBool("HitLoop"));
		Assert.True(gorilla.GetComponent<Animator>().GetBool("BodyAttack"));
		Engine.StepSeconds(1);
		Assert.Equal("Standing", elfState.getCurrentState().name);
		elf.SendMessage("OnLandAnimationEnd");
		Assert.Equal("ShootStanding", elfState.getCurrentState().name);
		// Shots in ShootStanding take the HP to zero, but the Defeated trigger appears only once
		// the shoot-standing animation ends.
		for (int i = 0; i < 3; i++) Boss.Shoot(elf);
		Assert.Equal(0, elf.GetComponent<Enemy.Enemy>().HP);
		elf.SendMessage("OnShootStandingAnimationEnd");
		Assert.True(elf.GetComponent<Animator>().GetBool("Defeated"));
		elf.SendMessage("OnDefeatedAnimation");
		Boss.AssertBossDeath("Elf02WeaponPrize", AchievementConstants.AC_FOREST_STAGE_PART_2, "ElfBossBeaten");
	}

	// Frogmoth: four jump positions, placed for once it has leapt up to y -3 (one sequence: to 2, then the tongue),
	// the boss pivot and the knight's frog slots.
	static Frogmoth BuildFrogmoth(Transform root)
	{
		GameObject body = Boss.Body("Frogmoth", root, 4, -6, 8, "FrogmothBossBeaten", typeof(Rigidbody2D));
		Frogmoth frogmoth = body.AddComponent<Frogmoth>();
		// The Frogmoth script starts disabled while FrogmothActor plays the opening; J40 checks
		// that control has passed from the actor to the script afterwards.
		frogmoth.enabled = false;
		body.AddComponent<FrogmothActor>().mainCamera = Stage.Camera;
		frogmoth.mainCamera = Stage.Camera;
		frogmoth.maxTongueAngle = 60;
		frogmoth.minTongueAngle = -60;
		frogmoth.jumpSequence0 = new List<Frogmoth.PositionList> { new Frogmoth.PositionList { positions = new List<int> { 2 } } };
		GameObject tongue = Stage.Prefab(Boss.Part("Frogmoth_Tongue", null, 0, 0, typeof(FrogmothTongue)));
		tongue.AddComponent<BoxCollider2D>().size = new Vector2(20, 20);
		Game.Obj("KnightTongue", tongue.transform).transform.localPosition = new Vector3(-2, 0, 0);
		frogmoth.tongue = tongue;
		frogmoth.miniFrogs = Stage.Prefab(Boss.Body("MiniFrogmoth", null, 0, 0, 1, "MiniFrogmoth", typeof(Rigidbody2D), typeof(Enemy.MiniFrogmoth)));
		frogmoth.miniFrogs.GetComponent<Enemy.Enemy>().boss = false;
		Game.Obj("TonguePivot", body.transform).transform.localPosition = new Vector3(-0.5f, 0.5f, 0);
		Game.Obj("MiniFrogsPivot", body.transform).transform.localPosition = new Vector3(2, 0, 0);
		Game.Obj("KnightTonguePivot", body.transform).transform.localPosition = new Vector3(-0.5f, 0.5f, 0);
		Game.Obj("KnightReleasePivot", body.transform).transform.localPosition = new Vector3(-3, 1, 0);
		// The three eye sprites start hidden; J40 checks that Eye1 alone shows after the first
		// three damage.
		for (int i = 1; i <= 3; i++) Stage.Sprite("Eye" + i, body.transform).GetComponent<SpriteRenderer>().enabled = false;
		Transform jumps = Game.Obj("JumpPosition", body.transform).transform;
		float[] x = { 4, 4, -1, 1 }, y = { -3, 1, -3, 2 };
		// Offsets are (x - 4, y + 3) so that the slots land on the world points x, y once the body
		// stands at (4, -3). For example, slot 2 has local (-5, -6) and so sits at (-1, -3), where
		// J40 expects the Frogmoth after jumpSequence0 sends it to slot 2.
		for (int i = 0; i < 4; i++) Game.Obj("" + i, jumps).transform.localPosition = new Vector3(x[i] - 4, y[i] + 3, 0);
		Game.Obj("FrogmothPivot", root, typeof(BossManager)).GetComponent<BossManager>().bosses.Add(body);
		Transform slots = Game.Obj("FrogPivot", root, typeof(FrogPivot)).transform;
		// Four empty slots under FrogPivot; J40 expects the first mini frog that reaches the
		// knight to be parented to slot "0".
		for (int i = 0; i < 4; i++) Game.Obj("" + i, slots);
		return frogmoth;
	}

	// The opening cutscene: the frogmoth leaps up to the ground line, then the fight starts.
	static CutsceneManager.Action[] FrogmothOpening(Frogmoth frogmoth)
	{
		// Two cutscene actions: a jumpToPosition call with the float arguments -3 and 6 (J40 then
		// finds the Frogmoth at y -3), and then startFight tied to the frogmothReachPosition
		// trigger.
		return new[] {
			new CutsceneManager.Action { actor = frogmoth.gameObject, method = "jumpToPosition", trigger = "", arguments = new List<Argument> {
				new Argument { type = Argument.ArgumentType.Float, floatValue = -3 }, new Argument { type = Argument.ArgumentType.Float, floatValue = 6 } } },
			Boss.Act(frogmoth.gameObject, "startFight", "frogmothReachPosition") };
	}

	[Fact]
	public void J40_FrogmothJumpsChewsKnightSpawnsFrogsAndDies()
	{
		Game.Fresh();
		Frogmoth frogmoth = Boss.Fight("Frogmoth", BuildFrogmoth, FrogmothOpening, "Frogmoth02");
		Animator animator = frogmoth.GetComponent<Animator>();
		Enemy.Enemy enemy = frogmoth.GetComponent<Enemy.Enemy>();

		frogmoth.SendMessage("OnJumpActorAnimationStart");
		Engine.StepSeconds(3.5f);
		Assert.Equal(-3, frogmoth.transform.position.y);
		Assert.True(frogmoth.enabled);
		Assert.False(frogmoth.GetComponent<FrogmothActor>().enabled);

		// The Jump trigger is cleared so the next check sees only the jump raised once the fight
		// has started.
		animator.ResetTrigger("Jump");
		Engine.StepSeconds(1.5f);
		Assert.True(animator.GetBool("Jump"));
		frogmoth.SendMessage("OnJumpAnimationStart");
		Engine.StepSeconds(4);
		Assert.Equal(new Vector3(-1, -3, 0), frogmoth.transform.position);
		Assert.True(animator.GetBool("Attack"));

		int hp = Stage.Knight.HP;
		// Spawning the tongue damages the knight within one step; the recoil event then pulls the
		// knight to KnightTonguePivot, and the chew events release it at KnightReleasePivot.
		frogmoth.SendMessage("spawnTongue");
		Engine.Step(1);
		FrogmothTongue tongue = Object.FindObjectOfType<FrogmothTongue>();
		Assert.True(Stage.Knight.HP < hp);
		tongue.SendMessage("OnTongueRecoilAnimation");
		Assert.Equal((Vector2)frogmoth.transform.Find("KnightTonguePivot").position, (Vector2)Stage.Knight.transform.position);
		frogmoth.SendMessage("OnTongueAnimationEnd");
		Assert.True(animator.GetBool("Chew"));
		frogmoth.SendMessage("OnReleaseKnightFromChewAnimation");
		frogmoth.SendMessage("OnChewAnimationEnd");
		Assert.Equal((Vector2)frogmoth.transform.Find("KnightReleasePivot").position, (Vector2)Stage.Knight.transform.position);

		Enemy.MiniFrogmoth mini = Stage.Root.GetComponentInChildren<Enemy.MiniFrogmoth>();
		float speed = Stage.Knight.moveSpeed;
		mini.SendMessage("OnJumpStartAnimationEnd");
		mini.transform.position = Stage.Knight.transform.position;
		Engine.Step(2);
		Assert.Equal("0", mini.transform.parent.name);
		// A mini frog on the knight cuts its move speed to three quarters, compared to 3 decimal
		// places.
		Assert.Equal(speed * 3 / 4, Stage.Knight.moveSpeed, 3);

		// The shot and Hit(enemy, 2) take 3 of the Frogmoth's 8 HP and show Eye1 only; Hit(enemy,
		// 5) takes the remaining 5.
		Boss.Shoot(frogmoth);
		Boss.Hit(enemy, 2);
		Assert.True(frogmoth.transform.Find("Eye1").GetComponent<Renderer>().enabled);
		Assert.False(frogmoth.transform.Find("Eye2").GetComponent<Renderer>().enabled);
		Boss.Hit(enemy, 5);
		frogmoth.SendMessage("OnDeathAnimationStart");
		Boss.AssertBossDeath("Frogmoth02", AchievementConstants.AC_MAGIC_STAGE_PART_1, "FrogmothBossBeaten");
	}

	// A shooter at the origin with its pivot and a dracameleon (with wings) that takes the colours.
	static GameObject Sorceress(string name, Transform parent, int hp, string id, System.Type type)
	{
		// The boss and its mirror images share this shape: a ShootingEnemy starting with an empty
		// projectile list, a shot pivot, and a Dracameleon child with wings that is given red and
		// green as its target colours.
		GameObject go = Boss.Body(name, parent, 0, 0, hp, id, typeof(Rigidbody2D), typeof(Enemy.ShootingEnemy), typeof(Enemy.CirclingEugenia), type);
		Game.Obj("ShotPivot", go.transform);
		go.GetComponent<Enemy.ShootingEnemy>().projectiles = new List<GameObject>();
		GameObject dracameleon = Stage.Sprite("Dracameleon", go.transform);
		Stage.Sprite("Wings", dracameleon.transform);
		dracameleon.AddComponent<Dracameleon>().targetColors = new List<Color> { Color.red, Color.green };
		return go;
	}

	// Eugenia: her points beside her (up, left, right, down, four clone positions, six flower targets), two puzzles.
	static Enemy.EugeniaFrischengust BuildEugenia(Transform root)
	{
		Transform arena = Game.Obj("EugeniaArena", root).transform;
		GameObject body = Sorceress("Eugenia", arena, 6, "EugeniaBossBeaten", typeof(EugeniaActor));
		body.GetComponent<Enemy.ShootingEnemy>().enabled = false;
		body.GetComponent<Enemy.CirclingEugenia>().enabled = false;
		Game.Obj("HoverShotPivot", body.transform);
		Enemy.EugeniaFrischengust eugenia = body.AddComponent<Enemy.EugeniaFrischengust>();
		Boss.Machine(body, "tti", "Start ReachDestination NumberOfImages", null, "Talking>FlyingUp:0", "FlyingUp>HoveringLeft:1",
			"HoveringLeft>HoveringRight:1", "HoveringRight>HoveringLeft:1", "FlyingDown>Circling:1", "Circling>FlyingUp:2=0");
		Boss.Moves(body, eugenia, "Hover:hover", "HoverAttack:hoverAttack");
		Game.Obj("UpPoint", arena).transform.position = new Vector3(0, 3, 0);
		Game.Obj("LeftUpPoint", arena).transform.position = new Vector3(-6, 3, 0);
		Game.Obj("RightUpPoint", arena).transform.position = new Vector3(6, 3, 0);
		Game.Obj("DownPoint", arena).transform.position = new Vector3(2, 0, 0);
		Game.Obj("LightiningBarrierPoint", arena);
		Game.Obj("PuzzlePatternsPoint", arena);
		Transform clones = Game.Obj("ClonePositions", arena).transform, flowers = Game.Obj("HoverAttackPatterns", arena).transform;
		// Cosines and sines of multiples of 1.57 put the four clone points on a circle of radius 2
		// around (2, 0), close to (4, 0), (2, 2), (0, 0) and (2, -2).
		for (int i = 0; i < 4; i++) Game.Obj("" + i, clones).transform.position = new Vector3(2 + Mathf.Cos(i * 1.57f) * 2, Mathf.Sin(i * 1.57f) * 2, 0);
		// Six flower targets at y -4, x -5 to 5 in steps of 2.
		for (int i = 0; i < 6; i++) Game.Obj("" + i, flowers).transform.position = new Vector3(-5 + 2 * i, -4, 0);
		eugenia.bossGUI = Boss.gui;
		// The chained assignment sets all four timings to 1 s, so each flight leg in J41 finishes
		// within about 1.1 s.
		eugenia.timeToFlyUp = eugenia.timeToFlyDown = eugenia.timeCrossScreen = eugenia.timeToStartCircling = 1;
		eugenia.circlingSpeed = 1;
		eugenia.circlingTimeLimit = 3;
		eugenia.hoverAttackRate = 1;
		GameObject shot = Stage.Prefab(Stage.Sprite("CloneShot", null));
		// The two clone colours match the Dracameleon target colours red and green set in
		// Sorceress.
		eugenia.cloneColors = new List<Enemy.EugeniaFrischengust.CloneColor> {
			new Enemy.EugeniaFrischengust.CloneColor { color = Color.red, projectile = shot, ROF = 1 },
			new Enemy.EugeniaFrischengust.CloneColor { color = Color.green, projectile = shot, ROF = 1 } };
		eugenia.mirrorImage = Stage.Prefab(Sorceress("MirrorImage", null, 1, null, typeof(EugeniaClone)));
		eugenia.hoverAttackProjectile = Stage.Prefab(Boss.Part("Flower", null, 0, 0, typeof(Animator), typeof(Enemy.EugeniaProjectile)));
		eugenia.puzzlePatterns = new List<GameObject> { Stage.Prefab(Game.Obj("Puzzle0", null)), Stage.Prefab(Game.Obj("Puzzle1", null)), Stage.Prefab(Game.Obj("Puzzle2", null)) };
		eugenia.lightningBarrier = Stage.Prefab(Game.Obj("LightningBarrier", null));
		Game.Obj("Barrier", eugenia.lightningBarrier.transform, typeof(Animator));
		return eugenia;
	}

	[Fact]
	public void J41_EugeniaHoversSetsPuzzlesCirclesWithClonesAndDies()
	{
		Game.Fresh();
		Enemy.EugeniaFrischengust eugenia = Boss.Fight("Eugenia", BuildEugenia, "Sorceress02WeaponPrize");
		StateMachine state = eugenia.GetComponent<StateMachine>();
		Transform arena = eugenia.transform.parent;

		// After 1.1 s the fly-up is done: Eugenia is hovering left at the height of UpPoint, y 3,
		// to one decimal place.
		Engine.StepSeconds(1.1f);
		Assert.Equal("HoveringLeft", state.getCurrentState().name);
		Assert.Equal(3, eugenia.transform.position.y, 1);
		// The first hover attack puts Puzzle0 under the puzzle point and one barrier under the
		// barrier point; the second fires four flower projectiles.
		eugenia.SendMessage("OnHoverAttack");
		Assert.Equal("Puzzle0(Clone)", arena.Find("PuzzlePatternsPoint").GetChild(0).name);
		Assert.Equal(1, arena.Find("LightiningBarrierPoint").childCount);
		eugenia.SendMessage("OnHoverAttack");
		Assert.Equal(4, Under<Enemy.EugeniaProjectile>(Stage.Root.transform).Count);

		eugenia.SendMessage("OnLightiningBarrierEnded");
		Engine.StepSeconds(1.1f);
		Assert.Equal("Circling", state.getCurrentState().name);
		// Ending the barrier leads to Circling with three mirror images in the arena, and her
		// ShootingEnemy, which BuildEugenia disabled, is now on.
		Assert.Equal(3, Under<EugeniaClone>(arena).Count);
		Assert.True(eugenia.GetComponent<Enemy.ShootingEnemy>().enabled);
		// circlingTimeLimit is 3, so by 3.5 s she has left Circling.
		Engine.StepSeconds(3.5f);
		Assert.NotEqual("Circling", state.getCurrentState().name);
		Animator animator = eugenia.GetComponent<Animator>();
		// Answers each HoverShoot trigger with a hover-attack event, then clears it, for up to 600
		// frames until a puzzle pattern appears; the one expected this time is the third, Puzzle2.
		for (int i = 0; i < 600 && arena.Find("PuzzlePatternsPoint").childCount == 0; i++)
		{
			if (animator.GetBool("HoverShoot")) eugenia.SendMessage("OnHoverAttack");
			animator.ResetTrigger("HoverShoot");
			Engine.Step(1);
		}
		Assert.Equal("Puzzle2(Clone)", arena.Find("PuzzlePatternsPoint").GetChild(0).name);

		Boss.Shoot(eugenia);
		// One shot plus Hit(enemy, 5) totals Eugenia's 6 HP.
		Boss.Hit(eugenia.GetComponent<Enemy.Enemy>(), 5);
		Boss.AssertBossDeath("Sorceress02WeaponPrize", AchievementConstants.AC_MAGIC_STAGE_PART_2, "EugeniaBossBeaten");
		// Two levels down: the barrier instance under the barrier point, then its Barrier child,
		// whose animator must read Solved after the death.
		Assert.True(arena.Find("LightiningBarrierPoint").GetChild(0).GetChild(0).GetComponent<Animator>().GetBool("Solved"));
	}

	// Ifrit: the lamp with its pivots and a body that only taunts; a fire wall and a meteor (a shot carrying a meteor to shoot down).
	static Ifrit BuildIfrit(Transform root)
	{
		Ifrit ifrit = Boss.Body("Ifrit", root, 4, -3, 9, "IfritBossBeaten", typeof(Ifrit), typeof(IfritLamp)).GetComponent<Ifrit>();
		ifrit.mainCamera = Stage.Camera;
		ifrit.timeToChangeSide = 1;
		ifrit.ROF = 1;
		ifrit.hitCountToTaunt = 3;
		ifrit.hitsToGround = 1;
		ifrit.timeFloating = 2;
		ifrit.maxConsecutiveFireAttack = 1;
		Game.Obj("ShotPivot", ifrit.transform).transform.localPosition = new Vector3(-2, 2, 0);
		Game.Obj("FireAttackPivot", ifrit.transform).transform.localPosition = new Vector3(-1, 0, 0);
		Game.Obj("FireAttackPivotBack", ifrit.transform).transform.localPosition = new Vector3(1, 0, 0);
		Game.Obj("FacePivot", ifrit.transform).transform.localPosition = new Vector3(0, 3, 0);
		// The Body part has 100 HP; J42 shows that shots on it set the taunt and leave that HP
		// unchanged.
		Boss.Body("Body", ifrit.transform, 4, 0, 100, null, typeof(IfritBody));
		ifrit.fireAttackModel = Stage.Prefab(Boss.Part("FireAttack", null, 0, 0, typeof(Animator), typeof(AudioSource), typeof(FireAttack)));
		GameObject meteor = Boss.Part("Meteor", null, 0, 0, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Enemy.EnemyProjectile));
		meteor.tag = "EnemyProjectile";
		meteor.GetComponent<Enemy.EnemyProjectile>().speed = 1;
		meteor.GetComponent<Enemy.EnemyProjectile>().gravity = 0;
		Boss.Body("MeteorRock", meteor.transform, 0, 0, 1, null, typeof(IfritMeteor));
		// The quick and slow meteor models are the same prefab: a projectile carrying a MeteorRock
		// that can be shot.
		ifrit.meteorModelQuick = ifrit.meteorModelSlow = Stage.Prefab(meteor);
		return ifrit;
	}

	[Fact]
	public void J42_IfritFiresIsGroundedByMeteorFloatsBackAndDies()
	{
		Game.Fresh();
		Ifrit ifrit = Boss.Fight("Ifrit", BuildIfrit, "Ifrit02");
		Animator animator = ifrit.GetComponent<Animator>();
		Enemy.Enemy enemy = ifrit.GetComponent<Enemy.Enemy>();

		// Attack1 is already set when the fight begins; its event spawns exactly one FireAttack.
		Assert.True(animator.GetBool("Attack1"));
		ifrit.SendMessage("OnAttack1AnimationEvent");
		Assert.Single(Under<FireAttack>(Stage.Root.transform));
		Engine.StepSeconds(1.1f);
		Assert.True(animator.GetBool("Attack2"));
		ifrit.SendMessage("OnAttack2AnimationEvent");
		Engine.Step(1);
		IfritMeteor meteor = Stage.Root.GetComponentInChildren<IfritMeteor>();
		Boss.Shoot(meteor);
		// Once the rock's defeat animation ends, the meteor carrier travels to FacePivot within
		// 0.6 s.
		meteor.SendMessage("OnDefeatedAnimationEnd");
		Engine.StepSeconds(0.6f);
		Assert.Equal((Vector2)ifrit.transform.Find("FacePivot").position, (Vector2)meteor.transform.parent.position);
		Assert.False(animator.GetBool("IfritIn"));

		float side = ifrit.transform.position.x;
		ifrit.SendMessage("OnIfritOutAnimationEnd");
		// After the out animation ends, IfritIn stays false at 3.9 s and is true by 4.1 s; the
		// Ifrit is back at y -3 but on the other side.
		Engine.StepSeconds(3.9f);
		Assert.False(animator.GetBool("IfritIn"));
		Engine.StepSeconds(0.2f);
		Assert.True(animator.GetBool("IfritIn"));
		Assert.Equal(-3f, ifrit.transform.position.y, 2);
		Assert.NotEqual(side, ifrit.transform.position.x);
		ifrit.SendMessage("OnIfritEnterAnimationEnd");
		animator.ResetTrigger("Attack1");
		animator.ResetTrigger("Attack2");
		Engine.StepSeconds(1.1f);
		Assert.True(animator.GetBool("Attack1") || animator.GetBool("Attack2"));

		// Three shots on Body match hitCountToTaunt, so Taunt is set.
		for (int i = 0; i < 3; i++) Boss.Shoot(ifrit.transform.Find("Body"));
		Assert.True(animator.GetBool("Taunt"));
		Assert.Equal(100, ifrit.transform.Find("Body").GetComponent<Enemy.Enemy>().HP);
		// LampLevel climbs as the Ifrit's 9 HP are spent: the shot plus 1 gives level 1 at 2
		// damage, 3 more gives level 2 at 5, 3 more gives level 3 at 8, and the last 1 reaches 9.
		Boss.Shoot(ifrit);
		Boss.Hit(enemy, 1);
		Assert.Equal(1, animator.GetInteger("LampLevel"));
		Boss.Hit(enemy, 3);
		Assert.Equal(2, animator.GetInteger("LampLevel"));
		Boss.Hit(enemy, 3);
		Assert.Equal(3, animator.GetInteger("LampLevel"));
		Boss.Hit(enemy, 1);
		Boss.AssertBossDeath("Ifrit02", AchievementConstants.AC_DESERT_STAGE_PART_1, "IfritBossBeaten");
		// No meteor instance is left in the scene after the death.
		Assert.Null(GameObject.Find("Meteor(Clone)"));
	}

	// A fungus attack that wants more fungi than the ten pivots sends one to each pivot.
	[Fact]
	public void TreantFungusAttackFillsAtMostEveryPivot()
	{
		Game.Fresh();
		Treant treant = Boss.Fight("Treant", BuildTreant);
		// Twelve fungi are asked for against ten pivots; collecting the targets in a HashSet
		// counts distinct targets, which must be exactly 10.
		treant.fungusToSpawn = 12;
		treant.SendMessage("OnFungusBirth");
		Engine.StepSeconds(3);
		HashSet<Vector3> targets = new HashSet<Vector3>();
		foreach (FloatingFungus f in Under<FloatingFungus>(Stage.Root.transform)) targets.Add(f.targetPosition);
		Assert.Equal(10, targets.Count);
	}

	// Fewer hits than hitsToStop on the charging gorilla do not stun it.
	[Fact]
	public void GorillaChargeGoesOnWithFewerHitsThanHitsToStop()
	{
		Game.Fresh();
		Elf elf = Boss.Fight("Elf", BuildElf);
		Gorilla gorilla = elf.gorilla;
		// Starts the Gorilla's charge directly rather than going through the fight's opening.
		gorilla.elfJumps();
		gorilla.SendMessage("OnYellingAnimationEnd");
		// Two hits, one fewer than hitsToStop, using the first weapon's projectile as the damage
		// source; the Gorilla must stay unstunned, with its collider still enabled.
		for (int i = 0; i < 2; i++) gorilla.takeDamage(1, Stage.Weapons.allItems[0].GetComponent<GryphonKnight.Weapon>().projectile);
		Assert.False(gorilla.GetComponent<Animator>().GetBool("Stun"));
		Assert.True(gorilla.GetComponent<Collider2D>().enabled);
	}
}
