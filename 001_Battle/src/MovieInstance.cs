/*
 * Clones the movie prefab held by MovieObject, parents it to the UI canvas and resets its rect
 * transform.
 */
using UnityEngine;
public class MovieInstance : Singleton<MovieInstance> {

    public GameObject InstanceMovieMain()
    {
        GameObject newObj = GameObject.Instantiate(Singleton<MovieObject>.Instance.MovieMainPre);
        newObj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        GameUIManager.Instance.InitRectTransform(newObj, Vector3.one);
        return newObj;
    }
}
