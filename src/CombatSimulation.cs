/*
 * Spawns battle units and the two single-use abilities, the arrow barrage and the rally banner, in
 * a Unity battle scene. Other code reaches it through the static Instance, which is set in Start
 * and cleared in OnDestroy, so it is null until this component has started. PlaceNewTroop turns a
 * prefab name into one actor, picks its facing by side, and records friendly deployments with
 * BattleGameplayController. The PlaceNewTroops overloads spawn a formation of enemies around a
 * point. The barrage and the banner come from PrepopulatedObjectPool and stay in a field until
 * ReturnBarrage or ReturnBanner gives them back; RallyBanner calls ReturnBanner itself when its
 * time runs out.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatSimulation : MonoBehaviour
{
    /// <summary>
    /// These names are the keys PlaceNewTroop switches on and the names passed to the pool and the
    /// actor factories, so renaming a prefab means changing its constant as well.
    /// </summary>
    public const string CATO_PREFAB = "Cato";
    public const string MACRO_PREFAB = "Macro";
    public const string ONAGER_PREFAB = "Onager";
    public const string ARCHER_PREFAB = "Archer";
    public const string BLOCKER_PREFAB = "Blocker";
    public const string SOLDIER_PREFAB = "Soldier";
    public const string BALLISTA_PREFAB = "Ballista";
    public const string PRAETORIAN_PREFAB = "Praetorian";
    public const string BURNING_PIG_PREFAB = "BurningPig";
    public const string RALLY_BANNER_PREFAB = "RallyBanner";
    public const string ARROW_BARRAGE_PREFAB = "ArrowBarrage";

    /// <summary>
    /// Enemy-side prefabs are spawned facing -x, while the friendly prefabs above face +x.
    /// </summary>
    public const string BARBARIAN_PREFAB = "Barbarian";
    public const string BARBARIAN_ENGLISH_PREFAB = "Barbarian_English";
    public const string DRUID_PREFAB = "Druid";
    public const string BANDIT_PREFAB = "Bandit";

    private static CombatSimulation _instance;

    public GameObject forstBackdrop;
    public Camera _camForRayCast;

    /// <summary>
    /// These hold the one active banner and the one active barrage. While a field is non-null,
    /// another placement of that kind is refused until the matching Return method clears it.
    /// </summary>
    RallyBanner _currentRallyBanner;
    ArrowBarrage _currentArrowBarrage;

    static Dictionary<string, int> troopCounts;
    static Dictionary<string, int> enemyCounts;

    public string enemyPrefabName = "Barbarian";

    /// <summary>
    /// Offsets for a five-unit cross formation: the centre, two units either side along x, and two
    /// units in front and behind along z. The length of this array also sets how many units
    /// PlaceNewTroops spawns.
    /// </summary>
    private static Vector3[] spawnPoses = new Vector3[]{
                        new Vector3(0, 0, 0),
                        new Vector3(2, 0, 0),
                        new Vector3(-2, 0, 0),
                        new Vector3(0, 0, -2), 
                        new Vector3(0, 0, 2)
    };

    private static Vector3[] spawnPosesInitial = new Vector3[]{
                        new Vector3(0, 0, 0),
                        new Vector3(0, 0, 2),
                        new Vector3(0, 0, 4),
                        new Vector3(0, 0, 6),
                        new Vector3(0, 0, 8),
     };

    /// <summary>
    /// Callers such as RallyBanner null-check this, because it stays null before Start runs and
    /// after the object is destroyed.
    /// </summary>
    public static CombatSimulation Instance { get { return _instance; } }
    public RallyBanner _pCurrentRallyBanner { get { return _currentRallyBanner; } }
    public ArrowBarrage _pCurrentArrowBarrage { get { return _currentArrowBarrage; } }


    void Start()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void StartCombatOffense()
    {
        PlaceOfficers();
    }

    /// <summary>
    /// Spawns the spawnPoses formation with no cap on the number of units.
    /// </summary>
    public void PlaceNewTroops(Vector3 spawnLocation, string prefabName)
    {
        PlaceNewTroops(spawnLocation, prefabName, spawnPoses, eBehaviourProject.WELRALIA_ATTACK_MELEE, eBehaviourProject.WELRALIA_MOVE_MELEE_RANGE);
    }

    public void PlaceNewTroops(Vector3 spawnLocation, string prefabName, eBehaviourProject attackBehaviour, eBehaviourProject moveBehaviour)
    {
        PlaceNewTroops(spawnLocation, prefabName, spawnPoses, attackBehaviour, moveBehaviour);
    }

    /// <summary>
    /// Reads both officers' start positions from BattleGameplayController, so that controller must
    /// exist here because it is not null-checked. It passes null data because PlaceNewTroop looks
    /// up Cato's and Macro's TroopData itself.
    /// </summary>
    public void PlaceOfficers()
    {
        Vector3 pos = BattleGameplayController._pInstance._pCatoStartGridPos;
        Vector3 macroPos = BattleGameplayController._pInstance._pMacroStartGridPos;

        PlaceNewTroop(pos, CATO_PREFAB, eBehaviourProject.WELRALIA_ATTACK_BLOCKER, eBehaviourProject.WELRALIA_MOVE_BLOCKER, null);
        PlaceNewTroop(macroPos, MACRO_PREFAB, eBehaviourProject.WELRALIA_ATTACK_BLOCKER, eBehaviourProject.WELRALIA_MOVE_BLOCKER, null);
    }
    /// <summary>
    /// Only one barrage can exist at a time, and a second request is logged and dropped. The
    /// barrage deals its damage as soon as it is placed. If the pool returns no object, nothing
    /// happens and the slot stays free.
    /// </summary>
    public void PlaceNewBarrage(Vector3 spawnLocation)
    {
        if (_pCurrentArrowBarrage != null)
        {
            Debug.Log("Barrage is still in use!");
            return;
        }

        GameObject barrageObj = PrepopulatedObjectPool.Instance.getObject(ARROW_BARRAGE_PREFAB);

        if (barrageObj != null)
        {
            barrageObj.transform.position = spawnLocation;
            _currentArrowBarrage = barrageObj.GetComponent<ArrowBarrage>();

            _currentArrowBarrage.DamageEnemiesInRange();
            Debug.Log("Created Barrage");
        }
    }

    /// <summary>
    /// Gives the barrage back to the pool and frees the slot so PlaceNewBarrage can work again.
    /// Calling it when there is no barrage does nothing.
    /// </summary>
    public void ReturnBarrage()
    {
        if (_currentArrowBarrage == null)
        {
            return;
        }

        Debug.Log("Returned Barrage");
        PrepopulatedObjectPool.Instance.disposeOfObject(_currentArrowBarrage.gameObject);
        _currentArrowBarrage = null;
    }

    /// <summary>
    /// Works like PlaceNewBarrage for the rally banner, but first sets the target to ground height.
    /// Deploy then drops the banner from above onto that point.
    /// </summary>
    public void PlaceNewBanner(Vector3 spawnLocation)
    {
        if (_pCurrentRallyBanner != null)
        {
            Debug.Log("Banner is still in use!");
            return;
        }

        GameObject bannerObj = PrepopulatedObjectPool.Instance.getObject(RALLY_BANNER_PREFAB);

        if (bannerObj != null)
        {
            spawnLocation.y = 0f;
            bannerObj.transform.position = spawnLocation;
            _currentRallyBanner = bannerObj.GetComponent<RallyBanner>();
            _currentRallyBanner.Deploy(spawnLocation);

            Debug.Log("Created Banner");
        }
    }

    public void ReturnBanner()
    {
        if (_currentRallyBanner == null)
        {
            return;
        }

        Debug.Log("Returned Banner");
        PrepopulatedObjectPool.Instance.disposeOfObject(_currentRallyBanner.gameObject);
        _currentRallyBanner = null;
    }

    /// <summary>
    /// Creates one actor and returns it, or logs a warning and returns null for a name it doesn't
    /// know. Height is forced to 0 so units stand on the ground. Friendly troops face +x and, when
    /// a BattleGameplayController exists, are added to _backupUnitsDeployed. Enemies face -x and
    /// pass spawnsOffScreen on to Barbarian.CreateActor.
    /// </summary>
    public ActorBase PlaceNewTroop(Vector3 spawnLocation, string prefabName, eBehaviourProject attackBehaviour, eBehaviourProject moveBehaviour, TroopData data, bool spawnsOffScreen = true)
    {
        spawnLocation.y = 0f;
        switch (prefabName)
        {

            case SOLDIER_PREFAB:
                if (BattleGameplayController._pInstance != null)
                {
                    BattleGameplayController._pInstance._backupUnitsDeployed.Add(SOLDIER_PREFAB);
                }

                return Soldier.CreateActor(SOLDIER_PREFAB, spawnLocation, Quaternion.LookRotation(Vector3.right), attackBehaviour, moveBehaviour, data);
            case ARCHER_PREFAB:
                if (BattleGameplayController._pInstance != null)
                {
                    BattleGameplayController._pInstance._backupUnitsDeployed.Add(ARCHER_PREFAB);
                }

                return Soldier.CreateActor(ARCHER_PREFAB, spawnLocation, Quaternion.LookRotation(Vector3.right), attackBehaviour, moveBehaviour, data);
            case BLOCKER_PREFAB:
                if (BattleGameplayController._pInstance != null)
                {
                    BattleGameplayController._pInstance._backupUnitsDeployed.Add(BLOCKER_PREFAB);
                }

                return Soldier.CreateActor(BLOCKER_PREFAB, spawnLocation, Quaternion.LookRotation(Vector3.right), attackBehaviour, moveBehaviour, data);
            case PRAETORIAN_PREFAB:
                if (BattleGameplayController._pInstance != null)
                {
                    BattleGameplayController._pInstance._backupUnitsDeployed.Add(PRAETORIAN_PREFAB);
                }

                return Soldier.CreateActor(PRAETORIAN_PREFAB, spawnLocation, Quaternion.LookRotation(Vector3.right), attackBehaviour, moveBehaviour, data);
            case ONAGER_PREFAB:
                if (BattleGameplayController._pInstance != null)
                {
                    BattleGameplayController._pInstance._backupUnitsDeployed.Add(ONAGER_PREFAB);
                }

                return Soldier.CreateActor(ONAGER_PREFAB, spawnLocation, Quaternion.LookRotation(Vector3.right), attackBehaviour, moveBehaviour, data);
            case BURNING_PIG_PREFAB:
                if (BattleGameplayController._pInstance != null)
                {
                    BattleGameplayController._pInstance._backupUnitsDeployed.Add(BURNING_PIG_PREFAB);
                }

                return Soldier.CreateActor(BURNING_PIG_PREFAB, spawnLocation, Quaternion.LookRotation(Vector3.right), attackBehaviour, moveBehaviour, data);
            case BALLISTA_PREFAB:
                if (BattleGameplayController._pInstance != null)
                {
                    BattleGameplayController._pInstance._backupUnitsDeployed.Add(BALLISTA_PREFAB);
                }
                
                // Placing a ballista also notifies ChallengeManager when one is present.
                if (ChallengeManager._pInstance != null)
                {
                    ChallengeManager._pInstance.OnBallistaDeployed();
                }


                return Soldier.CreateActor(BALLISTA_PREFAB, spawnLocation, Quaternion.LookRotation(Vector3.right), attackBehaviour, moveBehaviour, data);
            case BARBARIAN_PREFAB:
                return Barbarian.CreateActor(BARBARIAN_PREFAB, spawnLocation, Quaternion.LookRotation(-Vector3.right), attackBehaviour, moveBehaviour, data, spawnsOffScreen);
            case BARBARIAN_ENGLISH_PREFAB:
                return Barbarian.CreateActor(BARBARIAN_ENGLISH_PREFAB, spawnLocation, Quaternion.LookRotation(-Vector3.right), attackBehaviour, moveBehaviour, data, spawnsOffScreen);
            case DRUID_PREFAB:
                return Barbarian.CreateActor(DRUID_PREFAB, spawnLocation, Quaternion.LookRotation(-Vector3.right), attackBehaviour, moveBehaviour, data, spawnsOffScreen);
            case BANDIT_PREFAB:
                return Barbarian.CreateActor(BANDIT_PREFAB, spawnLocation, Quaternion.LookRotation(-Vector3.right), attackBehaviour, moveBehaviour, data, spawnsOffScreen);
            // The officers ignore the data argument and fetch their TroopData from TroopManager by
            // key. They are not added to _backupUnitsDeployed.
            case CATO_PREFAB:
                TroopData catoTroop = TroopManager.Instance.getTroop("CATO");
                return Soldier.CreateActor(CATO_PREFAB, spawnLocation, Quaternion.LookRotation(Vector3.right), attackBehaviour, moveBehaviour, catoTroop);

            case MACRO_PREFAB:
                TroopData macroTroop = TroopManager.Instance.getTroop("MACRO");
                return Soldier.CreateActor(MACRO_PREFAB, spawnLocation, Quaternion.LookRotation(Vector3.right), attackBehaviour, moveBehaviour, macroTroop);
            default:
                Debug.LogWarning("Unhandled Prefab: " + prefabName);
                break;
        }

        return null;
    }

    /// <summary>
    /// Spawns enemy units at spawnLocation plus each offset, and unlike PlaceNewTroop it leaves y
    /// unchanged. Friendly or unknown prefab names spawn nothing.
    /// </summary>
    public void PlaceNewTroops(Vector3 spawnLocation, string prefabName, Vector3[] spawnOffsets, eBehaviourProject attackBehaviour, eBehaviourProject moveBehaviour, int maxUnits = -1)
    {
        // The count comes from spawnPoses.Length (5), not from spawnOffsets. maxUnits caps it only
        // when it is smaller and not -1. For example, maxUnits 3 gives 3 units, -1 or 8 gives 5,
        // and 0 gives none. spawnOffsets therefore needs at least unitCount entries.
        int unitCount = spawnPoses.Length;
        int MAX_UNIT = maxUnits;

        if (MAX_UNIT < spawnPoses.Length && maxUnits != -1)
        {
            unitCount = MAX_UNIT;
        }

        for (int i = 0; i < unitCount; ++i)
        {
            switch (prefabName)
            {
                case BANDIT_PREFAB:
                    ActorBase.CreateActor(BANDIT_PREFAB, spawnLocation + spawnOffsets[i], Quaternion.LookRotation(-Vector3.right));
                    break;
                case BARBARIAN_PREFAB:
                    ActorBase.CreateActor(BARBARIAN_PREFAB, spawnLocation + spawnOffsets[i], Quaternion.LookRotation(-Vector3.right));
                    break;
                case BARBARIAN_ENGLISH_PREFAB:
                    ActorBase.CreateActor(BARBARIAN_ENGLISH_PREFAB, spawnLocation + spawnOffsets[i], Quaternion.LookRotation(-Vector3.right));
                    break;
                case DRUID_PREFAB:
                    ActorBase.CreateActor(DRUID_PREFAB, spawnLocation + spawnOffsets[i], Quaternion.LookRotation(-Vector3.right));
                    break;
            }
        }
    }
}
