// Stand-in for the Unity engine's loop: the scene, frames, coroutines and 2D triggers that the game's
// scripts rely on. The host builds the scene with new GameObject(), then calls Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Engine
    {
        public static Engine current;

        internal readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<GameObject> destroyed = new List<GameObject>();
        private readonly List<(IEnumerator routine, double due)> coroutines = new List<(IEnumerator, double)>();
        private HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private double time;

        /// <summary>Set by Application.Quit; the host's loop ends on it.</summary>
        public bool quit;

        public Engine() { current = this; }

        /// <summary>Takes a template out of the scene, as the editor keeps a prefab apart from it.</summary>
        public GameObject Prefab(GameObject template)
        {
            Unlist(template);
            return template;
        }

        /// <summary>One frame: pending Awakes then Starts, triggers, Updates, due coroutines, then destroys.</summary>
        public void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            // Awake and Start wait for the next Frame after an object is made, so a script created
            // or instantiated between frames has run neither yet. Unity calls Awake as soon as an
            // active object is created or instantiated.
            var pending = Behaviours().Where(b => !b.started).ToList();
            pending.ForEach(b => Call(b, "Awake"));
            foreach (var behaviour in pending)
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            Triggers();
            foreach (var behaviour in Behaviours().Where(b => b.started))
            {
                Call(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.Where(c => time + 1e-6 >= c.due).ToList())
            {
                coroutines.Remove(coroutine);
                Advance(coroutine.routine);
            }
            foreach (var obj in destroyed)
            {
                obj.transform.parent = null;
                Unlist(obj);
            }
            destroyed.Clear();
        }

        /// <summary>Runs a coroutine to its next yield; a WaitForSeconds puts off the one after.</summary>
        internal void Advance(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add((routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
            }
        }

        internal GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.position = original.transform.position;
            copy.transform.parent = parent;
            foreach (var component in original.components)
            {
                var clone = component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }

        private void Unlist(GameObject obj)
        {
            scene.Remove(obj);
            obj.transform.children.ForEach(child => Unlist(child.gameObject));
        }

        private List<MonoBehaviour> Behaviours() =>
            scene.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>
        /// Every overlapping pair of active objects with a Collider2D gets both trigger messages,
        /// checked once a frame before Update. Unity sends them only when a collider is a trigger
        /// and a Rigidbody2D is on one side.
        /// </summary>
        private void Triggers()
        {
            var colliders = scene.Where(o => o.activeSelf).Select(o => o.GetComponent<Collider2D>())
                .Where(c => c != null).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (Overlap(colliders[i], colliders[j])) now.Add((colliders[i], colliders[j]));
                }
            }
            foreach (var (a, b) in now.Except(touching)) Send(a, b, "OnTriggerEnter2D");
            foreach (var (a, b) in touching.Except(now)) Send(a, b, "OnTriggerExit2D");
            touching = now;
        }

        private static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector3 p = a.transform.position, q = b.transform.position;
            return Math.Abs(p.x - q.x) * 2 < a.size.x + b.size.x && Math.Abs(p.y - q.y) * 2 < a.size.y + b.size.y;
        }

        private static void Send(Collider2D a, Collider2D b, string message)
        {
            a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Call(m, message, b));
            b.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Call(m, message, a));
        }

        /// <summary>Calls a script's message by name, private or not, as the engine does.</summary>
        private static void Call(MonoBehaviour behaviour, string message, params object[] args) =>
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, args);
    }
}
