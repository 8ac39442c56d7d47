/*
 * Builds five boss fights from stage objects and checks each one frame by frame. Each Build method
 * puts together the body, its child pivots, its prefabs and its settings, then hands it to
 * Boss.Fight, which places it on a stage with the boss HUD and starts the opening cutscene. Each
 * test then steps the Engine, sends the messages that animation events would send, and asserts
 * animator parameters, HP, clones found by path, state machine states and the boss-death steps.
 * Boss.gui and Boss.blank are static and are replaced by each Boss.Fight, so every test starts
 * with Game.Fresh and then builds its own fight.
 */
using System.Collections.Generic;
using MelteLor;
using Rewired;
using UnityEngine;
using Xunit;

// Boss fights J33 Knight Shadow, J34 Wanyudo, J35 Dorago Murasaki and Moth, J36 Kraken, J37 Lorraine, and the rules they rest on.
public class BossTests1
{
	/// <summary>
	/// Reads the x scale of the HPBar/Bar sprite under the HUD built by the latest Boss.Fight.
	/// Tests compare it with 4, the local x that Boss.Fight gives the bar's End point.
	/// </summary>
	static float BarScale()
	{
		return Boss.gui.transform.Find("HPBar/Bar").localScale.x;
	}

	// Wanyudo: wheel with fires 1/3/5/7 (the four shot pivots), two positions per color.
	static Wanyudo BuildWanyudo(Transform root)
	{
		// 80 HP with the bestiary id; the Rigidbody2D is the one whose velocity J34 reads.
		GameObject body = Boss.Body("Wanyudo", root, 4, 0, 80, "WanyudoBossBeaten", typeof(Rigidbody2D));
		GameObject wheel = Game.Obj("Wanyudo_Wheel", body.transform, typeof(WanyudoWheel));
		Wanyudo wanyudo = body.AddComponent<Wanyudo>();
		// One shot prefab is shared by all four fires and by the boss itself.
		GameObject shot = Stage.Prefab(Stage.Sprite("WanyudoShot", null));
		foreach (string fire in new[] { "Fire1", "Fire3", "Fire5", "Fire7" })
		{
			GameObject f = Stage.Sprite(fire, wheel.transform);
			f.AddComponent<Animator>();
			f.AddComponent<WanyudoFire>().shotProjectile = shot;
			// The list keeps the order Fire1, Fire3, Fire5, Fire7, so shotPivotList[0] is Fire1,
			// the fire J34 checks first for Shoot and later for Vanish.
			wanyudo.shotPivotList.Add(f);
		}
		wanyudo.shotProjectile = shot;
		// The chained assignment sets both green speeds to 4, the (4, 4) velocity J34 expects
		// after 1.1 s.
		wanyudo.greenVerticalSpeed = wanyudo.greenHorizontalSpeed = 4;
		wanyudo.greenBounceQuantity = 2;
		// Each colour has a right and a left position, mirrored about x 0: ±3 green, ±5 red, and
		// ±5 at height 2 for purple.
		wanyudo.greenPositions = new List<GameObject> { Boss.Point("Green0", root, 3, 0).gameObject, Boss.Point("Green1", root, -3, 0).gameObject };
		wanyudo.redPositions = new List<GameObject> { Boss.Point("Red0", root, 5, 0).gameObject, Boss.Point("Red1", root, -5, 0).gameObject };
		wanyudo.purplePositions = new List<GameObject> { Boss.Point("Purple0", root, 5, 2).gameObject, Boss.Point("Purple1", root, -5, 2).gameObject };
		return wanyudo;
	}

