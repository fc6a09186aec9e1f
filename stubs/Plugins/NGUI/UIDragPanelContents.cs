// Stand-in for NGUI's UIDragPanelContents (third-party UI library)
using UnityEngine;

/// <summary>
/// Put on a collider inside a draggable panel: pressing and dragging it drags the panel
/// (draggablePanel, or the nearest one above when not set).
/// </summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void Start()
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (enabled && draggablePanel != null) draggablePanel.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggablePanel != null) draggablePanel.Drag(delta);
	}
}
