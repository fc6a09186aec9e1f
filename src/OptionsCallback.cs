/// <summary>
/// Called with the text of the option the player picked in an options dialog.
/// </summary>
public delegate void OptionsCallback(string option);