	[Fact]
	public void J34_WanyudoChangesColorLosesFiresAndDies()
	{
		Game.Fresh();
		Wanyudo wanyudo = Boss.Fight("Wanyudo", BuildWanyudo, "Wanyudo02");
		Animator animator = wanyudo.GetComponent<Animator>();
		Enemy.Enemy enemy = wanyudo.GetComponent<Enemy.Enemy>();

		// After 1.1 s of the fight the wheel turns at 25 and the body moves at the green speeds.
		Engine.StepSeconds(1.1f);
		Assert.Equal(25, wanyudo.transform.Find("Wanyudo_Wheel").GetComponent<WanyudoWheel>().rotationSpeed);
		Assert.Equal(new Vector2(4, 4), wanyudo.GetComponent<Rigidbody2D>().velocity);
		Engine.StepSeconds(1);
		Assert.True(wanyudo.shotPivotList[0].GetComponent<Animator>().GetBool("Shoot"));

		// One shot of damage 1 takes 80 to 79, and a 30-point hit then makes Fire1 vanish, which
		// leaves 49.
		Boss.Shoot(wanyudo);
		Assert.Equal(79, enemy.HP);
		Boss.Hit(enemy, 30);
		Assert.True(wanyudo.transform.Find("Wanyudo_Wheel/Fire1").GetComponent<Animator>().GetBool("Vanish"));

		// Each Until runs at most 1200 frames: first until the Color parameter leaves 0, then
		// until the body is on screen, before the final hit.
		Boss.Until(() => animator.GetInteger("Color") != 0);
		Boss.Until(() => wanyudo.GetComponent<Renderer>().isVisible);
		// 49 is exactly what is left (80 − 1 − 30), so this hit takes HP to 0.
		Boss.Hit(enemy, 49);
		Boss.AssertBossDeath("Wanyudo02", AchievementConstants.AC_NINJA_STAGE_PART_1, "WanyudoBossBeaten");
		// The no-hit achievement is checked here because AssertBossDeath is called without its
		// noHit argument.
		Assert.Contains(AchievementConstants.AC_NO_HIT_ON_NINJA_STAGE_PART_1, Steamworks.SteamUserStats.Achievements);
		Assert.Equal(0, wanyudo.transform.Find("Wanyudo_Wheel").GetComponent<WanyudoWheel>().rotationSpeed);
	}

	// Kraken: the eyeball under Kraken_Eyes takes the hits; a machine gun as its shot; tentacles and bullet hives; the big ship.
	static Enemy.Kraken BuildKraken(Transform root)
	{
		// The Kraken body is a plain sprite with no Enemy. The Kraken_Eyeball child made by
		// Boss.Body holds the 40 HP and the boss id, so every hit in J36 goes to the eyeball.
		GameObject body = Stage.Sprite("Kraken", root);
		body.transform.position = new Vector3(5, 0, 0);
		body.AddComponent<BoxCollider2D>();
		body.AddComponent<Animator>();
		body.AddComponent<Rigidbody2D>();
		// These are empty child objects that have only their names.
		foreach (string pivot in new[] { "ShotPivot", "TentaclePivotBack", "TentaclePivotFront", "BulletHivePivot0", "BulletHivePivot1", "BulletHivePivot2", "BulletHivePivot3" })
			Game.Obj(pivot, body.transform);
		GameObject eyeball = Boss.Body("Kraken_Eyeball", Game.Obj("Kraken_Eyes", body.transform).transform, 5, 0, 40, "KrakenBossBeaten", typeof(KrakenEyeball));
		GameObject bullet = Stage.Prefab(Stage.Sprite("KrakenBullet", null));
		// The shooter's only projectile is the machine-gun prefab, which itself holds the bullet,
		// with bulletQuantity 3 and rateOfFire 0.1.
		MachineGunShot gun = Stage.Prefab(Stage.Sprite("KrakenMachineGun", null)).AddComponent<MachineGunShot>();
		gun.projectiles = new List<GameObject> { bullet };
		gun.bulletQuantity = 3;
		gun.rateOfFire = 0.1f;
		Enemy.ShootingEnemy shooter = body.AddComponent<Enemy.ShootingEnemy>();
		shooter.projectiles = new List<GameObject> { gun.gameObject };
		shooter.hasShootRange = false;
		Enemy.Kraken kraken = body.AddComponent<Enemy.Kraken>();
		body.AddComponent<KrakenActor>();
		// The tentacle and the hive are built without a parent and turned into prefabs, with 5 and
		// 1 HP; J36 looks for their clones under Root.
		GameObject tentacle = Boss.Body("KrakenTentacle", null, 0, 0, 5, "", typeof(TentacleKraken));
		Game.Obj("SplashFXPivot", tentacle.transform);
		kraken.tentacle = Stage.Prefab(tentacle);
		GameObject hive = Boss.Body("KrakenBulletHive", null, 0, 0, 1, "", typeof(Rigidbody2D));
		hive.AddComponent<KrakenBulletHive>().bullet = bullet;
		hive.GetComponent<KrakenBulletHive>().timeToShoot = 5;
		kraken.bulletHive = Stage.Prefab(hive);
		// The ship is found again by name in J36, so no other object may be called BigShip.
		Stage.Sprite("BigShip", root).AddComponent<Animator>().gameObject.AddComponent<BigShip>();
		return kraken;
	}

