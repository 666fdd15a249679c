/*
 * Returns closures that report how much a progress value rose since the previous call.
 */
using UnityEngine;
using System;

public class ProgressClosure
{
    public Func<int, Func<float, float>> closure = (int id) =>
    {
		float pre = (float)0;
		return (float p) => {
			// For inputs 0.2 and then 0.5, the closure returns 0.2 and then 0.3.
			float ret = p - pre;
			pre = p;
			return ret;
		};
    };
}
