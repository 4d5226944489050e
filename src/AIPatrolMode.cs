/// <summary>
/// Where a patrolling AI fighter flies: around its spawner, inside the valid battle area, or along
/// the spawner's route.
/// </summary>
public enum AIPatrolMode
{
    AroundSpawner,
    InValidBattleArea,
    OnRoute
}
