/*
 * Keeps a fixed pool of m_maxTextStrings labels for short-lived messages placed in the world,
 * which fade out and then return to the pool. The Add methods claim the first inactive slot and
 * set its text, colour, fade speed, position and velocity. LateUpdate fades each active label and
 * moves it by its velocity. For labels kept under the manager, it also re-projects their stored
 * world position through the main camera into the UI camera's space. Labels whose game object has
 * been destroyed are recreated on the fly, and Start must run before the Add methods because it
 * creates the pool.
 */
using UnityEngine;



public class MessageManager3d : MonoBehaviour
{
    public int m_maxTextStrings = 16;
    public float m_fontSize = 1.0f;
    private static MessageManager3d g_instance = null;
    private Text3d[] m_textPool;
    private GameObject m_uiFont;


    public static MessageManager3d Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;

    }

    private void Start()
    {
        string language = "English";
        if (BuildSettings.UseLocalisedStrings())
        {
            language = Localization.instance.currentLanguage;
        }
        m_uiFont = (GameObject)Resources.Load("Fonts/" + language + "/HUDMessage_Font", typeof(GameObject));

        // Every slot starts inactive with its label already created; pool entries are written in
        // place through their array index.
        m_textPool = new Text3d[m_maxTextStrings];
        for (int i = 0; i < m_maxTextStrings; ++i)
        {
            CreateLabel(i);
        }
    }

    // Create token text strings
    private void CreateLabel(int i)
    {
        m_textPool[i].textGO = new GameObject("Text3dPoolItem" + i);
        m_textPool[i].textGO.layer = LayerMask.NameToLayer("HUD");
        m_textPool[i].textGO.transform.parent = transform;
        m_textPool[i].textComp = m_textPool[i].textGO.AddComponent<UILabel>();
        m_textPool[i].textComp.font = m_uiFont.GetComponent<UIFont>();
        m_textPool[i].textGO.transform.localScale = m_fontSize * Vector3.one;
        m_textPool[i].active = false;
    }

    private void LateUpdate()
    {
        if (m_textPool == null)
            return;

        for (int i = 0; i < m_maxTextStrings; ++i)
        {
            // A label reparented under another transform is destroyed along with that transform,
            // so the slot is rebuilt here before use.
            RestoreLabel(i);
            if (m_textPool[i].active == true)
            {
                // fadeSpeed is 1/time, so alpha drops by one every time seconds; starting from
                // full alpha, a message with time 2 reaches the 0.15 cutoff after about 1.7
                // seconds.
                m_textPool[i].color.a -= Time.deltaTime * m_textPool[i].fadeSpeed;
                if (m_textPool[i].color.a <= 0.15f)
                {
                    m_textPool[i].textComp.enabled = false;
                    m_textPool[i].active = false;
                    // Reparenting under the manager returns a label borrowed by the
                    // transform-parent overload to the pool.
                    m_textPool[i].textGO.transform.parent = transform;
                }
                else
                {
                    // This velocity offset is overwritten below whenever a UI camera is found and the
                    // label sits under the manager, since the label is then placed from the stored
                    // world position, which moves by the same velocity.
                    m_textPool[i].textGO.transform.position += (m_textPool[i].velocity * Time.deltaTime);
                    m_textPool[i].pos += (m_textPool[i].velocity * Time.deltaTime);
                    m_textPool[i].textComp.material.SetColor("_Color", m_textPool[i].color);

                    // The main camera gives the world point's screen position, and the UI camera
                    // turns that back into its own world space so the label sits over the point.
                    Vector2 screenPos = Camera.main.WorldToScreenPoint(m_textPool[i].pos);
                    UICamera _camera = UICamera.FindCameraForLayer(base.gameObject.layer);
                    if (_camera != null && m_textPool[i].textGO.transform.parent == transform)
                        m_textPool[i].textGO.transform.position = _camera.cachedCamera.ScreenToWorldPoint(screenPos);
                }
            }
        }
    }

    public void Clear()
    {
        for (int i = 0; i < m_maxTextStrings; ++i)
        {
            RestoreLabel(i);
            m_textPool[i].textComp.enabled = false;
            m_textPool[i].active = false;
            m_textPool[i].textGO.transform.parent = transform;
        }
    }

    private void RestoreLabel(int i)
    {
        if (m_textPool[i].textGO != null)
            return;
        CreateLabel(i);
        m_textPool[i].textComp.enabled = false;
    }

    public void AddMessage(string message, Vector3 pos, float time, Color color, int fontId = 0)
    {
        // If every slot is active, the message is silently dropped.
        for (int i = 0; i < m_maxTextStrings; ++i)
        {

            if (m_textPool[i].active == false)
            {
                m_textPool[i].active = true;
                m_textPool[i].textComp.enabled = true;
                m_textPool[i].pos = pos;
                Vector2 screenPos = Camera.main.WorldToScreenPoint(pos);
                UICamera _camera = UICamera.FindCameraForLayer(base.gameObject.layer);
                if (_camera != null)
                    m_textPool[i].textGO.transform.position = _camera.cachedCamera.ScreenToWorldPoint(screenPos);
                m_textPool[i].fadeSpeed = 1.0f / time;
                m_textPool[i].textComp.text = message;
                m_textPool[i].color = color;
                m_textPool[i].velocity = Vector3.zero;
                break;
            }
        }
    }

    public void AddMessage(string message, Transform parent, Vector3 positionOffset, float time, Color color)
    {
        for (int i = 0; i < m_maxTextStrings; ++i)
        {

            if (m_textPool[i].active == false)
            {
                m_textPool[i].active = true;
                m_textPool[i].textComp.enabled = true;
                // This overload reparents the pooled label under the given transform; it goes back
                // under the manager when the message ends.
                m_textPool[i].textGO.transform.parent = parent;
                // No stored world position is set here. Since the parent is not the manager,
                // LateUpdate skips the re-projection and the label keeps its offset from the
                // parent.
                m_textPool[i].textGO.transform.localPosition = positionOffset;
                m_textPool[i].fadeSpeed = 1.0f / time;
                m_textPool[i].textComp.text = message;
                m_textPool[i].color = color;
                m_textPool[i].velocity = Vector3.zero;
                break;
            }
        }
    }

    public void AddMessageWithVelocity(string message, Vector3 pos, Vector3 velocity, float time,
                                       Color color, int fontId)
    {
        for (int i = 0; i < m_maxTextStrings; ++i)
        {

            if (m_textPool[i].active == false)
            {
                m_textPool[i].active = true;
                m_textPool[i].textComp.enabled = true;
                // Unlike the first overload, the position is used as given; LateUpdate then
                // re-projects it from the stored world position whenever a UI camera exists.
                m_textPool[i].textGO.transform.position = pos;
                m_textPool[i].pos = pos;
                m_textPool[i].fadeSpeed = 1.0f / time;
                m_textPool[i].textComp.text = message;
                m_textPool[i].color = color;
                m_textPool[i].velocity = velocity;
                break;
            }
        }
    }
}
