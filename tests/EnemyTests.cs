/*
 * Exercises the enemy components in a simulated stage. Ready builds a fresh stage at a chosen
 * difficulty with the knight carrying a 2x2 PlayerBounds collider, and Spawn and Stage.Enemy place
 * enemies relative to the knight via Near. The engine is then stepped frame by frame while the
 * tests play animation events by hand with SendMessage. Shoot fires the knight's shot and waits
 * for it to land, while At, Count and Field check positions, direct children of the stage root and
 * non-public fields. The J31 tests cover the shared enemy core, the J32 tests one stage's enemies
 * each, and the last theories pin single rules.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Enemy;
using MelteLor;
using UnityEngine;
using Xunit;

// J31 the enemy core (hits, death, payout, bestiary, drops, enemy shots, shooter, flight, boss data) and J32 the stage enemies.
public class EnemyTests
{
	// A stage with the knight flown in and ready; more inside extra(root) before anything wakes.
	private static GryphonKnight.GryphonKnight Ready(Action<Transform> extra = null, int difficulty = 1)
	{
		Game.Fresh();
		// Difficulty is stored before the stage is built, so enemies can read CurrentDifficulty
		// when they wake.
		GameState.SetInt("CurrentDifficulty", difficulty);
		Stage.Build(root => {
			// The PlayerBounds child is parented to the knight, so it moves with it.
			GameObject bounds = Game.Obj("PlayerBounds", Stage.Knight.transform, typeof(BoxCollider2D));
			bounds.tag = "PlayerBounds";
			bounds.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
			if (extra != null) extra(root);
		});
		Stage.Ready();
		return Stage.Knight;
	}

	// Where the knight is, with an offset.
	private static Vector3 Near(float x, float y)
	{
		return Stage.Knight.transform.position + new Vector3(x, y, 0);
	}

	// A sprite object with the given behaviours, woken as a scene object (fields set in init first).
	private static GameObject Spawn(string name, Vector3 position, Action<GameObject> init, params Type[] components)
	{
		GameObject go = null;
		// Everything is created inside Engine.Build, so the components are added and init has run
		// before the object wakes; go is assigned inside the callback.
		Engine.Build(() => {
			go = Stage.Sprite(name, null);
			go.transform.position = position;
			foreach (Type t in components) go.AddComponent(t);
			if (init != null) init(go);
		});
		return go;
	}

	// A trigger collider child.
	private static GameObject Child(GameObject parent, string name, float x, float y, float size, params Type[] components)
	{
		GameObject go = Game.Obj(name, parent.transform, components);
		go.transform.localPosition = new Vector3(x, y, 0);
		go.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
		return go;
	}

	// The knight fires one shot straight ahead and the frames run until it lands (or a second passes).
	private static void Shoot(Enemy.Enemy enemy)
	{
		// The loop waits up to 60 frames (one second). It ends on the first frame the HP differs
		// from its value before the shot, or when the enemy reference compares equal to null after
		// destruction.
		int hp = enemy.HP;
		Stage.Press("Shoot");
		Stage.ShotClip();
		for (int i = 0; i < 60 && enemy != null && enemy.HP == hp; i++) Engine.Step(1);
	}

	private static void At(Vector3 expected, Vector3 actual)
	{
		// Vector2.Distance drops z, so only x and y are compared, with a tolerance of 0.05.
		Assert.True(Vector2.Distance(expected, actual) < 0.05f, "expected " + expected.x + "," + expected.y + ", was " + actual.x + "," + actual.y);
	}

	private static int Count(string name)
	{
		int n = 0;
		// Only direct children of the stage root are counted, so clones parented elsewhere are not
		// included.
		foreach (Transform t in Stage.Root.transform) if (t.name == name) n++;
		return n;
	}

	private static object Field(object target, string name, object value)
	{
		// Looks up public or non-public instance fields. A null value only reads; any other value
		// is written first, and the value read back is returned. An unknown field name leaves f
		// null and throws.
		FieldInfo f = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		if (value != null) f.SetValue(target, value);
		return f.GetValue(target);
	}

	// ---------- J31 ----------

	[Fact]
	public void J31_KnightShotHurtsFlashesKillsPaysWritesBestiaryAndDrops()
	{
		GryphonKnight.GryphonKnight knight = Ready(root => {
			// The DivinationBar with its Bar child is what the enemy later carries as its life
			// bar, found under the bat after the first frame.
			GameObject bar = Stage.Sprite("DivinationBar", null);
			bar.AddComponent<DivinationBar>();
			Stage.Sprite("Bar", bar.transform);
		});
		Enemy.Enemy bat = Stage.Enemy("Bat", Near(4, 0), hp: 2, money: 5);
		bat.id = "Bat";
		bat.paysOutsideCombo = true;
		GameObject coin = Stage.Prefab(Stage.Sprite("Coin", null));
		// A chanceToDrop of 100 is what the test relies on for the coin to appear when the bat
		// dies.
		bat.gameObject.AddComponent<ItemDropper>().droppables.Add(new ItemDropper.Droppable { item = coin, chanceToDrop = 100 });
		Engine.Step(1);
		Transform lifeBar = bat.transform.Find("DivinationBar/Bar");
		int money = knight.money;

		Shoot(bat);
		Assert.Equal(1, bat.HP);
		Assert.Equal(bat.hitColor, bat.GetComponent<SpriteRenderer>().material.color);
		// The bar's x scale is HP over maximum: 1 of 2 gives 0.5.
		Assert.Equal(0.5f, lifeBar.localScale.x);

		Engine.Step(20);
		Shoot(bat);
		Assert.True(bat.isDead);
		Assert.True(bat.GetComponent<Animator>() == null || bat.GetComponent<Animator>().GetBool("Death"));
		// Death pays the 5 money because paysOutsideCombo is set. It also counts KillsTotal, adds
		// the id to Compendium and records 'id:count' in EnemyKills, and the life bar goes with
		// the enemy.
		Assert.Equal(money + 5, knight.money);
		Assert.Equal(1, GameState.GetInt("KillsTotal"));
		Assert.Contains("Bat", GameState.GetStringArray("Compendium"));
		Assert.Equal(new[] { "Bat:1" }, GameState.GetStringArray("EnemyKills"));
		Assert.NotNull(GameObject.Find("Coin(Clone)"));
		Assert.True(lifeBar == null);
	}
	/// <summary>
	/// An EnemyProjectile-tagged shot costs damageRatio HP and leaves speed alone. Untagged shots
	/// carrying a condition cost no HP but scale moveSpeed: poison by 0.5, psionic by -1.
	/// </summary>
	[Theory]
	[InlineData("EnemyProjectile", KnightConditions.ConditionTypes.None, true, 1f)]
	[InlineData("Untagged", KnightConditions.ConditionTypes.Poison, false, 0.5f)]
	[InlineData("Untagged", KnightConditions.ConditionTypes.Psionic, false, -1f)]
	public void J31_EnemyShotHurtsTheKnightOrSetsItsCondition(string tag, KnightConditions.ConditionTypes condition, bool hurts, float speedFactor)
	{
		GryphonKnight.GryphonKnight knight = Ready();
		int hp = knight.HP;
		float speed = knight.moveSpeed;
		GameObject shot = Spawn("Spit", Near(3, 0), go => {
			go.tag = tag;
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
			EnemyProjectile p = go.AddComponent<EnemyProjectile>();
			p.heightAdjustment = 0;
			p.gravity = 0;
			p.condition = condition;
		}, typeof(Rigidbody2D));
		// Within 60 frames the shot must reach the knight 3 units away and be destroyed.
		Engine.Step(60);
		Assert.True(shot == null);
		Assert.Equal(hurts ? hp - knight.damageRatio : hp, knight.HP);
		Assert.Equal(speed * speedFactor, knight.moveSpeed, 3);
	}

	[Fact]
	public void J31_ShooterFiresOnItsRateOfFire()
	{
		Ready();
		GameObject spit = Stage.Prefab(Stage.Sprite("Spit", null));
		GameObject shooter = Spawn("Shooter", Near(5, 0), go => {
			Game.Obj("ShotPivot", go.transform);
			ShootingEnemy s = go.AddComponent<ShootingEnemy>();
			s.projectiles = new List<GameObject> { spit };
			s.hasShootRange = false;
			s.rateOfFire = 1.5f;
		}, typeof(Animator), typeof(Rigidbody2D));
		Animator animator = shooter.GetComponent<Animator>();
		List<float> shots = new List<float>();
		// The test stands in for the animation: when Shoot is set it resets the trigger and sends
		// OnShootAnimationEnd, and that is when a projectile appears.
		for (int i = 0; i < 200; i++)
		{
			Engine.Step(1);
			if (!animator.GetBool("Shoot")) continue;
			animator.ResetTrigger("Shoot");
			shooter.SendMessage("OnShootAnimationEnd");
			shots.Add(Time.time);
		}
		// 200 frames is about 3.3 s; at one shot per 1.5 s that fits exactly three, each 1.5 s
		// apart to one decimal, and three Spit clones.
		Assert.Equal(3, shots.Count);
		Assert.Equal(1.5f, shots[1] - shots[0], 1);
		Assert.Equal(1.5f, shots[2] - shots[1], 1);
		Assert.Equal(3, Count("Spit(Clone)"));
	}

	[Fact]
	public void J31_FlightPathsFollowTheirNodesAndHomingChasesTheKnight()
	{
		GryphonKnight.GryphonKnight knight = Ready();
		Vector3 start = Near(3, 1);
		GameObject flyer = Spawn("Flyer", start, go => {
			GameObject pattern = Game.Obj("Pattern", null);
			Game.Obj("0", pattern.transform);
			Game.Obj("1", pattern.transform).transform.localPosition = new Vector3(2, 0, 0);
			Game.Obj("2", pattern.transform).transform.localPosition = new Vector3(2, 2, 0);
			FlyPatterns fly = go.AddComponent<FlyPatterns>();
			fly.pattern = pattern.transform;
			fly.movementType = FlyPatterns.MovementType.CONSTANT;
			fly.nodeOptions = new List<FlyPatterns.NodeOption>();
			// Each leg takes timeToReachNode = 1 s, and node offsets are applied from the flyer's
			// start, as the asserts show. Both legs are 2 units long, so at 31 frames it is
			// halfway (x + 1), at 61 frames it sits on node 1, and 61 frames later on node 2.
			fly.timeToReachNode = 1;
		});
		GameObject skull = Spawn("Skull", Near(4, -2), go => {
			FlyHoming homing = go.AddComponent<FlyHoming>();
			homing.maxSpeed = 2;
			homing.turnAcceleration = 10;
		});

		Engine.Step(31);
		Assert.Equal(start.x + 1, flyer.transform.position.x, 1);
		Engine.Step(30);
		At(start + new Vector3(2, 0, 0), flyer.transform.position);
		Engine.Step(61);
		At(start + new Vector3(2, 2, 0), flyer.transform.position);
		// The skull starts about 4.5 units away (4 right, 2 down); after about two seconds of
		// homing at maxSpeed 2 it is within 2.5.
		Assert.True(Vector2.Distance(skull.transform.position, knight.transform.position) < 2.5f);
	}

	[Fact]
	public void J31_StateMachineAndMovesetDriveABossByData()
	{
		Ready();
		GameObject target = Game.Obj("DefeatedPosition", null);
		target.transform.position = Near(4, 2);
		GameObject moth = Spawn("Moth", Near(4, 0), go => {
			StateMachine machine = go.AddComponent<StateMachine>();
			// One integer parameter, hits; Wait moves to Defeated only once hits is greater than
			// 2.
			machine.parameters = new[] { new Parameter { name = "hits", type = Parameter.ParameterType.Integer } };
			machine.states = new[] {
				new State { name = "Wait", transitions = new[] { new Transition { name = "Defeated", conditions = new[] {
					new Condition { parameterIndex = 0, nComparison = Condition.NumericalComparison.Greater, integerValue = 2 } } } } },
				new State { name = "Defeated", transitions = new Transition[0] }
			};
			Moveset moveset = go.AddComponent<Moveset>();
			List<Moveset.Move> moves = new List<Moveset.Move>();
			// Each Moth.Moves name becomes a move calling the method named name + 'Move' on the
			// Moth script.
			foreach (string move in Enum.GetNames(typeof(Moth.Moves))) moves.Add(new Moveset.Move { name = move, methodsNames = new[] { move + "Move" } });
			moveset.moves = moves.ToArray();
			go.AddComponent<Animator>();
			go.AddComponent<BoxCollider2D>();
			moveset.behaviourScript = go.AddComponent<Moth>();
			// The field is not public, so reflection sets it inside the build, before Moth wakes.
			Field(moveset.behaviourScript, "_defeatedPositionTransform", target.transform);
		});
		StateMachine states = moth.GetComponent<StateMachine>();
		Engine.Step(2);
		Assert.Equal("Wait", states.getCurrentState().name);
		// 2 is not greater than 2, so the state holds and the moth keeps its height through 30
		// frames.
		states.addInteger("hits", 2);
		Engine.Step(30);
		Assert.Equal("Wait", states.getCurrentState().name);
		Assert.Equal(Near(4, 0).y, moth.transform.position.y, 3);

		// Reaching 3 switches the state inside addInteger itself, with no frame stepped.
		states.addInteger("hits", 1);
		Assert.Equal("Defeated", states.getCurrentState().name);
		Engine.Step(120);
		At(target.transform.position, moth.transform.position);

		// A trigger that one transition checks while its other condition fails is left for the next transition.
		GameObject door = Game.Obj("Door", null);
		Boss.Machine(door, "ti", "open locked", new[] { "Shut" }, "Shut>Locked:open locked>0", "Shut>Open:open");
		Engine.Step(1);
		door.GetComponent<StateMachine>().setTrigger("open");
		Assert.Equal("Open", door.GetComponent<StateMachine>().getCurrentState().name);
	}
	// ---------- J32 ----------

	[Fact]
	public void J32_NinjaStage_NinjaThrowsAReturningShurikenAndDashesAndTheSamuraiEntersAndAttacks()
	{
		Ready();
		GameObject shuriken = Stage.Prefab(Stage.Sprite("BigShuriken", null));
		shuriken.AddComponent<Rigidbody2D>();
		BigShuriken big = shuriken.AddComponent<BigShuriken>();
		big.speed = 2;
		big.timeToReturn = 0.5f;
		GameObject ninja = Spawn("Ninja", Near(5, 0), go => {
			Game.Obj("ShotPivot", go.transform);
			Game.Obj("ShurikenReturnPivot", go.transform).transform.localPosition = new Vector3(0, 0.5f, 0);
			Game.Obj("DashPivot", go.transform);
			Stage.Sprite("BackShuriken", go.transform);
			ShootingJumpingEnemy n = go.AddComponent<ShootingJumpingEnemy>();
			n.startInvisible = false;
			// Ten ground shots before jumping keeps the ninja throwing until startJumping is
			// forced below.
			n.groundShotsBeforeJumping = 10;
			n.groundShotProjectile = shuriken;
			n.dashAttackOnJump = true;
			n.jumpSpeed = 3;
			n.fallingSpeed = 6;
			n.dashFX = Stage.Prefab(Stage.Sprite("DashFX", null));
		}, typeof(Animator), typeof(Rigidbody2D), typeof(Enemy.Ninja));
		Animator animator = ninja.GetComponent<Animator>();
		SpriteRenderer back = ninja.transform.Find("BackShuriken").GetComponent<SpriteRenderer>();

		// The knight is 5 units to the left, so the thrown shuriken flies with negative x velocity
		// and the BackShuriken sprite is hidden while it is out.
		Engine.Step(60);
		Assert.True(animator.GetBool("Shoot"));
		ninja.SendMessage("OnShootAnimationEnd");
		Engine.Step(1);
		GameObject thrown = GameObject.Find("Root/BigShuriken(Clone)");
		Assert.True(thrown.GetComponent<Rigidbody2D>().velocity.x < 0);
		Assert.False(back.enabled);
		// Within three seconds the shuriken (speed 2, timeToReturn 0.5 s) has come back and been
		// destroyed, the back sprite shows again and PickShuriken is set.
		Engine.Step(180);
		Assert.True(thrown == null);
		Assert.True(back.enabled);
		Assert.True(animator.GetBool("PickShuriken"));

		ninja.GetComponent<ShootingJumpingEnemy>().startJumping = true;
		// Jumping is polled for up to 4 s; the jump-start event is then sent by hand, and the
		// DashFX clone appearing marks the dash, which moves left.
		for (int i = 0; i < 240 && !animator.GetBool("Jumping"); i++) Engine.Step(1);
		ninja.SendMessage("OnJumpStartAnimationEnd");
		for (int i = 0; i < 120 && GameObject.Find("DashFX(Clone)") == null; i++) Engine.Step(1);
		Assert.True(animator.GetBool("Dash"));
		Assert.True(ninja.GetComponent<Rigidbody2D>().velocity.x < 0);

		Node node = Stage.Prefab(Game.Obj("Node", null)).AddComponent<Node>();
		GameObject samurai = Spawn("SamuraiOni", Near(3, 0), go => {
			go.transform.SetParent(Stage.Root.transform, true);
			go.transform.localScale = new Vector3(-1, 1, 1);
			Game.Obj("ShotPivot", go.transform);
			// Arm sprite and collider start off: the entry turns the collider on, and the attack
			// shows the arm.
			Stage.Sprite("SamuraiArm", go.transform).GetComponent<SpriteRenderer>().enabled = false;
			go.AddComponent<BoxCollider2D>().enabled = false;
			SamuraiOni oni = go.AddComponent<SamuraiOni>();
			oni.node = node;
			oni.distanceToStop = 2;
			oni.delayToStart = 0.01f;
			oni.frontProjectile = Stage.Prefab(Stage.Sprite("OniShot", null));
			Child(go, "AttackRange1", 0, 0, 6, typeof(AttackRangeSamurai)).GetComponent<AttackRangeSamurai>().samurai = oni;
		}, typeof(Animator), typeof(Rigidbody2D));
		Animator oniAnimator = samurai.GetComponent<Animator>();
		// Broadcasting OnBCEnterNode with the samurai's own node starts its entry after
		// delayToStart.
		Stage.Root.BroadcastMessage("OnBCEnterNode", node);
		Engine.Step(2);
		Assert.True(oniAnimator.GetBool("Enter"));
		Assert.True(samurai.GetComponent<Collider2D>().enabled);
		samurai.SendMessage("OnEnterAnimationEnd");
		// The knight is 3 units away, inside the 6-unit AttackRange1 box, so once the entry ends
		// the samurai attacks; OnAttackFrontEvent spawns one frontProjectile.
		Engine.Step(60);
		Assert.True(samurai.transform.Find("SamuraiArm").GetComponent<SpriteRenderer>().enabled);
		Assert.True(oniAnimator.GetBool("Attack"));
		samurai.SendMessage("OnAttackFrontEvent");
		Assert.Equal(1, Count("OniShot(Clone)"));
	}

	[Fact]
	public void J32_SeaStage_CannonFiresItsTurnsAndTheVoodooPirateTeleports()
	{
		Ready();
		GameObject ball = Stage.Prefab(Stage.Sprite("Cannonball", null));
		ball.AddComponent<Rigidbody2D>();
		Cannonball c = ball.AddComponent<Cannonball>();
		c.SpeedHorizontal = -3;
		c.SpeedVertical = 3;
		GameObject cannon = Spawn("Cannon", Near(5, 0), go => {
			Game.Obj("ShotPivot", go.transform);
			go.AddComponent<Cannon>().smokeFX = Stage.Prefab(Stage.Sprite("Smoke", null));
			ShootingEnemy s = go.AddComponent<ShootingEnemy>();
			s.projectiles = new List<GameObject> { ball };
			s.useStandardShoot = false;
			s.shouldFacePlayer = false;
			s.rateOfFire = 1;
			Child(go, "ShootRange", 0, 0, 12, typeof(ShootRange)).GetComponent<ShootRange>().shooter = s;
		}, typeof(Animator), typeof(Rigidbody2D));
		Animator animator = cannon.GetComponent<Animator>();
		// After half a second OpenCounter is above 0.4, and the open animation's end is then sent
		// by hand.
		Engine.Step(30);
		Assert.True(animator.GetFloat("OpenCounter") > 0.4f);
		cannon.SendMessage("OnOpenAnimationEnd");

		List<Vector2> shots = new List<Vector2>();
		// For each shoot trigger seen, the test resets it, ends the animation, steps a frame and
		// records each new cannonball velocity once.
		for (int i = 0; i < 200; i++)
		{
			Engine.Step(1);
			foreach (string turn in new[] { "ShootHorizontal", "ShootDiagonal", "ShootVertical" })
			{
				if (!animator.GetBool(turn)) continue;
				animator.ResetTrigger(turn);
				cannon.SendMessage("OnShootAnimationEnd");
				Engine.Step(1);
				foreach (Transform t in Stage.Root.transform)
					if (t.name == "Cannonball(Clone)" && !shots.Contains(t.GetComponent<Rigidbody2D>().velocity)) shots.Add(t.GetComponent<Rigidbody2D>().velocity);
			}
		}
		// The turns come horizontal, diagonal, vertical; the diagonal scales both speeds by 0.77,
		// giving about (-2.31, 2.31).
		Assert.Equal(new[] { new Vector2(-3, 0), new Vector2(-3 * 0.77f, 3 * 0.77f), new Vector2(0, 3) }, shots.ToArray());

		GameObject pirate = Spawn("SailorVoodoo", Near(3, 1), go => {
			Game.Obj("ShotPivot", go.transform);
			Game.Obj("ShieldPivot", go.transform);
			Game.Obj("TeleportPivot", go.transform).transform.localPosition = new Vector3(2, 0, 0);
			go.AddComponent<ShootingEnemy>().projectiles = new List<GameObject>();
			SailorVoodoo voodoo = go.AddComponent<SailorVoodoo>();
			voodoo.rateOfTeleport = 1;
			voodoo.teleportTime = 0.5f;
		}, typeof(Animator), typeof(Rigidbody2D));
		Vector3 home = pirate.transform.position;
		// With rateOfTeleport 1, the teleport is due after 61 frames, and moveOnTeleport jumps to
		// the TeleportPivot 2 units right. After teleportTime 0.5 s (31 frames), ReachTeleport is
		// set and the second call brings the pirate back home.
		Engine.Step(61);
		Assert.True(pirate.GetComponent<Animator>().GetBool("Teleport"));
		pirate.SendMessage("moveOnTeleport");
		At(home + new Vector3(2, 0, 0), pirate.transform.position);
		Engine.Step(31);
		Assert.True(pirate.GetComponent<Animator>().GetBool("ReachTeleport"));
		pirate.SendMessage("moveOnTeleport");
		At(home, pirate.transform.position);
	}

	[Fact]
	public void J32_ForestStage_PlantWakesAndBitesAndSpiderSpitsAtTheKnight()
	{
		Ready();
		// At 1.5 units the plant is inside both the 5-unit BirthRange and the 2-unit AttackRange,
		// so within two frames it is born and bites.
		GameObject plant = Spawn("CarnivorousPlant", Near(1.5f, 0), go => {
			CarnivorousPlant p = go.AddComponent<CarnivorousPlant>();
			Child(go, "BirthRange", 0, 0, 5, typeof(BirthRange)).GetComponent<BirthRange>().plant = p;
			Child(go, "AttackRange1", 0, 0, 2, typeof(AttackRange)).GetComponent<AttackRange>().plant = p;
		}, typeof(Animator));
		GameObject web = Stage.Prefab(Stage.Sprite("SpiderWeb", null));
		web.AddComponent<Rigidbody2D>();
		web.AddComponent<Animator>();
		web.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
		web.AddComponent<SpiderProjectile>().speed = 5;
		GameObject spider = Spawn("Spider", Near(4, 0), go => {
			Game.Obj("ShotPivot", go.transform);
			Spider sp = go.AddComponent<Spider>();
			sp.projectile = web;
		}, typeof(Animator), typeof(Rigidbody2D));

		Engine.Step(2);
		Animator animator = plant.GetComponent<Animator>();
		Assert.True(animator.GetBool("Birth"));
		Assert.True(animator.GetBool("AttackFront"));
		GameObject shot = GameObject.Find("Root/SpiderWeb(Clone)");
		// The web leaves toward the knight 4 units left at speed 5, covering that in 0.8 s. After
		// 60 frames it has hit: Hit is set, its collider is off and it has stopped.
		Assert.Equal(new Vector2(-5, 0), shot.GetComponent<Rigidbody2D>().velocity);
		Engine.Step(60);
		Assert.True(shot.GetComponent<Animator>().GetBool("Hit"));
		Assert.False(shot.GetComponent<Collider2D>().enabled);
		Assert.Equal(Vector2.zero, shot.GetComponent<Rigidbody2D>().velocity);
	}

	[Fact]
	public void J32_MagicStage_MushroomLeavesAPoisonCloudAndAPsionicShieldInvertsTheKnight()
	{
		GryphonKnight.GryphonKnight knight = Ready();
		float speed = knight.moveSpeed;
		GameObject cloud = Stage.Prefab(Stage.Sprite("PoisonCloud", null));
		cloud.AddComponent<BoxCollider2D>();
		cloud.AddComponent<PoisonCloud>().condition = KnightConditions.ConditionTypes.Poison;
		Enemy.Enemy mushroom = Stage.Enemy("PoisonMushroom", Near(3, 0));
		PoisonMushroom m = mushroom.gameObject.AddComponent<PoisonMushroom>();
		m.poisonCloud = cloud;
		m.cloudDuration = 1;
		// The mushroom stands 3 units right of the knight, so the pivot at -3 drops the cloud on
		// the knight.
		Game.Obj("PoisonCloudPivot1", mushroom.transform).transform.localPosition = new Vector3(-3, 0, 0);

		Shoot(mushroom);
		Engine.Step(2);
		Assert.True(mushroom.isDead);
		Assert.NotNull(GameObject.Find("PoisonCloud(Clone)"));
		// Standing in the cloud halves moveSpeed; cloudDuration 1 s removes the cloud within the
		// next 60 frames.
		Assert.Equal(speed / 2, knight.moveSpeed, 3);
		Engine.Step(60);
		Assert.Null(GameObject.Find("PoisonCloud(Clone)"));

		// The shield is spawned 3 units up and then moved onto the knight after waking; the
		// expected -speed/2 is the halved speed with its sign flipped.
		GameObject shield = Spawn("PsionicShield", Near(0, 3), go => {
			go.AddComponent<BoxCollider2D>();
			go.AddComponent<PsionicShield>().condition = KnightConditions.ConditionTypes.Psionic;
		});
		Engine.Step(1);
		shield.transform.position = Near(0, 0);
		Engine.Step(1);
		Assert.Equal(-speed / 2, knight.moveSpeed, 3);
	}

	[Fact]
	public void J32_DesertStage_SandwormLaysTilesAndTurnsAndAShotVultureFalls()
	{
		Ready();
		GameObject sands = Game.Obj("Sands", null);
		GameObject worm = Spawn("Sandworm", Near(2, -1), go => {
			go.transform.SetParent(sands.transform, true);
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
			Sandworm s = go.AddComponent<Sandworm>();
			s.speed = 2;
			s.longSandTile = Stage.Prefab(Stage.Sprite("LongSand", null));
			s.curveSandTile = Stage.Prefab(Stage.Sprite("CurveSand", null));
			GameObject turn = Game.Obj("SandwormTurnRight", sands.transform, typeof(BoxCollider2D));
			// The turn marker sits 1.5 units above the worm's start, inside Sands with the worm.
			turn.transform.position = go.transform.position + new Vector3(0, 1.5f, 0);
			turn.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
		}, typeof(Animator), typeof(Rigidbody2D));
		Vector3 start = worm.transform.position;
		worm.GetComponent<Sandworm>().startMovement();
		// At speed 2 the worm reaches the marker within a second and stops there with Turn set and
		// its x scale at -1. Four LongSand tiles are laid under Sands along the way.
		Engine.Step(60);
		Assert.True(worm.GetComponent<Animator>().GetBool("Turn"));
		At(start + new Vector3(0, 1.5f, 0), worm.transform.position);
		Assert.Equal(-1, worm.transform.localScale.x);
		int tiles = 0;
		foreach (Transform t in sands.transform) if (t.name == "LongSand(Clone)") tiles++;
		Assert.Equal(4, tiles);

		// changeDirection lays a CurveSand and heads right: 2 units/s for 0.5 s is 1 unit.
		worm.SendMessage("changeDirection");
		Assert.NotNull(sands.transform.Find("CurveSand(Clone)"));
		Engine.Step(30);
		At(start + new Vector3(1, 1.5f, 0), worm.transform.position);

		Enemy.Enemy vulture = Stage.Enemy("Vulture", Near(3, 0));
		vulture.gameObject.AddComponent<Rigidbody2D>();
		vulture.gameObject.AddComponent<Animator>();
		vulture.gameObject.AddComponent<Vulture>();
		Spawn("Floor", Near(3, -2), go => { go.tag = "Floor"; go.AddComponent<BoxCollider2D>().size = new Vector2(4, 0.5f); });
		// The shot vulture falls straight down at 2 units/s and stops with ReachGround on the
		// Floor-tagged collider 2 units below.
		Shoot(vulture);
		Engine.Step(2);
		Assert.Equal(new Vector2(0, -2), vulture.GetComponent<Rigidbody2D>().velocity);
		Engine.Step(60);
		Assert.True(vulture.GetComponent<Animator>().GetBool("ReachGround"));
		Assert.Equal(Vector2.zero, vulture.GetComponent<Rigidbody2D>().velocity);
	}

	[Fact]
	public void J32_WarStage_LionessJumpsAndAttacksBoarChargesAndTheArcherChallengesAKnight()
	{
		Ready(root => {
			GameObject group = Game.Obj("KnightGroup", root, typeof(KnightGroup));
			Game.Obj("Knight1", group.transform, typeof(Knight));
		});
		GameObject lioness = Spawn("VikingLioness", Near(6, 0), go => {
			go.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
			Stage.Sprite("Viking", go.transform);
			VikingLioness l = go.AddComponent<VikingLioness>();
			l.timeToJump = 0.5f;
			l.jumpSpeed = 3;
			l.fallingSpeed = 6;
		}, typeof(Animator), typeof(Rigidbody2D));
		Spawn("Floor", Near(6, -0.5f), go => { go.tag = "Floor"; go.AddComponent<BoxCollider2D>().size = new Vector2(12, 0.4f); });
		Animator animator = lioness.GetComponent<Animator>();
		// With timeToJump 0.5 s, after 31 frames the lioness jumps toward the knight with x
		// velocity -jumpSpeed.
		Engine.Step(31);
		Assert.True(animator.GetBool("Jump"));
		Assert.Equal(-3, lioness.GetComponent<Rigidbody2D>().velocity.x, 3);
		Engine.Step(60);
		Assert.True(animator.GetBool("Fall"));
		Assert.True(animator.GetBool("ReachGround"));
		// Having fallen onto the Floor collider, she attacks within another second.
		Engine.Step(60);
		Assert.True(animator.GetBool("Attack"));

		GameObject boar = Spawn("WarBoar", Near(4, 0), go => {
			Game.Obj("ShotPivot", go.transform);
			go.AddComponent<BoxCollider2D>();
			go.AddComponent<ShootingEnemy>().projectiles = new List<GameObject>();
			go.AddComponent<WarBoar>().acceleration = 4;
		}, typeof(Animator), typeof(Rigidbody2D));
		// Acceleration 4 for a third of a second gives more than 1 unit/s leftward; the charge
		// turns into ChargeAttack and then the boar stops.
		Engine.Step(20);
		Assert.True(boar.GetComponent<Animator>().GetBool("Charge"));
		Assert.True(boar.GetComponent<Rigidbody2D>().velocity.x < -1);
		Engine.Step(60);
		Assert.True(boar.GetComponent<Animator>().GetBool("ChargeAttack"));
		Engine.Step(90);
		Assert.Equal(Vector2.zero, boar.GetComponent<Rigidbody2D>().velocity);

		Enemy.Enemy archer = Stage.Enemy("VikingArcher", Near(5, 2));
		archer.gameObject.AddComponent<Animator>();
		// With shouldChallenge set, the archer engages Knight1 under KnightGroup, read from its
		// non-public engagedKnight field.
		archer.gameObject.AddComponent<VikingArcher>().shouldChallenge = true;
		Engine.Step(2);
		Assert.Same(GameObject.Find("Root/KnightGroup/Knight1").GetComponent<Knight>(), Field(archer.GetComponent<VikingArcher>(), "engagedKnight", null));
	}

	[Fact]
	public void J32_TempleStage_GolemBuildsAPillarThatSettlesAndTheHealerImpHeals()
	{
		Ready();
		GameObject block = Stage.Prefab(Stage.Sprite("MudBlock", null));
		block.AddComponent<BoxCollider2D>();
		block.AddComponent<Enemy.Enemy>();
		block.AddComponent<GolemBlock>();
		// The block's BlockPivot and GolemPivot both sit 1 unit up, so each stacked block raises
		// the golem by 1.
		Game.Obj("BlockPivot", block.transform).transform.localPosition = new Vector3(0, 1, 0);
		Game.Obj("GolemPivot", block.transform).transform.localPosition = new Vector3(0, 1, 0);
		GameObject golem = Spawn("MudGolem", Near(3, 0), go => {
			Game.Obj("ShotPivot", go.transform);
			Game.Obj("BlockPivot", go.transform);
			go.AddComponent<BoxCollider2D>().enabled = false;
			go.AddComponent<ShootingEnemy>().projectiles = new List<GameObject>();
			Golem g = go.AddComponent<Golem>();
			// The golem rises in 0.2 s (within 15 frames), then stacks 2 blocks 0.5 s apart. After
			// the In and BlockStart events it stands 2 units higher with Blocks cleared.
			g.timeToRise = 0.2f;
			g.quantityOfBlocks = 2;
			g.timeBetweenBlocks = 0.5f;
			g.blockModel = block;
		}, typeof(Animator), typeof(Rigidbody2D));
		Vector3 ground = golem.transform.position;
		Engine.Step(15);
		Assert.True(golem.GetComponent<Animator>().GetBool("In"));
		golem.SendMessage("OnInAnimationEnd");
		Assert.True(golem.GetComponent<Animator>().GetBool("Blocks"));
		golem.SendMessage("OnBlockStartAnimationEnd");
		Engine.Step(100);
		Assert.False(golem.GetComponent<Animator>().GetBool("Blocks"));
		At(ground + new Vector3(0, 2, 0), golem.transform.position);

		Enemy.Enemy bottom = null;
		// The bottom block is the clone below ground + 0.5; killing it lowers the golem by one
		// block.
		foreach (Transform t in Stage.Root.transform)
			if (t.name == "MudBlock(Clone)" && t.position.y < ground.y + 0.5f) bottom = t.GetComponent<Enemy.Enemy>();
		Shoot(bottom);
		Assert.True(bottom.isDead);
		At(ground + new Vector3(0, 1, 0), golem.transform.position);

		// The imp has 3 HP and a HealFX child: one shot takes it to 2, and the healer's action
		// event heals healPower 1 back to 3 and activates the effect.
		Enemy.Enemy imp = Stage.Enemy("Imp", Near(2, 0), hp: 3);
		imp.transform.SetParent(Stage.Root.transform, true);
		imp.gameObject.AddComponent<Imp>();
		Engine.Build(() => {
			GameObject fx = Stage.Sprite("HealFX", imp.transform);
			fx.AddComponent<Animator>();
			fx.AddComponent<HealFX>();
		});
		GameObject healer = Spawn("HealerImp", Near(5, 2), go => {
			HealerImp h = go.AddComponent<HealerImp>();
			h.healROF = 0.5f;
			h.healPower = 1;
		}, typeof(Animator));
		Engine.Step(1);
		Shoot(imp);
		Assert.Equal(2, imp.HP);
		// Heal is polled for up to 60 frames, against a healROF of 0.5.
		for (int i = 0; i < 60 && !healer.GetComponent<Animator>().GetBool("Heal"); i++) Engine.Step(1);
		healer.SendMessage("OnActionAnimationEvent");
		Assert.Equal(3, imp.HP);
		Assert.True(imp.transform.Find("HealFX").GetComponent<Animator>().GetBool("Activate"));
	}
	// ---------- rules ----------

	[Theory]
	[InlineData(new int[] { 0, 1, 2 }, 2, true)]
	[InlineData(new int[] { 0 }, 1, false)]
	[InlineData(new int[] { 1, 2 }, 1, true)]
	[InlineData(new int[0], 2, true)]
	public void EnemyStaysOnlyInTheDifficultiesItIsFor(int[] difficulties, int current, bool stays)
	{
		// An empty difficulties list keeps the enemy at any difficulty; otherwise it is destroyed
		// on waking unless the list holds CurrentDifficulty.
		Game.Fresh();
		GameState.SetInt("CurrentDifficulty", current);
		GameObject bat = Spawn("Bat", Vector3.zero, go => go.AddComponent<Enemy.Enemy>().difficulties = new List<int>(difficulties));
		Engine.Step(1);
		Assert.Equal(stays, bat != null);
	}

	[Theory]
	[InlineData("FireballProjectile", 2.5f, 5)]
	[InlineData("ArrowProjectile", 2.5f, 8)]
	[InlineData("FireballProjectile", 1f, 8)]
	public void ExtraDamageMultipliesHitsFromItsProjectile(string source, float multiplier, int hpLeft)
	{
		// Damage is 2. A FireballProjectile source matches the 'Fireball' text and is multiplied,
		// 2 × 2.5 = 5, leaving 5 of 10. An arrow, or a multiplier of 1, leaves 8.
		Ready();
		Enemy.Enemy golem = Stage.Enemy("Golem", Near(4, 0), hp: 10);
		golem.extraDamageProjectileName = "Fireball";
		golem.extraDamageMultiplier = multiplier;
		golem.takeDamage(2, new GameObject(source));
		Assert.Equal(hpLeft, golem.HP);
	}

	[Theory]
	[InlineData("Shot", false, 1, 0, "KillsTotal")]
	[InlineData("Shot", true, 2, 10, "KillsTotal")]
	[InlineData("CoopProjectile", true, 1, 5, "CoopKillsToital")]
	[InlineData("die:True", true, 1, 5, "KillsTotal")]
	[InlineData("die:False", true, 1, 0, null)]
	public void KillPaysTheKnightThroughItsPayoutTuple(string how, bool paysOutsideCombo, int difficulty, int paid, string killsKey)
	{
		// A normal Shot pays only with paysOutsideCombo, 5 times the difficulty (difficulty 2 pays
		// 10). A CoopProjectile kill pays 5 and counts under CoopKillsToital. die(true) pays and
		// counts like a kill; die(false) does neither.
		GryphonKnight.GryphonKnight knight = Ready(null, difficulty);
		Enemy.Enemy bat = Stage.Enemy("Bat", Near(4, 0), hp: 1, money: 5);
		bat.paysOutsideCombo = paysOutsideCombo;
		int money = knight.money;
		if (how.StartsWith("die:")) bat.die(how == "die:True");
		else bat.takeDamage(1, new GameObject(how));
		Assert.True(bat.isDead);
		Assert.Equal(money + paid, knight.money);
		// The two kill counters sum to 1 when a kill is counted and 0 otherwise, so only one of
		// them can move.
		Assert.Equal(killsKey == null ? 0 : 1, GameState.GetInt("KillsTotal") + GameState.GetInt("CoopKillsToital"));
		if (killsKey != null) Assert.Equal(1, GameState.GetInt(killsKey));
	}

	[Fact]
	public void KillsCountPerEnemyInTheBestiary()
	{
		Ready();
		// Each enemy gets its id before its single hit. EnemyKills groups kills per id in
		// first-kill order, and Compendium holds each id once.
		foreach (string id in new[] { "Bat", "Bat", "Imp" })
		{
			Enemy.Enemy enemy = Stage.Enemy(id, Near(4, 0));
			enemy.id = id;
			enemy.takeDamage(1, new GameObject("Shot"));
		}
		Assert.Equal(new[] { "Bat:2", "Imp:1" }, GameState.GetStringArray("EnemyKills"));
		Assert.Equal(2, GameState.GetStringArray("Compendium").Length);
	}
}
