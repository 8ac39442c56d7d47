using System.Collections.Generic;
using System.Linq;
using MelteLor;
using UnityEngine;
using Xunit;

// The boss fights' shared test helpers: the fight's stage, boss bodies, state machines and movesets, shots, the boss-death steps.
public static class Boss
{
	/// <summary>
	/// Fight sets these; BarScale and AssertBossDeath read them, so they are only valid once a
	/// fight has been built.
	/// </summary>
	public static GameObject gui, blank;

	// A stage with the boss HUD, the blink screen and the boss made by boss(root) inside the same build;
	// the opening cutscene "<name>01" shows the boss bar and calls startFight, the closing ones only wait.
	public static T Fight<T>(string name, System.Func<Transform, T> boss, params string[] endings) where T : Component
	{
		// The default opening, a single startFight on the boss.
		return Fight(name, boss, made => new[] { Act(made.gameObject, "startFight") }, endings);
	}

	// The same, the opening cutscene running opening(boss) (instead of startFight) once the boss bar shows.
	public static T Fight<T>(string name, System.Func<Transform, T> boss, System.Func<T, CutsceneManager.Action[]> opening, params string[] endings) where T : Component
	{
		T made = null;
		Stage.Build(root => {
			gui = Stage.Sprite("BossGUI", root);
			Stage.Sprite("Bar", Game.Obj("HPBar", gui.transform).transform);
			// End sits 4 to the right of Start; the tests compare the bar's x scale against that 4
			// (BarScale() < 4 after the first hit).
			Game.Obj("Point", Game.Obj("End", gui.transform.Find("HPBar")).transform).transform.localPosition = new Vector3(4, 0, 0);
			Game.Obj("Point", Game.Obj("Start", gui.transform.Find("HPBar")).transform);
			Stage.Sprite("Face", Game.Obj("BossPortrait", gui.transform).transform);
			gui.AddComponent<GUI.BossGUI>();
			blank = Stage.Sprite("BlankScreen", root);
			// The blink screen starts fully transparent, so AssertBossDeath's alpha > 0 can only
			// come from the death blink.
			blank.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
			blank.AddComponent<GUI.BlankScreen>();
			// The boss is built after the HUD so its builder can hand Boss.gui to the boss's
			// bossGUI field.
			made = boss(root);
			// BCShowBossGUI is prepended so the bar is up before any of the opening's own actions
			// run.
			Cutscene(name + "01", opening(made).Prepend(Act(gui, "BCShowBossGUI")).ToArray());
			// Closing cutscenes only wait for an "End" trigger, so each stays current long enough
			// for AssertBossDeath to read its name.
			foreach (string ending in endings) Cutscene(ending, new CutsceneManager.Action { method = "wait", trigger = "End" });
		});
		Stage.Ready();
		// The opening cutscene is started only after Stage.Ready; one frame then runs its
		// untriggered actions.
		Stage.Root.GetComponent<CutsceneManager>().startCutscene(name + "01");
		Engine.Step(1);
		return made;
	}

	// A cutscene action calling method on actor, once trigger has come ("" for at once).
	public static CutsceneManager.Action Act(GameObject actor, string method, string trigger = "")
	{
		return new CutsceneManager.Action { actor = actor, method = method, trigger = trigger };
	}

	public static void Cutscene(string name, params CutsceneManager.Action[] actions)
	{
		Stage.Root.GetComponent<CutsceneManager>().cutscenes.Add(new CutsceneManager.Cutscene { name = name, actions = new List<CutsceneManager.Action>(actions) });
	}

	// An object with a blank sprite at a world position, with the given behaviours.
	public static GameObject Part(string name, Transform parent, float x, float y, params System.Type[] types)
	{
		GameObject go = Stage.Sprite(name, parent);
		go.transform.position = new Vector3(x, y, 0);
		foreach (System.Type type in types) go.AddComponent(type);
		return go;
	}

	// A body the knight can shoot: collider, animator and Enemy with its HP and bestiary id (a boss unless id is null), plus the given behaviours.
	public static GameObject Body(string name, Transform parent, float x, float y, int hp, string id, params System.Type[] types)
	{
		GameObject go = Part(name, parent, x, y, typeof(BoxCollider2D), typeof(Animator));
		go.tag = "Enemy";
		Enemy.Enemy enemy = go.AddComponent<Enemy.Enemy>();
		enemy.HP = hp;
		enemy.boss = id != null;
		enemy.id = id ?? "";
		foreach (System.Type type in types) go.AddComponent(type);
		return go;
	}

	public static Transform Point(string name, Transform parent, float x, float y)
	{
		GameObject go = Game.Obj(name, parent);
		go.transform.position = new Vector3(x, y, 0);
		return go.transform;
	}

