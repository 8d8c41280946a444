// Stand-in for the Unity engine: the frame loop, game time, input, coroutines and application messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => 1f / 60f;
        public static float fixedDeltaTime => 0.02f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static bool down;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) { return down && button == 0; }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float resumeAt;
    }

    /// <summary>What Unity's player does: one call to Frame per frame, with the taps and messages between.</summary>
    public static class Engine
    {
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(float at, Action run)> later = new List<(float, Action)>();
        static Vector2? s_tap;

        static IEnumerable<T> Live<T>() where T : Behaviour
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().Where(b => b.enabled).ToList();
        }

        static IEnumerable<GameObject> Hierarchy()
        {
            return GameObject.all.Where(g => g.transform.parent == null).ToList().SelectMany(g => g.transform.Walk()).Select(t => t.gameObject);
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            for (var pending = Live<MonoBehaviour>().Where(m => !m.started).ToList(); pending.Count > 0; pending = Live<MonoBehaviour>().Where(m => !m.started).ToList())
            {
                foreach (var m in pending) { m.started = true; m.Send("Start"); }
            }
            Physics2D.Step();
            Input.down = s_tap.HasValue;
            if (s_tap.HasValue)
            {
                Input.mousePosition = s_tap.Value;
                Vector2 p = s_tap.Value - new Vector2(Screen.width / 2, Screen.height / 2);
                var handler = Hierarchy().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<IPointerDownHandler>()
                    .LastOrDefault(h => ((Component)h).transform.Holds(p));
                handler?.OnPointerDown(new PointerEventData());
                s_tap = null;
            }
            foreach (var m in Live<MonoBehaviour>().Where(m => m.started))
            {
                if (m.gameObject.activeInHierarchy && m.enabled) { m.Send("Update"); }
            }
            foreach (var c in coroutines.Where(c => c.frame < Time.frameCount && c.resumeAt <= Time.time + 1e-4f).ToList())
            {
                if (coroutines.Contains(c)) { Step(c); }
            }
            foreach (var l in later.Where(l => l.at <= Time.time + 1e-4f).ToList())
            {
                later.Remove(l);
                l.run();
            }
            foreach (var g in Live<Graphic>().Where(g => g.dirty && g.started))
            {
                g.dirty = false;
                g.Rebuild();
            }
            Input.down = false;
        }

        internal static void Step(Coroutine c)
        {
            coroutines.Remove(c);
            c.frame = Time.frameCount;
            if (!c.routine.MoveNext() || !c.owner.gameObject.activeInHierarchy) { return; }
            c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
            coroutines.Add(c);
        }

        /// <summary>A tap at a screen point, seen by the next frame.</summary>
        public static void Tap(Vector2 screenPoint) { s_tap = screenPoint; }

        /// <summary>Presses a button: it reaches onClick only when active and interactable.</summary>
        public static bool Click(Button button)
        {
            if (!button.gameObject.activeInHierarchy || !button.IsInteractable()) { return false; }
            button.onClick.Invoke();
            return true;
        }

        /// <summary>Sends an application message (OnApplicationFocus, OnApplicationPause) to every active behaviour.</summary>
        public static void Send(string message, bool value)
        {
            foreach (var m in Live<MonoBehaviour>()) { m.Send(message, value); }
        }

        public static IEnumerable<GameObject> Objects() { return Hierarchy(); }

        /// <summary>Tears the scene down and starts again: new time, input, physics and player prefs.</summary>
        public static void Reset()
        {
            foreach (var g in GameObject.all.Where(g => g.transform.parent == null).ToList()) { Object.Destroy(g); }
            coroutines.Clear();
            later.Clear();
            s_tap = null;
            Time.time = 0f;
            Time.frameCount = 0;
            Physics2D.Clear();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            PlayerPrefs.Load();
        }

        public static void Quit() { PlayerPrefs.Save(); }
    }
}
