using UnityEngine;
using System.Reflection;

/// <summary>
/// One battle scene per level, built from the level's data: the controller with its points, waves and
/// kill target, the simulation, grid, camera, ground, blood, the pool, and the tutorial's guide.
/// </summary>
public static class LevelScenes
{
	public const string TUTORIAL_LEVEL = "Level_FO00OF";

	/// <summary>
	/// What a level's scene held: its enemy (prefab, and the sprite and results name), music, intro
	/// dialogue, where its enemies come on, its waves and the kills that win it.
	/// </summary>
	public class Level
	{
		public string _id;
		public string _enemyPrefab;
		public string _enemyType;
		public string _music;
		public string _introDialogue;
		public Vector3[] _enemySpawnPoints;
		public WaveSpawnInfo[] _waves;
		public int _killTarget;

		public Level(string id, string enemyPrefab, string enemyType, string music, string introDialogue, Vector3[] enemySpawnPoints, WaveSpawnInfo[] waves, int killTarget)
		{
			_id = id;
			_enemyPrefab = enemyPrefab;
			_enemyType = enemyType;
			_music = music;
			_introDialogue = introDialogue;
			_enemySpawnPoints = enemySpawnPoints;
			_waves = waves;
			_killTarget = killTarget;
		}
	}

	// The field every level is fought on: the Romans come on from the left (-x), the enemy from the
	// right; the grid covers the ground between them.
	private static readonly Vector3 GRID_TOP_LEFT = new Vector3(-16f, 0f, 0f);
	private static readonly Vector3 GRID_BOTTOM_RIGHT = new Vector3(24f, 0f, -22f);
	private const int GRID_COLUMNS = 21;
	private const int GRID_ROWS = 12;
	private static readonly Vector3 CATO_START = new Vector3(-2f, 0f, -8f);
	private static readonly Vector3 MACRO_START = new Vector3(-2f, 0f, -14f);
	private static readonly Vector3 AQUILIFER_START = new Vector3(-8f, 0f, -11f);
	private static readonly Vector3 PLAYER_OFFSCREEN = new Vector3(-22f, 0f, -11f);
	private static readonly Vector3[] ENEMY_OFFSCREEN = new Vector3[] { new Vector3(30f, 0f, -4f), new Vector3(30f, 0f, -18f) };
	// Where the tutorial points: the formation, then each troop it calls in.
	private static readonly Vector3[] TUTORIAL_POINTS = new Vector3[] { new Vector3(2f, 0f, -11f), new Vector3(0f, 0f, -8f), new Vector3(0f, 0f, -14f), new Vector3(-6f, 0f, -11f), new Vector3(6f, 0f, -11f) };

	public static readonly Level[] LEVELS = new Level[]
	{
		new Level(TUTORIAL_LEVEL, CombatSimulation.BARBARIAN_PREFAB, "ENEMY_BARBARIAN", "BattleMusic", TUTORIAL_LEVEL,
			new Vector3[] { new Vector3(16f, 0f, -8f), new Vector3(16f, 0f, -14f) },
			new WaveSpawnInfo[] { Wave(0, 2, 40f, 5f, false), Wave(2, 1, 30f, 2f, true), Wave(3, 3, 40f, 5f, false), Wave(6, 3, 40f, 5f, false) }, 9),
		new Level("Level_01", CombatSimulation.BARBARIAN_ENGLISH_PREFAB, "ENEMY_ENGLISH_BARBARIAN", "BattleMusic", "Level_01",
			new Vector3[] { new Vector3(18f, 0f, -6f), new Vector3(18f, 0f, -16f), new Vector3(18f, 0f, -11f) },
			new WaveSpawnInfo[] { Wave(0, 2, 50f, 8f, false), Wave(2, 2, 50f, 8f, false), Wave(3, 1, 40f, 2f, true) }, 5),
		new Level("Level_02", CombatSimulation.DRUID_PREFAB, "ENEMY_DRUID", "BattleMusic", "Level_02",
			new Vector3[] { new Vector3(18f, 0f, -4f), new Vector3(18f, 0f, -11f), new Vector3(18f, 0f, -18f) },
			new WaveSpawnInfo[] { Wave(0, 3, 60f, 10f, false), Wave(3, 3, 60f, 10f, false), Wave(5, 2, 40f, 3f, true) }, 8)
	};

