/*
 * Draws a small immediate-mode health bar centred on its object's screen position. When enabled,
 * the component waits frame by frame for the HealthBars singleton and then registers with it. It
 * unregisters when disabled. HealthBars calls Render inside its own GL pixel-matrix setup. A bar
 * is drawn only while its health changed within the last five seconds.
 */
using UnityEngine;
using System.Collections;

public class DrawHealthBar : MonoBehaviour
{
	Health m_health;

    void Awake()
    {
		m_health = gameObject.GetComponent<Health>();
    }

	void OnEnable()
	{
		StartCoroutine(AddToController());
	}
	IEnumerator AddToController()
	{
		while(HealthBars.Instance() == null) yield return 0;
		HealthBars.Instance().AddHealthBar(this);
	}

	void OnDisable()
	{
		if(HealthBars.Instance() != null)
		{
			HealthBars.Instance().RemoveHealthBar(this);
		}
	}

	public void Render(Vector2 offset, Vector2 size)
	{
		if(m_health.GetTimeSinceLastChange() > 5.0f)
		{
			return;
		}

		// Health is used as a 0 to 1 fraction. It sets the filled width and moves the colour from
		// green at 1 to red at 0. For example, 0.5 gives half width and colour (0.5, 0.5, 0).
		float percentageHealth = m_health.GetHealth();
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(transform.position);
		screenPosition.x += offset.x;
		screenPosition.y += offset.y;

		// size is a fraction of the screen. offset is added in pixels before the bar is centred on
		// the point.
		float width = size.x*Screen.width;
		float height = size.y*Screen.height;

		float x = screenPosition.x-width/2.0f;
		float y = screenPosition.y-height/2.0f;

		Color filledColor = new Color(1.0f-percentageHealth, percentageHealth, 0.0f, 1.0f);
		GL.Color(filledColor);
		GL.Begin(GL.QUADS);
		GL.Vertex3(x, y, 0);
		GL.Vertex3(x + width*percentageHealth, y, 0);
		GL.Vertex3(x + width*percentageHealth, y + height, 0);
		GL.Vertex3(x, y + height, 0);
		GL.End();


		GL.Color(Color.white);
		// The outline is drawn as four separate segments around the full width, so the empty part
		// of the bar stays visible.
		GL.Begin(GL.LINES);
		GL.Vertex3(x, y, 0);
		GL.Vertex3(x+width, y, 0);

		GL.Vertex3(x+width, y, 0);
		GL.Vertex3(x+width, y+height, 0);

		GL.Vertex3(x+width, y+height, 0);
		GL.Vertex3(x, y+height, 0);

		GL.Vertex3(x, y+height, 0);
		GL.Vertex3(x, y, 0);
		GL.End();
	}
}
