/// <summary>
/// Run by EnemyUpdateController every frame for each enemy within range of the player.
/// </summary>
public delegate void UpdateInRangePerFrameCallback();
