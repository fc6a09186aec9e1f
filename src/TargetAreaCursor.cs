/*
 * While the TargetArea on the same object is shooting, draws a red textured quad over its screen
 * position. The drawing uses immediate-mode GL from a callback registered with GUIManager.
 * Registration waits in a coroutine until GUIManager exists and is undone on disable.
 */
using System.Collections;
using UnityEngine;


public class TargetAreaCursor : MonoBehaviour
{
    public float m_cursorSize = 0.1f;
    public float m_targetSize = 0.1f;
    public Material m_material;
    public Vector2 m_cursorTopLeftUV;
    public Vector2 m_cursorBottomRightUV;
    public Vector2 m_targetTopLeftUV;
    public Vector2 m_targetBottomRightUV;
    TargetArea m_target;

    void Awake()
    {
        m_target = gameObject.GetComponent<TargetArea>();
    }

    void OnEnable()
    {
        // Register in GUI manager once it exists
        StartCoroutine(AddToGUIManager());
    }

    IEnumerator AddToGUIManager()
    {
        while (GUIManager.Instance() == null)
            yield return 0;

        GUIManager.Instance().RegisterGUIRenderer(RenderCursorAndTarget);
    }

    void OnDisable()
    {
        GUIManager.Instance().UnRegisterGUIRenderer(RenderCursorAndTarget);
    }

    void RenderCursorAndTarget()
    {
        // Nothing is drawn unless the target is shooting; the material pass is set before the GL
        // calls so the quad is drawn with it.
        if (m_target.IsShooting() == false)
            return;

        // Draw target
        m_material.SetPass(0);
        GL.Color(Color.red);
        Vector3 _targetPos = Camera.current.WorldToScreenPoint(m_target.GetPosition());
        RenderSprite(_targetPos, m_targetSize, m_targetTopLeftUV, m_targetBottomRightUV);
    }

    void RenderSprite(Vector3 screenPosition, float size, Vector2 topLeftUV, Vector2 bottomRightUV)
    {
        // Both half-extents scale with Screen.width, so the quad is square in pixels; size 0.1 on
        // a 1024-wide screen spans 102.4 pixels each side of the centre.
        float _leftExtent = screenPosition.x - size * Screen.width;
        float _rightExtent = screenPosition.x + size * Screen.width;
        float _topExtent = screenPosition.y + size * Screen.width;
        float _bottomExtent = screenPosition.y - size * Screen.width;

        RenderSprite(_leftExtent, _rightExtent, _topExtent, _bottomExtent, topLeftUV, bottomRightUV);
    }

    void RenderSprite(float leftExtent, float rightExtent, float topExtent, float bottomExtent, Vector2 topLeftUV, Vector2 bottomRightUV)
    {
        // Vertices go bottom-left, top-left, top-right, bottom-right, each paired with the
        // matching corner of the UV rectangle.
        GL.Begin(GL.QUADS);
        GL.TexCoord2(topLeftUV.x, bottomRightUV.y);
        GL.Vertex3(leftExtent, bottomExtent, 0);

        GL.TexCoord2(topLeftUV.x, topLeftUV.y);
        GL.Vertex3(leftExtent, topExtent, 0);

        GL.TexCoord2(bottomRightUV.x, topLeftUV.y);
        GL.Vertex3(rightExtent, topExtent, 0);

        GL.TexCoord2(bottomRightUV.x, bottomRightUV.y);
        GL.Vertex3(rightExtent, bottomExtent, 0);
        GL.End();
    }
}
