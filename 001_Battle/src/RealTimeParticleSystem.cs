using UnityEngine;

/// <summary>
/// パーティクルの再生に合わせてゲーム時間が停止しても画面が動くようにする
/// </summary>
public class RealTimeParticleSystem : MonoBehaviour
{
	float lastTime;
	float deltaTime;
	ParticleSystem[] ps;

	void Awake ()
	{
		ps = GetComponentsInChildren<ParticleSystem>();
	}

	// Use this for initialization
	void Start ()
	{
		lastTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Uses real time, so the particles keep moving when Time.timeScale is 0. Restart false
		// advances from the current state.
		deltaTime = Time.realtimeSinceStartup - lastTime;
		foreach(ParticleSystem pss in ps)
		{
			pss.Simulate (deltaTime, false, false);
		}
		
		lastTime = Time.realtimeSinceStartup;
	}
}
