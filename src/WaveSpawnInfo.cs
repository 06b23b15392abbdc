/// <summary>
/// Holds serializable settings for one wave spawn: base health and damage, counts, move and attack
/// behaviours, and off-screen spawning.
/// </summary>
[System.Serializable]
public class WaveSpawnInfo
{
	public float baseHealth = 100;
    public float baseDamage = 10;
    public int spawnAtEnemyDefeat;
    public int numToSpawn;
    public eBehaviourProject moveBehaviour = eBehaviourProject.WELRALIA_MOVE_MELEE_RANGE;
    public eBehaviourProject attackBehaviour = eBehaviourProject.WELRALIA_ATTACK_MELEE;
    public bool spawnsOffScreen = true;
}
