using System;
using UnityEngine;

/// <summary>
/// Maps an input range [m_minX, m_maxX] onto a 0..1 curve, and the curve's 0..1 output onto
/// [m_minY, m_maxY].
/// </summary>
[Serializable]
public class NormalisedAnimationCurve {
	
	public AnimationCurve 	m_curve 	= new AnimationCurve(new Keyframe(0.000f, 0.000f),
															 new Keyframe(1.000f, 1.000f));
	public float			m_minX	= 0.0f;
	public float			m_maxX	= 1.0f;

	/// <summary>
	/// The min range value of the curve.
	/// </summary>
	public float			m_minY	= 0.0f;
	/// <summary>
	/// The max range value of the curve.
	/// </summary>
	public float			m_maxY	= 1.0f;
	
	/// <summary>
	/// Keys are written under curveName in this order. LoadFromProfile reads them back the same
	/// way.
	/// </summary>
	public void SaveToProfile( string curveName, SaveProfileUtil profile )
	{
		profile.PushPath(curveName);
		profile.SerialiseValue("m_minX", ref m_minX);
		profile.SerialiseValue("m_maxX", ref m_maxX);
		profile.SerialiseValue("m_minY", ref m_minY);
		profile.SerialiseValue("m_maxY", ref m_maxY);
		profile.SerialiseValue("m_curve", ref m_curve);
		profile.PopPath();
	}
	
	public void LoadFromProfile( string curveName, LoadProfileUtil profile )
	{
		profile.PushPath(curveName);
		profile.SerialiseValue("m_minX", ref m_minX);
		profile.SerialiseValue("m_maxX", ref m_maxX);
		profile.SerialiseValue("m_minY", ref m_minY);
		profile.SerialiseValue("m_maxY", ref m_maxY);
		profile.SerialiseValue("m_curve", ref m_curve);
		profile.PopPath();
	}
	
	/// <summary>
	/// Evaluate the specified x. Assumes m_minY = 0.0f, m_maxY = 1.0f.
	/// </summary>
	/// <param name='x'>
	/// The T value of the curve (generally maps to the X input of the real curve).
	/// </param>
	public float Evaluate(float x)
	{
		//get p for evaluate timing
		float p 			= Mathf.InverseLerp(m_minX, m_maxX, x);
		return Mathf.Lerp(m_minY, m_maxY, m_curve.Evaluate(p));
	}
	
	public float Evaluate(int x)
	{
		return Evaluate((float)x);
	}
	
	/// <summary>
	/// Use the x and y ranges to define the curve/function using this curve definition.
	/// </summary>
	/// <param name='x'>
	/// The T value of the curve (generally maps to the X input of the real curve).
	/// </param>
	/// <param name='minY'>
	/// The min Y value of the curve.
	/// </param>
	/// <param name='maxY'>
	/// The max Y value of the curve.
	/// </param>
	public float EvaluateWithYValues(float x, float minY, float maxY)
	{
		//get p for evaluate timing
		float p 			= Mathf.InverseLerp(m_minX, m_maxX, x);
		return Mathf.Lerp(minY, maxY, m_curve.Evaluate(p));
	}
	
	public void WriteValues(CSVLogger logger, string title, string xColumnName, string yColumnName, float xInterval)
	{
		logger.WriteLine("");
		logger.WriteLine(title);
		
		string xRow = xColumnName + ", ";
		string yRow = yColumnName + ", ";
		
		// A float step builds up rounding error, so the last sample at m_maxX can be missed. An
		// xInterval of 0 or less never ends the loop.
		for (float x = m_minX; x <= m_maxX; x += xInterval)
		{
			xRow += (x + ", ");
			yRow += (Evaluate(x) + ", ");
		}
		
		logger.WriteLine(xRow);
		logger.WriteLine(yRow);
	}
}