	[Fact]
	public void J36_KrakenClosesEyesAndDies()
	{
		Game.Fresh();
		// Here the opening calls startFight only once the KrakenEnter trigger has come, not at
		// once.
		Enemy.Kraken kraken = Boss.Fight("Kraken", BuildKraken, k => new[] { Boss.Act(k.gameObject, "startFight", "KrakenEnter") }, "Kraken02");
		Animator animator = kraken.GetComponent<Animator>();
		GameObject ship = GameObject.Find("BigShip");
		Enemy.Enemy eyeball = kraken.GetComponentInChildren<Enemy.Enemy>();

		// Broadcasting from Stage.Root reaches every active object, so the Kraken and the ship
		// both get the message and must both set Enter.
		Stage.Root.BroadcastMessage("OnBCEnterKraken");
		Assert.True(animator.GetBool("Enter") && ship.GetComponent<Animator>().GetBool("Enter"));
		ship.SendMessage("OnBCEnterKrakenFinish");
		Engine.Step(2);
		// The ship's finish message brings slow motion; timeScale is put back to 1 before the
		// fight goes on.
		Assert.Equal(0.3f, Time.timeScale);
		Time.timeScale = 1;
		Assert.NotNull(GameObject.Find("Root/KrakenTentacle(Clone)"));
		Assert.True(animator.GetBool("Shoot"));
		// Stands in for the shoot clip's end event; half a second later StopShot must be set.
		kraken.SendMessage("OnShootAnimationEnd");
		Engine.StepSeconds(0.5f);
		Assert.True(animator.GetBool("StopShot"));

		// Four shots of 1 take 40 to 36 and close the eyes; 3.1 s later they are open again.
		for (int i = 0; i < 4; i++) Boss.Shoot(eyeball);
		Assert.Equal(36, eyeball.HP);
		Assert.True(animator.GetBool("ClosedEyes"));
		Engine.StepSeconds(3.1f);
		Assert.False(animator.GetBool("ClosedEyes"));

		// 36 − 7 = 29, and the eyes close again.
		Boss.Hit(eyeball, 7);
		Assert.True(animator.GetBool("ClosedEyes"));
		Engine.StepSeconds(3.1f);
		// 29 − 10 = 19, under half of 40, and 50HP must be set; 3.1 s later a bullet hive clone
		// must exist under Root.
		Boss.Hit(eyeball, 10);
		Assert.True(animator.GetBool("50HP"));
		Engine.StepSeconds(3.1f);
		Assert.NotNull(GameObject.Find("Root/KrakenBulletHive(Clone)"));

		// 19 is what remains (40 − 4 − 7 − 10), so this hit kills.
		Boss.Hit(eyeball, 19);
		Boss.AssertBossDeath("Kraken02", AchievementConstants.AC_SEA_STAGE_PART_1, "KrakenBossBeaten");
		Assert.True(ship.GetComponent<Animator>().GetBool("Sink"));
		Assert.True(animator.GetBool("Death"));
	}

	// Lorraine: her weapon is a grandchild with a shot pivot, shots and a bomb; the big ship takes the chest loot.
	static Enemy.LorraineLearn BuildLorraine(Transform root)
	{
		// 30 HP; LorraineActor holds the loot list filled below.
		GameObject body = Boss.Body("Lorraine", root, 4, 0, 30, "LorraineBossBeaten", typeof(LorraineActor));
		// The weapon sits two levels down, under Arm, and J37 reaches it through
		// GetComponentInChildren.
		GameObject weapon = Stage.Sprite("Weapon", Game.Obj("Arm", body.transform).transform);
		weapon.AddComponent<Animator>();
		Game.Obj("ShotPivot", weapon.transform).transform.localPosition = new Vector3(-0.5f, 0.3f, 0);
		Enemy.LorraineWeapon lorraineWeapon = weapon.AddComponent<Enemy.LorraineWeapon>();
		lorraineWeapon.weapon1Projectile = Stage.Prefab(Stage.Sprite("LorraineShot1", null));
		lorraineWeapon.weapon2Projectile = Stage.Prefab(Stage.Sprite("LorraineShot2", null));
		GameObject bomb = Stage.Sprite("LorraineBomb", null);
		bomb.AddComponent<Animator>();
		Enemy.LorraineBomb lorraineBomb = bomb.AddComponent<Enemy.LorraineBomb>();
		// J37 expects Warning after 1.1 s and Explode 0.5 s after that, with these values.
		lorraineBomb.verticalSpeed = 3;
		lorraineBomb.duration = 1;
		lorraineBomb.warning = 0.3f;
		lorraineBomb.staticWarningDuration = 0.5f;
		lorraineWeapon.bomb = Stage.Prefab(bomb);
		Enemy.LorraineLearn lorraine = body.AddComponent<Enemy.LorraineLearn>();
		// Gives the boss the HUD, so its bar shrinks when she is hit.
		lorraine.bossGUI = Boss.gui;
		body.GetComponent<LorraineActor>().loot1.Add(Stage.Prefab(Stage.Sprite("Loot", null).AddComponent<ChestLoot>().gameObject));
		// The ship sits under BigShipPivot, which is where J37 looks for the loot clone.
		Stage.Sprite("BigShip", Game.Obj("BigShipPivot", root).transform);
		return lorraine;
	}

