/// <summary>
/// Action types a fighter's decision reports: the same codes UserActionSelectActions.userActionType uses.
/// </summary>
public static class Constants
{
    public const int BATTLE_DECIDE_ACT_USE_ABILITY_1 = 1;
    public const int BATTLE_DECIDE_ACT_USE_COOKIE = 2;
    public const int BATTLE_DECIDE_ACT_SKIP_TURN = 3;
}
