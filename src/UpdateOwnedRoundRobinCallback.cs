/// <summary>
/// Run by EnemyUpdateController for one owned enemy at a time, in turn.
/// </summary>
public delegate void UpdateOwnedRoundRobinCallback();