	[Fact]
	public void J37_LorraineShootsThrowsBombsAndDies()
	{
		Game.Fresh();
		// Both weapon endings get a waiting cutscene; with a fresh game the prize one is expected.
		Enemy.LorraineLearn lorraine = Boss.Fight("Lorraine", BuildLorraine, "Lorraine02WeaponPrize", "Lorraine02WeaponOwned");
		Animator weapon = lorraine.GetComponentInChildren<Enemy.LorraineWeapon>().GetComponent<Animator>();
		Enemy.Enemy enemy = lorraine.GetComponent<Enemy.Enemy>();

		// each attack clip: its event, then its end, which starts the next attack
		HashSet<string> attacks = new HashSet<string>();
		for (int i = 0; i < 8; i++)
		{
			// Each round takes the first trigger that is set, in the order ShootWeapon1,
			// ShootWeapon2, Bomb.
			string attack = new List<string> { "ShootWeapon1", "ShootWeapon2", "Bomb" }.Find(a => weapon.GetBool(a));
			attacks.Add(attack);
			// The trigger is cleared before the messages, so after the end message only the next
			// attack's trigger is left for the following round.
			weapon.ResetTrigger(attack);
			weapon.SendMessage("On" + attack);
			weapon.SendMessage("On" + attack + "AnimationEnd");
		}
		// In eight rounds all three attacks must have come up at least once.
		Assert.Equal(3, attacks.Count);
		Assert.NotNull(GameObject.Find("Root/LorraineShot1(Clone)"));
		GameObject bomb = GameObject.Find("Root/LorraineBomb(Clone)");
		Engine.StepSeconds(1.1f);
		Assert.True(bomb.GetComponent<Animator>().GetBool("Warning"));
		// Once the bomb warns it must be within 0.2 of the knight.
		Assert.True((bomb.transform.position - Stage.Knight.transform.position).magnitude < 0.2f);
		Engine.StepSeconds(0.5f);
		Assert.True(bomb.GetComponent<Animator>().GetBool("Explode"));

		// One shot takes 30 to 29 and shrinks the bar below 4; the 29-point hit then takes HP to
		// 0.
		Boss.Shoot(lorraine);
		Assert.Equal(29, enemy.HP);
		Assert.True(BarScale() < 4);
		Boss.Hit(enemy, 29);
		Boss.AssertBossDeath("Lorraine02WeaponPrize", null, "LorraineBossBeaten");
		// This fight gives no achievement at all.
		Assert.Empty(Steamworks.SteamUserStats.Achievements);
		Assert.True(lorraine.GetComponent<Animator>().GetBool("Defeated"));
		// After the defeat an attack's end message must start nothing, so the cleared parameters
		// stay empty.
		weapon.parameters.Clear();
		weapon.SendMessage("OnShootWeapon1AnimationEnd");
		Assert.Empty(weapon.parameters);

		// The search and loot event messages, sent in the order the clips would send them, must
		// leave a Loot clone under BigShipPivot/BigShip.
		lorraine.SendMessage("startSearchOnCutscene");
		lorraine.SendMessage("OnSearchAnimationLoopEvent1");
		GameObject.Find("Loot(Clone)").SendMessage("OnChestLootAnimationEvent");
		Assert.NotNull(GameObject.Find("BigShipPivot/BigShip/Loot(Clone)"));
	}

