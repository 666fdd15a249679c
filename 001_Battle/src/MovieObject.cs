/*
 * Holds the movie prefab that MovieInstance clones for each playback.
 */
using UnityEngine;

public class MovieObject : Singleton<MovieObject> {

	public GameObject MovieMainPre;
}
