/*
 * Base MonoBehaviour giving subclasses a name-and-type label, the parent GameObject, and a
 * named-child component lookup.
 */
using System;

using UnityEngine;

using Vectrosity;


internal class ExtendedBehaviour : MonoBehaviour
{
    public string NameAndType {
        get {
            // An object named Player with type Game.Enemy gives "{Player}:Game.Enemy".
            return "{" + gameObject.name + "}:" + GetType().FullName;
        }
    }

    public GameObject parentGameObject {
        get {
            Transform parentTransform = gameObject.transform.parent;
            // A root object has no parent transform, so this returns null.
            if (parentTransform != null) {
                return parentTransform.gameObject;
            }
            return null;
        }
    }

    protected T GetComponentInTree<T>(String childName) {
        return gameObject.GetComponentInTree<T>(childName);
    }
}