	// Knight Shadow: state machine (first state Talking), moveset of its public moves, shots with StraightShot,
	// the energy ray (ShadowRay on a DeathRay) and the ray points beside it under its parent.
	static KnightShadow BuildShadow(Transform root, bool lastStage)
	{
		// The ray points and the body share ShadowPivot; J33's sibling test finds the ray clones
		// under ShadowPivot/DeathRayPoints and expects the boss at RayPoint0 (5, 2) when it fires.
		GameObject pivot = Game.Obj("ShadowPivot", root);
		Boss.Point("RayPoint0", Game.Obj("DeathRayPoints", pivot.transform).transform, 5, 2);
		GameObject body = Boss.Body("KnightShadow", pivot.transform, 4, 0, 20, "KnightShadowBossBeaten", typeof(StateMachine), typeof(Moveset));
		Game.Obj("WeaponPivot", body.transform).transform.localPosition = new Vector3(-0.5f, 0, 0);
		KnightShadow shadow = body.AddComponent<KnightShadow>();
		body.AddComponent<KnightShadowActor>().shadowEnergyRayFX = Stage.Prefab(Game.Obj("ShadowEnergyRayFX", null));
		// The types string is empty, so the machine has no parameters and no transitions. Talking,
		// the first listed state, is the initial one.
		Boss.Machine(body, "", null, new[] { "Talking", "Attacking", "Fleeing", "Dodging", "Positioning", "Firing", "Dying" });
		// Each entry is Name:methods, so for example move Flee lists flee, move and charge.
		Boss.Moves(body, shadow, "Search:search move", "Flee:flee move charge", "Track:trackProjectile", "Dodge:dodge move", "Attack:attack", "Reposition:reposition", "Fire:fire");

		// false for the tutorial fight, true for the fight that fires energy rays.
		shadow.lastStage = lastStage;
		shadow.moveSpeed = 2;
		shadow.curveAccel = shadow.fleeAccel = 4;
		shadow.followOffset = 0.2f;
		shadow.aimOffset = 0.3f;
		shadow.minimumDistance = 3;
		shadow.maximumDistance = 6;
		shadow.minimumXDistance = 2;
		shadow.dangerDistance = new Vector2(3, 1);
		shadow.dodgeDuration = 0.4f;
		shadow.dodgeSpeed = 4;
		shadow.numberOfShots = 3;
		shadow.delayBetweenShots = 0.3f;
		shadow.chargingTime = 1;
		shadow.timeToFireEnergy = 0.5f;
		shadow.mainCamera = Stage.Camera;
		shadow.bossGUI = Boss.gui;
		shadow.shot = ShadowShot("ShadowShot");
		shadow.chargedShot = ShadowShot("ShadowChargedShot");
		shadow.chargeFX = Stage.Prefab(Game.Obj("ShadowChargeFX", null, typeof(Animator)));
		// The ray has two stages of 0.1 s that use the same blank sprite, lasts 1 s, and has
		// Point, Body and Butt children with colliders.
		GameObject ray = Game.Obj("ShadowRay", null, typeof(Enemy.DeathRay), typeof(ShadowRay));
		foreach (string part in new[] { "Point", "Body", "Butt" }) Stage.Sprite(part, ray.transform).AddComponent<BoxCollider2D>();
		Sprite blank = Engine.BlankSprite("Ray");
		ray.GetComponent<Enemy.DeathRay>().stages = new List<Enemy.DeathRay.RayStage> {
			new Enemy.DeathRay.RayStage { point = blank, body = blank, duration = 0.1f }, new Enemy.DeathRay.RayStage { point = blank, body = blank, duration = 0.1f } };
		ray.GetComponent<Enemy.DeathRay>().duration = 1;
		shadow.energyShot = Stage.Prefab(ray);
		return shadow;
	}

	/// <summary>
	/// Builds a shot prefab tagged EnemyProjectile. Its EnemyProjectile has speed and gravity 0 and
	/// its StraightShot has speed 5; J33 checks that a spawned shot's x falls within ten frames.
	/// </summary>
	static GameObject ShadowShot(string name)
	{
		GameObject shot = Stage.Sprite(name, null);
		shot.tag = "EnemyProjectile";
		shot.AddComponent<Rigidbody2D>();
		shot.AddComponent<BoxCollider2D>();
		Enemy.EnemyProjectile projectile = shot.AddComponent<Enemy.EnemyProjectile>();
		projectile.speed = projectile.gravity = 0;
		shot.AddComponent<StraightShot>().speed = 5;
		return Stage.Prefab(shot);
	}

	/// <summary>
	/// The name of the current state of the StateMachine on the same object as boss.
	/// </summary>
	static string State(Component boss)
	{
		return boss.GetComponent<StateMachine>().getCurrentState().name;
	}

