/// <summary>
/// What an EnemyController command does.
/// </summary>
public enum CommandType
{
    Wait,
    BuildProject,
    BuildUnit,
    BuildColony,
    AttackNearest,
    BuildArmy
}
