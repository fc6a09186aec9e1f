/// <summary>
/// Registered with GUIManager to draw immediate-mode GUI each OnGUI.
/// </summary>
public delegate void OnGUIRenderCallback();
