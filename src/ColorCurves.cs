/*
 * Holds four serializable animation curves, one per colour channel, and samples all of them at the
 * same input to build one Color from red, green, blue and alpha.
 */
using UnityEngine;

namespace BAT
{
	[System.Serializable]
	public class ColorCurves
	{
	    public AnimationCurve R = new AnimationCurve();
	    public AnimationCurve G = new AnimationCurve();
	    public AnimationCurve B = new AnimationCurve();
	    public AnimationCurve A = new AnimationCurve();

	    public Color Evaluate(float value)
	    {
	        float r = R.Evaluate(value);
	        float g = G.Evaluate(value);
	        float b = B.Evaluate(value);
	        float a = A.Evaluate(value);

	        return new Color(r, g, b, a);
	    }
	}
}