	[Fact]
	public void J33_KnightShadowShootsDodgesAndEndsTheTutorial()
	{
		Game.Fresh();
		KnightShadow shadow = Boss.Fight("Tutorial", root => BuildShadow(root, false), "Tutorial02ToShop", "Tutorial02ToMap");
		Animator animator = shadow.GetComponent<Animator>();
		// Right after the opening the machine is already past Talking, its initial state.
		Assert.Equal("Attacking", State(shadow));

		Boss.Until(() => animator.GetBool("Shoot"));
		// Stands in for the shoot clip's spawn event; the clone is then found under Root.
		shadow.SendMessage("OnProjectileSpawn");
		GameObject shot = GameObject.Find("Root/ShadowShot(Clone)");
		float x = shot.transform.position.x;
		Engine.Step(10);
		Assert.True(shot.transform.position.x < x);

		// the knight charges a shot and lets it go: the shadow dashes out of its way
		ReInput.SetButton("Shoot", true);
		Engine.Step(1);
		Stage.ShotClip();
		// The button is held for 1.1 s of frames before it is released.
		Engine.StepSeconds(1.1f);
		ReInput.SetButton("Shoot", false);
		Engine.Step(1);
		Stage.ShotClip();
		Boss.Until(() => State(shadow) == "Dodging");
		// A dodge must set a nonzero Dash value.
		Assert.NotEqual(0, animator.GetInteger("Dash"));

		// volleys until the knight is one hit from death
		Stage.Knight.HP = 2 * Stage.Knight.damageRatio;
		// Each frame the test sends the spawn event whenever Shoot is set, and stops once HP is at
		// most one damageRatio. From 2 × damageRatio this needs at least one hit to land.
		Boss.Until(() => {
			if (animator.GetBool("Shoot")) shadow.SendMessage("OnProjectileSpawn");
			return Stage.Knight.HP <= Stage.Knight.damageRatio;
		});
		// This fight has no bestiary id and no achievement to check.
		Boss.AssertBossDeath("Tutorial02ToShop", null, null);
		Assert.Equal("Dying", State(shadow));
		Assert.Empty(Steamworks.SteamUserStats.Achievements);
	}

	[Fact]
	public void KnightShadowFiresEnergyRaysInTheLastStageAndTurnsToDragon()
	{
		Game.Fresh();
		KnightShadow shadow = Boss.Fight("Shadow", root => BuildShadow(root, true), "ShadowToDragon");
		Animator animator = shadow.GetComponent<Animator>();

		// The first Firing state must put the boss on RayPoint0.
		Boss.Until(() => State(shadow) == "Firing");
		Assert.Equal(new Vector3(5, 2, 0), shadow.transform.position);
		Assert.True(animator.GetBool("EnergyShot"));
		shadow.SendMessage("OnRayFiring");
		// The ray clone must go away on its own, and the boss must then go back to Attacking.
		Boss.Until(() => GameObject.Find("ShadowPivot/DeathRayPoints/ShadowRay(Clone)") == null);
		Boss.Until(() => State(shadow) == "Attacking");

		Boss.Until(() => State(shadow) == "Firing");
		shadow.SendMessage("OnRayFiring");
		Engine.Step(1);
		// 20 is the boss's whole HP; one second after the death the ray clone must be gone.
		Boss.Hit(shadow.GetComponent<Enemy.Enemy>(), 20);
		Boss.AssertBossDeath("ShadowToDragon", null, "KnightShadowBossBeaten");
		Engine.StepSeconds(1);
		Assert.Null(GameObject.Find("ShadowPivot/DeathRayPoints/ShadowRay(Clone)"));
		// Stands in for the cutscene's call; it must set HitLoop.
		shadow.SendMessage("transformToDragon");
		Assert.True(animator.GetBool("HitLoop"));
	}

	static void Set(object target, string field, object value)
	{
		// Finds only non-public instance fields that the runtime type can see. A private field
		// declared on a base class, or a misspelt name, gives null, and SetValue then throws a
		// NullReferenceException.
		target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
	}

	// The moves of a Moves enum, each calling its public "<Move>Move" method, in index order.
	static string[] Moves(System.Type moves)
	{
		// An enum name Dash, for example, gives "Dash:DashMove".
		return System.Array.ConvertAll(System.Enum.GetNames(moves), name => name + ":" + name + "Move");
	}

