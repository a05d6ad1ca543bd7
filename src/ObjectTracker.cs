/*
 * Keeps a list of spawned objects so a restart can reactivate all of them at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectTracker : MonoBehaviour
{
    /// <summary>
    /// The list only grows; instances are never removed, even once deactivated.
    /// </summary>
    [SerializeField] List<GameObject> children;

    public void addchild(GameObject child)
    {
        children.Add(child);
    }

    public void enableChildren()
    {
        foreach (GameObject child in children)
        {
            child.SetActive(true);
        }
    }

}
