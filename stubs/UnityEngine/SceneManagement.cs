// Stand-in for the Unity engine: scene loading. The start tells it what each scene holds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation
    {
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Stand-in only: builds a scene's objects by its name.</summary>
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static List<(string, AsyncOperation)> pending = new List<(string, AsyncOperation)>();

        /// <summary>Loads at the start of the next frame: every object not kept by DontDestroyOnLoad goes.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, op));
            return op;
        }

        internal static void Process()
        {
            foreach (var (name, op) in pending.ToList())
            {
                pending.RemoveAt(0);
                foreach (var root in Engine.roots.Where(r => !r.keep).ToList()) Object.DestroyImmediate(root);
                scenes[name]();
                op.Complete();
            }
        }
    }
}