	// A state machine as the prefab holds it (on the StateMachine the body already has, else a new one): parameter types
	// by index (t trigger, i integer, f float, b boolean) with their names (space-separated, or null for P0 P1...);
	// the states (or null: those the transitions name), the first the initial one; transitions "From>To:condition..."
	// (From * for every state), each condition a parameter's index or name, alone (trigger) or with >n, <n or =n.
	public static void Machine(GameObject go, string types, string names, string[] states, params string[] transitions)
	{
		StateMachine machine = go.GetComponent<StateMachine>() ?? go.AddComponent<StateMachine>();
		machine.parameters = new Parameter[types.Length];
		for (int i = 0; i < types.Length; i++)
			machine.parameters[i] = new Parameter { name = names == null ? "P" + i : names.Split(' ')[i], type = (Parameter.ParameterType)"btif".IndexOf(types[i]) };
		List<State> list = new List<State>();
		foreach (string name in states ?? new string[0]) list.Add(new State { name = name, transitions = new Transition[0] });
		foreach (string t in transitions)
		{
			// Only the first '>' splits From from the rest, so "A>B:count>0" yields From "A", To
			// "B" and the condition "count>0". Every transition needs a ':' and at least one
			// condition.
			string[] parts = t.Split('>', 2), target = parts[1].Split(':');
			foreach (string name in new[] { parts[0], target[0] })
				if (name != "*" && list.Find(x => x.name == name) == null) list.Add(new State { name = name, transitions = new Transition[0] });
			// "*" reaches only the states listed so far; a state first named by a later transition
			// does not get this one.
			foreach (State from in list.FindAll(x => parts[0] == "*" || x.name == parts[0]))
			{
				// The array is rebuilt with the new transition appended, so each state keeps its
				// transitions in declaration order.
				List<Transition> leaving = new List<Transition>(from.transitions);
				leaving.Add(new Transition { name = target[0], conditions = System.Array.ConvertAll(target[1].Split(' '), c => When(machine.parameters, c)) });
				from.transitions = leaving.ToArray();
			}
		}
		machine.states = list.ToArray();
	}

	static Condition When(Parameter[] parameters, string text)
	{
		int op = text.IndexOfAny(new[] { '>', '<', '=' });
		string parameter = op < 0 ? text : text.Substring(0, op);
		// A number is taken as the parameter index; any other text is looked up by name.
		Condition c = new Condition { parameterIndex = int.TryParse(parameter, out int index) ? index : System.Array.FindIndex(parameters, p => p.name == parameter) };
		if (op >= 0)
		{
			// InvariantCulture makes "0.5" parse the same under every locale.
			float n = float.Parse(text.Substring(op + 1), System.Globalization.CultureInfo.InvariantCulture);
			c.nComparison = text[op] == '>' ? Condition.NumericalComparison.Greater : text[op] == '<' ? Condition.NumericalComparison.Lesser : Condition.NumericalComparison.Equal;
			// The condition does not know its parameter's type, so one number fills every field.
			// "=2.7" gives integer 2 (truncated), float 2.7 and boolean true.
			c.integerValue = (int)n;
			c.floatValue = n;
			c.booleanValue = n != 0;
		}
		return c;
	}

	// A moveset (on the Moveset the body already has, else a new one) calling the behaviour's public methods,
	// one "Name:method method" per move index.
	public static void Moves(GameObject go, MonoBehaviour behaviour, params string[] moves)
	{
		Moveset moveset = go.GetComponent<Moveset>() ?? go.AddComponent<Moveset>();
		moveset.behaviourScript = behaviour;
		// "Dodge:dodge move" makes move Dodge call dodge, then move. "Name:" gives a move with no
		// methods. Every entry needs a ':'.
		moveset.moves = System.Array.ConvertAll(moves, m => new Moveset.Move { name = m.Split(':')[0], methodsNames = m.Split(':')[1] == "" ? new string[0] : m.Split(':')[1].Split(' ') });
	}

	// The knight's shot appears on the target (dy above its centre) with the given damage, as one flying into it would.
	public static void Shoot(Component target, int damage = 1, float dy = 0)
	{
		// The first weapon's projectile is spawned on the target. The next frame lets it collide
		// and deal its damage.
		GameObject shot = Object.Instantiate(Stage.Weapons.allItems[0].GetComponent<GryphonKnight.Weapon>().projectile, target.transform.position + new Vector3(0, dy, 0), Quaternion.identity);
		shot.transform.parent = Stage.Root.transform;
		shot.GetComponent<GryphonKnight.Projectile>().damage = damage;
		Engine.Step(1);
	}

	// Damage as the knight's projectile deals it.
	public static void Hit(Enemy.Enemy enemy, int damage)
	{
		enemy.takeDamage(damage, Stage.Weapons.allItems[0].GetComponent<GryphonKnight.Weapon>().projectile);
	}

	// Runs frames until done() holds (at most twenty seconds).
	public static void Until(System.Func<bool> done)
	{
		// 1200 frames is twenty seconds at 60 frames a second. The closing assert turns a timeout
		// into a failure instead of a silent return.
		for (int i = 0; i < 1200 && !done(); i++) Engine.Step(1);
		Assert.True(done());
	}

	// The boss-death steps: blink, slow motion, closing cutscene, achievement (+ no-hit), bestiary and compendium.
	public static void AssertBossDeath(string cutscene, string achievement, string id, string noHit = null)
	{
		// Two frames let the death blink and the slow motion take effect before they are checked.
		Engine.Step(2);
		Assert.True(blank.GetComponent<SpriteRenderer>().color.a > 0);
		Assert.Equal(0.3f, Time.timeScale);
		Assert.Equal(cutscene, Stage.Root.GetComponent<CutsceneManager>().currentCutscene.name);
		if (achievement != null) Assert.Contains(achievement, Steamworks.SteamUserStats.Achievements);
		if (noHit != null) Assert.Contains(noHit, Steamworks.SteamUserStats.Achievements);
		// A null id (the tutorial) skips the bestiary and compendium checks.
		if (id == null) return;
		// ":1" is the kill count after this single defeat.
		Assert.Contains(id + ":1", GameState.GetStringArray("EnemyKills"));
		Assert.Contains(id, GameState.GetStringArray("Compendium"));
	}
}
