/*
 * Spawns a copy of each prefab in obj at this object's position with no rotation, and destroys
 * each copy ten seconds later.
 */
using System.Collections;
using UnityEngine;
namespace Dragoon.AnimationHelper
{
    public class InstantiationHelper : MonoBehaviour
    {
        public GameObject[] obj;

        public void InstantiateObject()
        {
            foreach (GameObject prefab in obj)
            {
                GameObject copy = Object.Instantiate(prefab, transform.position, Quaternion.identity);
                // Started by name, one coroutine per copy. If this GameObject is deactivated
                // first, the pending copies are not destroyed.
                StartCoroutine("DelayedDestroy", copy);
            }
        }

        private IEnumerator DelayedDestroy(GameObject obj)
        {
            yield return new WaitForSeconds(10f);
            Object.Destroy(obj);
        }
    }
}
