/// <summary>
/// Called with the text the player typed into a text entry popup.
/// </summary>
public delegate void OnTextEnteredCallback(string text);