	public static void Register()
	{
		for (int i = 0; i < LEVELS.Length; i++)
		{
			Engine.RegisterScene(LEVELS[i]._id, Builder(LEVELS[i]));
		}
	}

	private static System.Action Builder(Level level)
	{
		return delegate { Build(level); };
	}

	private static WaveSpawnInfo Wave(int atDefeat, int count, float health, float damage, bool ranged)
	{
		WaveSpawnInfo wave = new WaveSpawnInfo();
		wave.spawnAtEnemyDefeat = atDefeat;
		wave.numToSpawn = count;
		wave.baseHealth = health;
		wave.baseDamage = damage;
		if (ranged)
		{
			wave.attackBehaviour = eBehaviourProject.WELRALIA_ATTACK_RANGED;
			wave.moveBehaviour = eBehaviourProject.WELRALIA_MOVE_BLOCKER;
		}
		return wave;
	}

	private static void Build(Level level)
	{
		GameObject root = SceneKit.Node(level._id, null);
		root.SetActive(false);
		Transform parent = root.transform;

		GameObject ground = GameObject.CreatePrimitive(PrimitiveType.Plane);
		ground.name = "Ground";
		ground.transform.parent = parent;
		ground.transform.position = new Vector3(5f, 0f, -10f);
		ground.transform.localScale = new Vector3(10f, 1f, 10f);
		// Blood paints into the ground's mask over the ground's extents (x, z, width, depth).
		ground.renderer.material = new Material(Shader.Find("Custom/BloodGround"));
		ground.renderer.material.SetTexture("_Mask", new Texture2D(256, 256));
		ground.renderer.material.SetVector("_SceneExtents", new Vector4(-45f, -60f, 100f, 100f));

		GridManager grid = SceneKit.Add<GridManager>("Grid", parent);
		grid.topLeft.position = GRID_TOP_LEFT;
		grid.bottomRight.position = GRID_BOTTOM_RIGHT;
		grid._numColoums = GRID_COLUMNS;
		grid._numRows = GRID_ROWS;

		Camera camera = SceneKit.Node("Camera", parent).AddComponent<Camera>();
		camera.orthographicSize = 10f;
		CameraManager cameras = camera.gameObject.AddComponent<CameraManager>();
		cameras._gameCamera = camera;
		cameras._sideOnCam = Pose("SideOn", new Vector3(4f, 10f, -28f), 30f);
		cameras._isoCam = Pose("Iso", new Vector3(4f, 17.24433f, -21f), 60f);
		cameras._topDownCam = Pose("TopDown", new Vector3(4f, 30f, -11f), 90f);
		CameraButtons(cameras);

		CombatSimulation simulation = SceneKit.Node("CombatSimulation", parent).AddComponent<CombatSimulation>();
		simulation._camForRayCast = camera;
		simulation.enemyPrefabName = level._enemyPrefab;

		// The pool, holding the units, is torn down before the controller: a fallen Roman frees its backup
		// slot as it goes, so leaving a battle refunds only the Romans still standing.
		Prefabs.Fill(SceneKit.Add<PrepopulatedObjectPool>("Pool", parent));

		BattleGameplayController battle = SceneKit.Node("BattleGameplayController", parent).AddComponent<BattleGameplayController>();
		battle.numEnemiesToClearLevel = level._killTarget;
		battle.levelMusic = level._music;
		battle.levelIntroDialogue = level._introDialogue;
		battle.enemyType = level._enemyType;
		battle.gridManagerRef = grid;
		battle.waveSpawnInfo = level._waves;
		battle.holdTheLineMaterial = new Material(Shader.Find("Unlit/Transparent"));
		battle.catoStartPoint = Point("catoStartPoint", CATO_START, battle.transform);
		battle.macroStartPoint = Point("macroStartPoint", MACRO_START, battle.transform);
		battle.aquiliferStartPoint = Point("aquiliferStartPoint", AQUILIFER_START, battle.transform);
		battle.offscreenPlayerSpawnPoint = Point("offscreenPlayerSpawnPoint", PLAYER_OFFSCREEN, battle.transform);
		battle.enemySpawnPoints = Points("enemySpawnPoints", level._enemySpawnPoints, battle.transform);
		battle.enemyOffScreenPoints = Points("enemyOffScreenPoints", ENEMY_OFFSCREEN, battle.transform);
		// The editor's gizmo pass saved where the commanders stand on the grid with the scene; their
		// start points are grid nodes.
		Serialized(battle, "_catoStartGridPos", CATO_START);
		Serialized(battle, "_macroStartGridPos", MACRO_START);

		BloodManager blood = SceneKit.Add<BloodManager>("BloodManager", parent);
		blood.sceneBloodMaterials = new BloodManager.BloodMaterialInfo[] { new BloodManager.BloodMaterialInfo() };
		blood.sceneBloodMaterials[0].material = ground.renderer.material;
		blood.bloodRenderTextureMaterial = new Material(Shader.Find("Custom/BloodSplat"));
		blood.bloodRenderTextureMaterial.SetVector("_ExtraInfo", new Vector4(0f, 0f, 0f, 0f));
		blood.bloodRenderTextureScorch = new Material(Shader.Find("Hidden/BloodScorch"));
		blood.blitFlipMaterial = new Material(Shader.Find("Hidden/BlitFlip"));
		SceneKit.Add<splatManager>("splatManager", parent);

		if (level._id == TUTORIAL_LEVEL)
		{
			InGameTutorial tutorial = SceneKit.Node("InGameTutorial", parent).AddComponent<InGameTutorial>();
			tutorial.holdTheLineDeployPos = Point("holdTheLineDeployPos", TUTORIAL_POINTS[0], tutorial.transform);
			tutorial.legionaryDeployPos = Point("legionaryDeployPos", TUTORIAL_POINTS[1], tutorial.transform);
			tutorial.auxiliaryDeployPos = Point("auxiliaryDeployPos", TUTORIAL_POINTS[2], tutorial.transform);
			tutorial.veliteDeployPos = Point("veliteDeployPos", TUTORIAL_POINTS[3], tutorial.transform);
			tutorial.pigDeployPos = Point("pigDeployPos", TUTORIAL_POINTS[4], tutorial.transform);
		}
		root.SetActive(true);
	}

