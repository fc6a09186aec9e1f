using System;
using UnityEngine;

/// <summary>
/// A NormalisedAnimationCurve for counts: Evaluate rounds the curve's value to the nearest whole
/// number.
/// </summary>
[Serializable]
public class NormalisedIntCurve : NormalisedAnimationCurve
{
	public NormalisedIntCurve( float minY, float maxY )
	{
		m_minY = minY;
		m_maxY = maxY;
	}

	public new int Evaluate( float x )
	{
		return Mathf.RoundToInt( base.Evaluate( x ) );
	}
}