	// Dorago Murasaki on his Moth: both driven by state machines with the triggers and counters their code sets.
	static Enemy.DoragoMurasaki BuildDorago(Transform root)
	{
		// The moth is built with Boss.Body and then loses its Enemy at once, so it has no HP of
		// its own, and the 1 HP and empty id go with it.
		GameObject mothBody = Boss.Body("Moth", root, 4, 1, 1, "", typeof(StateMachine), typeof(Moveset));
		Object.DestroyImmediate(mothBody.GetComponent<Enemy.Enemy>());
		Enemy.Moth moth = mothBody.AddComponent<Enemy.Moth>();
		// Four triggers and four integers. In "fly_sickle_throws_counter>0", When finds the name
		// at index 4, an integer, and builds a Greater condition with integerValue 0. The states
		// come from the Moth.States enum in declared order, so its first name is the initial
		// state.
		Boss.Machine(mothBody, "ttttiiii", "fly_vertical fly_powder fly_to_ninja fly_horizontal fly_sickle_throws_counter fly_horizontal_bounces fly_horizontal_counter fly_teleport_counter",
			System.Enum.GetNames(typeof(Enemy.Moth.States)), "Wait>MountedFlyVertical:fly_vertical", "MountedFlyVertical>MountedFlyHorizontal:fly_sickle_throws_counter>0",
			"MountedFlyHorizontal>MountedFlyToKnight:fly_teleport_counter>0 fly_horizontal_bounces>0", "MountedFlyHorizontal>MountedTeleportAndAttack:fly_horizontal_bounces>0",
			"MountedTeleportAndAttack>MountedFlyHorizontal:fly_horizontal", "MountedFlyToKnight>UnmountedFlyDroppingPowder:fly_powder",
			"UnmountedFlyDroppingPowder>UnmountedFlyToNinja:fly_to_ninja", "UnmountedFlyToNinja>MountedFlyVertical:fly_vertical");
		Boss.Moves(mothBody, moth, Moves(typeof(Enemy.Moth.Moves)));
		Set(moth, "_defeatedPositionTransform", Boss.Point("MothDefeated", root, 6, 3));
		Set(moth, "_teleportBlinkInFx", Stage.Prefab(Game.Obj("BlinkIn", null)));
		Set(moth, "_teleportBlinkOutFx", Stage.Prefab(Game.Obj("BlinkOut", null)));
		GameObject poison = Stage.Sprite("MothPoison", null);
		MothPoison mothPoison = poison.AddComponent<MothPoison>();
		Set(mothPoison, "_speed", 1f);
		Set(mothPoison, "_duration", 2f);
		Set(moth, "_dropPowderPrefab", Stage.Prefab(poison));

		// The ninja starts where the moth does, at (4, 1), with 30 HP.
		GameObject body = Boss.Body("DoragoMurasaki", root, 4, 1, 30, "DoragoBossBeaten", typeof(StateMachine), typeof(Moveset));
		GameObject sicklePivot = Game.Obj("SicklePivot", body.transform);
		GameObject cannonPivot = Game.Obj("CannonPivot", body.transform);
		Enemy.DoragoMurasaki ninja = body.AddComponent<Enemy.DoragoMurasaki>();
		Set(body.AddComponent<DoragoMurasakiActor>(), "_sicklePivot", sicklePivot.transform);
		// Seven triggers. Each "*" transition is added to every listed state, so every state can
		// go to any of the seven targets on its trigger. Defeated is the one state that no
		// transition leads to.
		Boss.Machine(body, "ttttttt", "shoot_sickle idle teleport unmount dash shoot_pattern mount", new[] { "Idle", "MountedShoot", "MountedTeleportAndAttack",
			"UnmountAndDash", "UnmountedAttackKnight", "UnmountedShootPattern", "Mount", "Defeated" },
			"*>MountedShoot:shoot_sickle", "*>Idle:idle", "*>MountedTeleportAndAttack:teleport", "*>UnmountAndDash:unmount", "*>UnmountedAttackKnight:dash",
			"*>UnmountedShootPattern:shoot_pattern", "*>Mount:mount");
		Boss.Moves(body, ninja, Moves(typeof(Enemy.DoragoMurasaki.Moves)));
		ninja.bossGUI = Boss.gui;
		Set(ninja, "_moth", moth);
		Set(ninja, "_defeatedPositionTransform", Boss.Point("NinjaGround", root, 2, -3.5f));
		Set(ninja, "_sicklePivot", sicklePivot.transform);
		Set(ninja, "_cannonPivot", cannonPivot.transform);
		Set(ninja, "_dashFx", Stage.Prefab(Game.Obj("DashFX", null)));
		Set(ninja, "_dashFxPivot", body.transform);
		GameObject sickle = Stage.Sprite("ReturningSickle", null);
		sickle.AddComponent<CircleCollider2D>();
		sickle.AddComponent<Rigidbody2D>();
		sickle.AddComponent<ReturningSickle>();
		Set(ninja, "_returningSicklePrefab", Stage.Prefab(sickle));
		GameObject fireworks = Stage.Sprite("Fireworks", null);
		fireworks.AddComponent<Animator>();
		fireworks.AddComponent<BoxCollider2D>();
		Set(fireworks.AddComponent<NinjaFireworksProjectile>(), "_speed", 5f);
		Set(ninja, "_cannonProjectile", Stage.Prefab(fireworks));
		// A single cannon pattern named Two, aimed at two points on the knight's side.
		Set(ninja, "_cannonPatterns", new[] { new Enemy.DoragoMurasaki.CannonPattern { Name = "Two", Transforms = new[] { Boss.Point("Target0", root, -3, 2), Boss.Point("Target1", root, -5, -2) } } });
		return ninja;
	}

