/*
 * Loads the object at PathFinding/<level name> from Resources as the level's graph and logs its
 * name, or "none" when there is none.
 */
using UnityEngine;

public class PathFindingManager : Singleton<PathFindingManager>
{
    public Object graph;

    public void LoadLevelGraph(string levelName)
    {
        graph = Resources.Load("PathFinding/" + levelName);
        Debug.Log("Path finding graph for " + levelName + ": " + (graph != null ? graph.name : "none"));
    }
}
