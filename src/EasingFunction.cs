// Easing curves: the value at time t of duration d, going from b at t = 0 to b + c at t = d.
// s is the overshoot of the Back curves; p is not used by the curves here.
public class EasingFunction
{
	public enum FunctionType
	{
		LinearTween,
		EaseInQuad,
		EaseOutQuad,
		EaseInOutQuad,
		EaseInCubic,
		EaseOutCubic,
		EaseInOutCubic,
		EaseInQuint,
		EaseOutQuint,
		EaseInBack,
		EaseOutBack,
		EaseOutBounce,
	}

	private static EasingFunction m_instance = null;
	public static EasingFunction GetInstance()
	{
		if (m_instance == null)
			m_instance = new EasingFunction();
		return m_instance;
	}

	private EasingFunction()
	{
	}

	/// <summary>
	/// The time is divided by d first, so t running from 0 to d becomes 0 to 1; every curve then
	/// scales its 0-to-1 shape by c and adds b. For example, EaseInQuad with t = 0.5, d = 1, b = 0
	/// and c = 1 gives 0.25.
	/// </summary>
	public float GetPosition(FunctionType type, float t, float b = 0f, float c = 1f, float d = 1f, float s = 1.70158f, float p = 0.3f)
	{
		t /= d;
		switch (type)
		{
			case FunctionType.EaseInQuad:
				return c * t * t + b;
			case FunctionType.EaseOutQuad:
				return -c * t * (t - 2f) + b;
			case FunctionType.EaseInOutQuad:
				// The in-out curves double t, so the first half of the time runs the ease-in shape
				// up to c / 2 and the second half mirrors it. For example, EaseInOutQuad at t =
				// 0.75 becomes 1.5, then 0.5, and gives -0.5 * (0.5 * -1.5 - 1) = 0.875.
				t *= 2f;
				if (t < 1f)
					return c / 2f * t * t + b;
				t -= 1f;
				return -c / 2f * (t * (t - 2f) - 1f) + b;
			case FunctionType.EaseInCubic:
				return c * t * t * t + b;
			case FunctionType.EaseOutCubic:
				t -= 1f;
				return c * (t * t * t + 1f) + b;
			case FunctionType.EaseInOutCubic:
				t *= 2f;
				if (t < 1f)
					return c / 2f * t * t * t + b;
				t -= 2f;
				return c / 2f * (t * t * t + 2f) + b;
			case FunctionType.EaseInQuint:
				return c * t * t * t * t * t + b;
			case FunctionType.EaseOutQuint:
				t -= 1f;
				return c * (t * t * t * t * t + 1f) + b;
			case FunctionType.EaseInBack:
				// With s = 1.70158 this dips below b before rising. At t = 0.5 it gives 0.25 *
				// (2.70158 * 0.5 - 1.70158), which is about -0.088 of c.
				return c * t * t * ((s + 1f) * t - s) + b;
			case FunctionType.EaseOutBack:
				t -= 1f;
				return c * (t * t * ((s + 1f) * t + s) + 1f) + b;
			case FunctionType.EaseOutBounce:
				// There are four parabola arcs, split at 1, 2 and 2.5 over 2.75. Since 2.75
				// squared is 7.5625, the first arc reaches exactly c at its end. The later arcs
				// dip to 0.75, 0.9375 and 0.984375 of c at their middles, and each comes back to c
				// at its end.
				if (t < 1f / 2.75f)
					return c * (7.5625f * t * t) + b;
				if (t < 2f / 2.75f)
				{
					t -= 1.5f / 2.75f;
					return c * (7.5625f * t * t + 0.75f) + b;
				}
				if (t < 2.5f / 2.75f)
				{
					t -= 2.25f / 2.75f;
					return c * (7.5625f * t * t + 0.9375f) + b;
				}
				t -= 2.625f / 2.75f;
				return c * (7.5625f * t * t + 0.984375f) + b;
			// LinearTween and any other unlisted type take this straight line.
			default:
				return c * t + b;
		}
	}
}