	// One frame of Dorago's clips: each started clip calls its event as it would.
	static void DoragoClips(Enemy.DoragoMurasaki ninja, int frame)
	{
		Animator animator = ninja.GetComponent<Animator>();
		// Each pair is a trigger and the event message of its clip. The trigger is reset when it
		// is handled, so each setting fires the event once.
		foreach (string[] clip in new[] { new[] { "sickleThrow", "AnimatorThrowSickle" }, new[] { "sickleCatch", "AnimatorSickleCatch" },
			new[] { "jumpStart", "AnimatorJumpStarted" }, new[] { "dash", "AnimatorDashWarmupEnded" }, new[] { "getUp", "AnimatorDefeatedGotUp" } })
			if (animator.GetBool(clip[0]))
			{
				animator.ResetTrigger(clip[0]);
				ninja.SendMessage(clip[1]);
			}
		// While shootingCannon holds, the cannon event runs on every 30th frame, counting frame 0,
		// with a clip weight of 1.
		if (animator.GetBool("shootingCannon") && frame % 30 == 0)
			ninja.GetComponent<DoragoMurasakiActor>().AnimatorShootCannon(new AnimationEvent { animatorClipInfo = new AnimatorClipInfo { weight = 1 } });
	}

	[Fact]
	public void J35_DoragoMurasakiRidesUnmountsRemountsAndDies()
	{
		Game.Fresh();
		Enemy.DoragoMurasaki ninja = Boss.Fight("Dorago", BuildDorago, "Ninja02WeaponPrize", "Ninja02WeaponOwned");
		Enemy.Moth moth = Object.FindObjectOfType<Enemy.Moth>();
		List<string> states = new List<string>();
		bool poison = false, fireworks = false, sickle = false;
		// The loop runs for at most 3600 frames. It ends once the ninja has been through Mount and
		// is back in MountedShoot, and it records every state change and whether each projectile
		// clone was seen.
		for (int frame = 0; frame < 3600 && !(states.Contains("Mount") && State(ninja) == "MountedShoot"); frame++)
		{
			DoragoClips(ninja, frame);
			Engine.Step(1);
			// A state is added only when it differs from the last one recorded, so a state that
			// lasts several frames counts once.
			if (states.Count == 0 || states[states.Count - 1] != State(ninja)) states.Add(State(ninja));
			poison |= GameObject.Find("MothPoison(Clone)") != null;
			fireworks |= GameObject.Find("Fireworks(Clone)") != null;
			sickle |= GameObject.Find("ReturningSickle(Clone)") != null;
		}
		// The full cycle, with Idle between every two attacks.
		Assert.Equal(new[] { "MountedShoot", "Idle", "MountedTeleportAndAttack", "Idle", "UnmountAndDash", "Idle", "UnmountedAttackKnight", "Idle",
			"UnmountedShootPattern", "Idle", "Mount", "MountedShoot" }, states.ToArray());
		Assert.True(poison && fireworks && sickle);

		Boss.Until(() => ninja.GetComponent<Renderer>().isVisible);
		Boss.Shoot(ninja);
		// 30 → 29 from the shot; the 29-point hit then takes HP to 0, and both machines must end
		// in Defeated.
		Assert.Equal(29, ninja.GetComponent<Enemy.Enemy>().HP);
		Assert.True(BarScale() < 4);
		Boss.Hit(ninja.GetComponent<Enemy.Enemy>(), 29);
		Boss.AssertBossDeath("Ninja02WeaponPrize", AchievementConstants.AC_NINJA_STAGE_PART_2, "DoragoBossBeaten");
		Assert.Equal("Defeated", State(ninja));
		Assert.Equal("Defeated", State(moth));
	}

	[Fact]
	public void KnightShadowEndsTheTutorialWhenTheKnightIsOneHitFromDeath()
	{
		Game.Fresh();
		// With this flag set, J33's fight ends in Tutorial02ToMap instead of Tutorial02ToShop.
		GameState.SetBool("NotFirstTimeTutorial", true);
		KnightShadow shadow = Boss.Fight("Tutorial", root => BuildShadow(root, false), "Tutorial02ToShop", "Tutorial02ToMap");
		// One point above one hit from death, the fight must go on for five frames.
		Stage.Knight.HP = Stage.Knight.damageRatio + 1;
		Engine.Step(5);
		Assert.Equal("Attacking", State(shadow));
		// Exactly one hit from death: one frame later the closing cutscene runs and the boss is
		// disabled.
		Stage.Knight.HP = Stage.Knight.damageRatio;
		Engine.Step(1);
		Assert.Equal("Tutorial02ToMap", Stage.Root.GetComponent<CutsceneManager>().currentCutscene.name);
		Assert.False(shadow.enabled);
	}
}
