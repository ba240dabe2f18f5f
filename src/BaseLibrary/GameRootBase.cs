/*
 * Persistent singleton root that creates the timer and mover systems, ticks both every frame and
 * loads the play archive at startup. AfterAwake must have run before the static timer and mover
 * helpers are used, because they forward to this instance's systems.
 */
using System;
using UnityEngine;
namespace BaseLibrary
{
    public class GameRootBase<T> : Singleton<T> where T : GameRootBase<T>
    {
        public const int MaxPlayerCount = 4;
        public static int PlayerIndex;
        [SerializeField]
        protected ArchivesData_SO ShowArchive;
        private TimerSystem _timerSystem;
        private MoverSystem _moverSystem;
        protected override void AfterAwake()
        {
            Screen.fullScreen = false;
            _timerSystem = new TimerSystem();
            _moverSystem = new MoverSystem();
            Tool.mpb = new MaterialPropertyBlock();
            DontDestroyOnLoad(this);
            // The loaded archive is stored both in the shared static ArchivesData_SO.playArchive
            // and in the serialized ShowArchive field.
            ShowArchive = ArchivesData_SO.playArchive = ArchivesDataBase_SO<ArchivesData_SO>.Load();
        }

        private void Update()
        {
            // Timers tick before movers within each frame.
            _timerSystem.Update();
            _moverSystem.Update();
        }

        public static void CreateTimer(Action cb, float waitTime, int counter = 1, Action prgcb = null)
        {
            Instance._timerSystem.CreateTimer(cb, waitTime, counter, prgcb);
        }

        public static void RemoveTimer(Action cb)
        {
            Instance._timerSystem.RemoveTimer(cb);
        }

        public static void CreateMover(Transform transform, Vector3 position, float speed, float maximum = -1, Action<Transform> callback = null)
        {
            Instance._moverSystem.CreateMover(transform, position, speed, maximum, callback);
        }
        public static void RemoveMover(Transform transform)
        {
            Instance._moverSystem.RemoveMover(transform);
        }
    }
}
