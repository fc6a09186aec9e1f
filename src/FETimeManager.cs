/*
 * Each frame, turns scaled frame time into data time lapse once server time has synced. It sends
 * one OnApplyTimeLapse with the whole delta, then up to ten equal OnApplyFixedTimeLapse ticks, to
 * the children of ExtractionData's root.
 */
using UnityEngine;

internal class FETimeManager : MonoBehaviour 
{

    private static FETimeManager g_instance = null;
	public static FETimeManager Instance()
  {
     return g_instance;
  }

	// Our ingame timelapse is based on ticks of 0.1 seconds

    void Awake()
    {
        g_instance = this;
    }

    void Update()
    {        
        // The raw delta is capped at 1 second before time scale is applied.
        ApplyTimeLapse(Mathf.Min(Time.deltaTime,1) * TimeData.Instance().GetTimeScale());
    }

    void ApplyTimeLapse(float dt)
    {
        if (R2TimeSync.Instance().HasSynced() == false)
            return;

        if (dt < float.Epsilon)
            return;
		
		if ( dt > 20.0f )
		{
			dt = 20.0f;	
		}		
		Transform dataRoot = ExtractionData.Instance().transform;
		GameObjectUtils.SendMessageToChildren(dataRoot, "OnApplyTimeLapse", dt, false);

        // With dt = 0.25, ceil(2.5) gives 3 ticks of about 0.083 each. With dt = 2.0, the 20 ticks
        // clamp to 10 ticks of 0.2, so ticks exceed 0.1 whenever dt is above 1.0.
        int subTicks = Mathf.CeilToInt(dt / 0.1f);
        subTicks = Mathf.Clamp(subTicks, 1, 10);
        float fixedSubTick = dt / subTicks;

        for (int i = 0; i < subTicks; i++)
    		GameObjectUtils.SendMessageToChildren(dataRoot, "OnApplyFixedTimeLapse", fixedSubTick, false);
    }
}
