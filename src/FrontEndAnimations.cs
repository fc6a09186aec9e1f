/*
 * Plays the front-end case and camera animations as a scene-wide singleton. Awake cuts five named
 * segments out of the camera's default clip, using frame pairs set in the inspector. It then
 * parents the camera under the child that matches the device class. Each open or move method sets
 * the clip speed's sign and start time before playing it, so one clip serves both directions. The
 * "immediately" variants start at the far end, which makes the pose jump straight to its final
 * state.
 */
using UnityEngine;

public class FrontEndAnimations : MonoBehaviour
{
	public Transform	m_cameraNode;
	public Animation	m_caseOpenAnim;
	public Animation	m_sliderOpenAnim;
	private Animation	m_cameraAnim;

	/// <summary>
	/// Each array holds a start and an end frame for AddClip, so it needs at least two elements
	/// before Awake runs.
	/// </summary>
	public int[] m_frontToSliderFrames		= new int[2];
	public int[] m_sliderToLidFrames		= new int[2];
	public int[] m_lidToCentreScreenFrames  = new int[2];
	public int[] m_centreToLeftScreenFrames = new int[2];
	public int[] m_centreToRightScreenFrames= new int[2];

	public float m_caseAnimSpeed			= 1.0f;
	public float m_frontToSliderSpeed		= 1.0f;
	public float m_sliderToLidSpeed			= 2.0f;
	public float m_lidToCentreScreenSpeed	= 2.0f;
	public float m_centreToLeftScreenSpeed	= 2.0f;
	public float m_centreToRightScreenSpeed	= 2.0f;
	
	// -------- singleton instance --------
	private static FrontEndAnimations g_instance = null;
	// -------- singleton instance --------
	
	// Use this for initialization
	void Awake()
	{
		// The last instance to wake becomes the singleton, and Instance returns null until then.
		g_instance = this;

		m_cameraAnim = m_cameraNode.GetComponent<Animation>();
		
		// These names are the keys that every MoveCamera method looks up, so a renamed clip here
		// must also be renamed there.
		m_cameraAnim.AddClip( m_cameraAnim.clip, "FrontToSlider", m_frontToSliderFrames[0], m_frontToSliderFrames[1] );
		m_cameraAnim.AddClip( m_cameraAnim.clip, "SliderToLid", m_sliderToLidFrames[0], m_sliderToLidFrames[1] );
		m_cameraAnim.AddClip( m_cameraAnim.clip, "LidToCentreScreen", m_lidToCentreScreenFrames[0], m_lidToCentreScreenFrames[1] );
		m_cameraAnim.AddClip( m_cameraAnim.clip, "CentreToLeftScreen", m_centreToLeftScreenFrames[0], m_centreToLeftScreenFrames[1] );
		m_cameraAnim.AddClip( m_cameraAnim.clip, "CentreToRightScreen", m_centreToRightScreenFrames[0], m_centreToRightScreenFrames[1] );

		Camera gameCamera = m_cameraNode.GetComponentInChildren<Camera>();
		// The camera is parented under the child whose name contains the current device class's
		// tag. If several children match, the last one wins, and if none match, the camera keeps
		// its parent.
		for(int i = 0; i < m_cameraNode.childCount; ++i)
		{
			if(Device.IsPad() && m_cameraNode.GetChild(i).name.Contains("Ipad"))
			{
				gameCamera.transform.parent = m_cameraNode.GetChild(i);
			}
			else if(Device.IsPhone() && m_cameraNode.GetChild(i).name.Contains("Iphone"))
			{
				gameCamera.transform.parent = m_cameraNode.GetChild(i);
			}
		}
	}

	public void OpenCase( bool open, bool immediately )
	{
		// A negative speed plays the clip backwards, so closing runs from the clip's length down
		// to zero.
		m_caseOpenAnim.animation["FECase_MainLid"].speed = open ? m_caseAnimSpeed : -m_caseAnimSpeed;
		if(immediately)
		{
			// When opening, this starts at the length with positive speed, and when closing, at
			// zero with negative speed, so the clip ends at once on its final pose.
			m_caseOpenAnim.animation["FECase_MainLid"].time = open ? m_caseOpenAnim.animation["FECase_MainLid"].length : 0.0f;
		}
		else
		{
			m_caseOpenAnim.animation["FECase_MainLid"].time = open ? 0.0f : m_caseOpenAnim.animation["FECase_MainLid"].length;
		}
		m_caseOpenAnim.Play( "FECase_MainLid" );

		// The audio cue fires for both opening and closing, and it needs the audio manager's
		// instance to exist.
		FrontEndAudioManager.Instance().OnCaseOpen();
	}

