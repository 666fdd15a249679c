/*
 * Singleton exposing a Check method whose body is empty, so calling it does nothing.
 */
using UnityEngine;

public class GameMissionController : Singleton<GameMissionController> {


    public void Check() 
    {
        
    }

}
