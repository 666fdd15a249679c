using System;

// t: elapsed time, b: start value, c: change in value, d: duration
public static class Easing
{
	public static double Linear(double t, double b, double c, double d)
	{
		return c * t / d + b;
	}

	public static double CircEaseIn(double t, double b, double c, double d)
	{
		t /= d;
		return -c * (Math.Sqrt(1 - t * t) - 1) + b;
	}

	public static double CircEaseOut(double t, double b, double c, double d)
	{
		t = t / d - 1;
		return c * Math.Sqrt(1 - t * t) + b;
	}

	public static double BackEaseIn(double t, double b, double c, double d)
	{
		const double s = 1.70158;
		t /= d;
		return c * t * t * ((s + 1) * t - s) + b;
	}
}