	public void OpenSlider( bool open )
	{
		// A request to open is ignored while the clip time is above zero, but closing always goes
		// ahead.
		if(m_sliderOpenAnim.animation["FECase_SlidingLid"].time > 0.0f && open)
		{
			return;
		}
		
		m_sliderOpenAnim.animation["FECase_SlidingLid"].speed = open ? m_caseAnimSpeed : -m_caseAnimSpeed;
		// The closing start time is read from the sliding lid clip's length.
		m_sliderOpenAnim.animation["FECase_SlidingLid"].time = open ? 0.0f : m_sliderOpenAnim.animation["FECase_SlidingLid"].length;
		m_sliderOpenAnim.Play( "FECase_SlidingLid" );					
	}

	public void MoveCameraFromFrontToSlider( bool forwards )
	{
		m_cameraAnim.animation["FrontToSlider"].speed = forwards ? m_frontToSliderSpeed : -m_frontToSliderSpeed;
		// Backwards starts at the end of the segment, so the camera travels back to the front.
		m_cameraAnim.animation["FrontToSlider"].time = forwards ? 0.0f : m_cameraAnim.animation["FrontToSlider"].length;
		m_cameraAnim.Play("FrontToSlider");
	}

	public void MoveCameraFromSliderToLid( bool forwards )
	{
		m_cameraAnim.animation["SliderToLid"].speed = forwards ? m_sliderToLidSpeed : -m_sliderToLidSpeed;
		m_cameraAnim.animation["SliderToLid"].time = forwards ? 0.0f : m_cameraAnim.animation["SliderToLid"].length;
		m_cameraAnim.Play("SliderToLid");
	}
	
	public void MoveCameraFromLidToCentreScreen( bool forwards, bool immediately )
	{
		m_cameraAnim.animation["LidToCentreScreen"].speed = forwards ? m_lidToCentreScreenSpeed : -m_lidToCentreScreenSpeed;
		if(immediately)
		{
			// As with the case lid, this starts at the end in the direction of travel so the
			// camera lands at once.
			m_cameraAnim.animation["LidToCentreScreen"].time = forwards ? m_cameraAnim.animation["LidToCentreScreen"].length : 0.0f;		
		}
		else
		{
			m_cameraAnim.animation["LidToCentreScreen"].time = forwards ? 0.0f : m_cameraAnim.animation["LidToCentreScreen"].length;
		}
		m_cameraAnim.Play("LidToCentreScreen");
	}

	public void MoveCameraFromCentreToLeftScreen( bool forwards )
	{
		m_cameraAnim.animation["CentreToLeftScreen"].speed = forwards ? m_centreToLeftScreenSpeed : -m_centreToLeftScreenSpeed;
		m_cameraAnim.animation["CentreToLeftScreen"].time = forwards ? 0.0f : m_cameraAnim.animation["CentreToLeftScreen"].length;
		m_cameraAnim.Play("CentreToLeftScreen");
	}
	
	public void MoveCameraFromCentreToRightScreen( bool forwards )
	{
		m_cameraAnim.animation["CentreToRightScreen"].speed = forwards ? m_centreToRightScreenSpeed : -m_centreToRightScreenSpeed;
		m_cameraAnim.animation["CentreToRightScreen"].time = forwards ? 0.0f : m_cameraAnim.animation["CentreToRightScreen"].length;
		m_cameraAnim.Play("CentreToRightScreen");
	}
	
	// need to kill the case lid animation when entering the screen (when taking to screen)
	public bool IsCaseLidAnimating()
	{
		// isPlaying is true while any clip on this Animation plays, not only the lid clip.
		return m_caseOpenAnim.animation.isPlaying;
	}
			
	// need to kill the case slider/lid animation when entering the screen (when taking to screen)
	public bool IsCameraMoving()
	{
		// This reports any of the five camera segments, or the base clip, as moving.
		return m_cameraAnim.animation.isPlaying;
	}	

	// -------- singleton instance --------
	public static FrontEndAnimations Instance()
	{
		return g_instance;
	}
	
	// -------- singleton instance --------
}
