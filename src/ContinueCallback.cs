/// <summary>
/// Called when the player dismisses a dialog that has only a continue (or go to) button.
/// </summary>
public delegate void ContinueCallback();