	/// <summary>
	/// The HUD's two camera-preset buttons cycle this level's camera states; the last level's go.
	/// </summary>
	private static void CameraButtons(CameraManager cameras)
	{
		if (Facades<FlowFacade>.Instance == null)
		{
			return;
		}
		Transform root = Facades<FlowFacade>.Instance.transform;
		for (int i = 0; i < root.childCount; i++)
		{
			Transform hud = root.GetChild(i);
			if (hud.gameObject.name != "BattleModeHUD")
			{
				continue;
			}
			for (int j = 0; j < hud.childCount; j++)
			{
				if (hud.GetChild(j).gameObject.name.StartsWith("CameraPreset"))
				{
					Object.Destroy(hud.GetChild(j).gameObject);
				}
			}
			SceneKit.Bind(SceneKit.Add<UIButton>("CameraPresetBack", hud), cameras, "changeCamera", false);
			SceneKit.Bind(SceneKit.Add<UIButton>("CameraPresetNext", hud), cameras, "changeCamera", true);
		}
	}

	/// <summary>
	/// A camera pose looking down at the field, pitched by pitch degrees.
	/// </summary>
	private static CameraState_Zoom Pose(string name, Vector3 position, float pitch)
	{
		CameraState_Zoom state = new CameraState_Zoom();
		state._stateName = name;
		state._position = position;
		state._rotation = new Vector3(pitch, 0f, 0f);
		return state;
	}

	private static Transform Point(string name, Vector3 position, Transform parent)
	{
		Transform point = SceneKit.Node(name, parent).transform;
		point.position = position;
		return point;
	}

	private static Transform[] Points(string name, Vector3[] positions, Transform parent)
	{
		Transform[] points = new Transform[positions.Length];
		for (int i = 0; i < positions.Length; i++)
		{
			points[i] = Point(name + i, positions[i], parent);
		}
		return points;
	}

	/// <summary>
	/// A field the scene saved that the code keeps private.
	/// </summary>
	private static void Serialized(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
