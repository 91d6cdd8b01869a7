/*
 * Keeps one queue of inactive GameObjects per component type name. Get dequeues one, or
 * instantiates one when the queue is empty, then reparents and activates it. Return deactivates an
 * object and parents it under the pool. CleanupAndReturnChildren walks a parent's children,
 * sending pooled ones back through the static Instance and destroying the rest. Get and Return use
 * the dictionary of the instance they are called on.
 */
using System.Collections.Generic;
using UnityEngine;

    public class ObjectPool : MonoBehaviour
    {
        static ObjectPool Instance { get; set; }

        private void Awake()
        {
            // The first pool to wake becomes Instance; any later one destroys its whole
            // GameObject, not just this component.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public T Get<T>(T prefab, Transform parent = null) where T : Component
        {
            // The key is the runtime type name of the passed component, so two different prefabs
            // passed as the same component type share one queue.
            var poolKey = prefab.GetType().ToString();
            if (!objectPools.ContainsKey(poolKey))
            {
                objectPools[poolKey] = new Queue<GameObject>();
            }

            // A fresh instance is enqueued inactive so that new and reused objects both leave
            // through the same dequeue path.
            if (objectPools[poolKey].Count == 0)
            {
                // Create new object if pool is empty
                var obj = Instantiate(prefab.gameObject, parent);
                obj.SetActive(false);
                objectPools[poolKey].Enqueue(obj);
            }

            var pooledObj = objectPools[poolKey].Dequeue();
            // Reparents every object, new or reused; a null parent moves it to the scene root.
            pooledObj.transform.SetParent(parent);
            pooledObj.SetActive(true);

            return pooledObj.GetComponent<T>();
        }

        // Returns pooled children to their pools and destroys the rest
        public void CleanupAndReturnChildren(Transform parent)
        {
            // Runs backwards because Return reparents the child away, which shifts the indices of
            // later children.
            for (var i = parent.childCount - 1; i >= 0; i--)
            {
                var child = parent.GetChild(i);
                var components = child.GetComponents<Component>();
                var returned = false;

                // The first component whose type name has a pool decides, and the object is
                // returned once even if several components match.
                foreach (var component in components)
                {
                    var poolKey = component.GetType().ToString();
                    if (objectPools.ContainsKey(poolKey))
                    {
                        // Return component to pool
                        Instance.Return(component);
                        returned = true;
                        break;
                    }
                }

                if (!returned)
                {
                    // If the object doesn't belong to any pool, destroy it
                    Destroy(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Requires a pool for the object's type to exist already; an unknown type name makes the
        /// dictionary lookup throw KeyNotFoundException.
        /// </summary>
        public void Return<T>(T obj) where T : Component
        {
            var poolKey = obj.GetType().ToString();
            obj.gameObject.SetActive(false);
            obj.transform.SetParent(transform);
            objectPools[poolKey].Enqueue(obj.gameObject);
        }

        private Dictionary<string, Queue<GameObject>> objectPools = new Dictionary<string, Queue<GameObject>>();
    }
