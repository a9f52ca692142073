using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using zaltanix.kernel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Zaltanix.Zombies.Host
{
    // Does what Unity does for the game: loads the boot scene, drives the frame loop, and stands in for the touch screen.
    public static class GameHost
    {
        public const float FrameTime = 1f / 60f;
        public const string ServerUrl = "http://localhost:8080/";

        public static GameServer.Server Server { get; private set; }

        public static zaltanix.kernel.Kernel Kernel
        {
            get { return UnityEngine.Object.FindObjectOfType<zaltanix.kernel.Kernel>(); }
        }

        public static void Start()
        {
            EngineLoop.Reset();
            typeof(Zaltanix.Zombies.Tasks.TaskShowOfferMenu).GetProperty("IsCompleted", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).SetValue(null, false); // a new run of the app
            Server?.Stop();
            Server = new GameServer.Server(ServerUrl, System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Data"));
            int startTime = (int) DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Server.Clock = () => startTime + (int) Time.realtimeSinceStartup;
            Server.Start();
            Scenes.Register();
            SceneManager.LoadScene(0);
            EngineLoop.Step(FrameTime);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                EngineLoop.Step(FrameTime);
            }
        }

        // Runs until the kernel has no task left, or until its task has waited WaitForPlayerFrames frames for the player
        // (a popup the first screen shows that only a touch closes); false if the kernel is still busy at maxFrames.
        public static bool RunUntilIdle(int maxFrames)
        {
            zaltanix.taskmanager.Task waiting = null;
            int waitedFrames = 0;
            for (int i = 0; i < maxFrames; i++)
            {
                EngineLoop.Step(FrameTime);
                zaltanix.kernel.Kernel kernel = Kernel;
                if (kernel == null)
                {
                    continue;
                }
                if (kernel.IsIdle)
                {
                    return true;
                }
                waitedFrames = kernel.CurrentTask != null && kernel.CurrentTask == waiting ? waitedFrames + 1 : 0;
                waiting = kernel.CurrentTask;
                if (waitedFrames >= WaitForPlayerFrames && VisibleMenus().Any())
                {
                    Debug.Log("Kernel: " + waiting.GetType().Name + " waits for the player on " + string.Join(", ", VisibleMenus()));
                    return true;
                }
            }
            return false;
        }

        public const int WaitForPlayerFrames = 300;

        public static IEnumerable<string> VisibleMenus()
        {
            return UnityEngine.Object.FindObjectsOfType<DoozyUI.UIElement>().Where(element => element.isVisible && element.name.StartsWith("UI_")).Select(element => element.name);
        }

        public static string Tree()
        {
            StringBuilder tree = new StringBuilder();
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects().Concat(DontDestroyOnLoadRoots()))
            {
                Print(tree, root.transform, 0);
            }
            return tree.ToString();
        }

        private static GameObject[] DontDestroyOnLoadRoots()
        {
            string active = SceneManager.GetActiveScene().name;
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.scene.name != active).Select(t => t.gameObject).ToArray();
        }

        private static void Print(StringBuilder tree, Transform transform, int depth)
        {
            if (!transform.gameObject.activeInHierarchy)
            {
                return;
            }
            string components = string.Join(", ", transform.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name));
            tree.Append(new string(' ', depth * 2)).Append(transform.name);
            if (components.Length > 0)
            {
                tree.Append(" [").Append(components).Append("]");
            }
            tree.AppendLine();
            foreach (Transform child in transform)
            {
                Print(tree, child, depth + 1);
            }
        }

        // NAME, or "ancestor/.../NAME" (each an ancestor of the next), with "#n" for the n-th such object in the tree's order.
        public static bool Click(string name)
        {
            GameObject target = Find(name);
            if (target == null)
            {
                return false;
            }
            if (!InputModuleTakes(target))
            {
                EngineLoop.Step(FrameTime);
                return true;
            }
            bool handled = PointerInput.Click(target);
            EngineLoop.Step(FrameTime);
            return handled;
        }

        private static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            int hash = path[path.Length - 1].LastIndexOf('#');
            int index = 1;
            if (hash > 0 && int.TryParse(path[path.Length - 1].Substring(hash + 1), out index))
            {
                path[path.Length - 1] = path[path.Length - 1].Substring(0, hash);
            }
            return SceneManager.GetActiveScene().GetRootGameObjects().Concat(DontDestroyOnLoadRoots()).SelectMany(root => root.GetComponentsInChildren<Transform>()).Select(t => t.gameObject)
                .Where(go => go.name == path[path.Length - 1] && go.activeInHierarchy && (go.GetComponent<Button>() != null || go.GetComponent<IPointerClickHandler>() != null) && HasAncestors(go.transform.parent, path, path.Length - 2)).Skip(index - 1).FirstOrDefault();
        }

        // The player types TEXT into the active input field named NAME.
        public static bool Type(string name, string text)
        {
            InputField field = UnityEngine.Object.FindObjectsOfType<InputField>().FirstOrDefault(f => f.name == name);
            if (field != null)
            {
                field.text = text;
                field.Submit();
            }
            return field != null;
        }

        private static bool HasAncestors(Transform transform, string[] path, int last)
        {
            for (; last >= 0 && transform != null; transform = transform.parent)
            {
                if (transform.name == path[last])
                {
                    last--;
                }
            }
            return last < 0;
        }

        // The application goes to the background for the given seconds and comes back.
        public static void Pause(float seconds)
        {
            EngineLoop.Pause(seconds);
            EngineLoop.Step(FrameTime);
        }

        // The event system's input module sees each touch first: the tutorial's FilteredInputModule lets through only what it names.
        private static bool InputModuleTakes(GameObject target)
        {
            zaltanix.input.FilteredInputModule module = UnityEngine.Object.FindObjectOfType<zaltanix.input.FilteredInputModule>();
            return module == null || module.Filter(target);
        }

        public static void Tap(float x, float y)
        {
            PointerInput.Exit();
            InputModuleTakes(null);
            Vector3 position = new Vector3(x, y, 0f);
            Input.currentTouches.Add(new Touch {fingerId = 0, position = position, phase = TouchPhase.Began, tapCount = 1});
            Input.PressMouse(0, position);
            EngineLoop.Step(FrameTime);
            Input.currentTouches.Clear();
            Input.currentTouches.Add(new Touch {fingerId = 0, position = position, phase = TouchPhase.Ended, tapCount = 1});
            Input.ReleaseMouse(0, position);
            EngineLoop.Step(FrameTime);
        }

        // The player presses at (x1, y1), moves the finger to (x2, y2) over a few frames and lifts it there; a scroller under the press point scrolls with it.
        public static void Drag(float x1, float y1, float x2, float y2)
        {
            PointerInput.Exit();
            InputModuleTakes(null);
            ScrollRect scroller = UnityEngine.Object.FindObjectsOfType<ScrollRect>().FirstOrDefault(s => RectTransformUtility.RectangleContainsScreenPoint((RectTransform) s.transform, new Vector2(x1, y1)));
            for (int i = 0; i <= DragFrames + 1; i++)
            {
                float t = Mathf.Clamp01((i - 1f) / DragFrames);
                Vector3 position = new Vector3(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t, 0f);
                Input.currentTouches.Clear();
                Input.currentTouches.Add(new Touch {fingerId = 0, position = position, phase = i == 0 ? TouchPhase.Began : i > DragFrames ? TouchPhase.Ended : TouchPhase.Moved, tapCount = 1});
                if (i == 0)
                {
                    Input.PressMouse(0, position);
                }
                else if (i > DragFrames)
                {
                    PointerInput.Drag(scroller == null ? null : scroller.gameObject, new Vector2(x1, y1), new Vector2(x2, y2));
                    Input.ReleaseMouse(0, position);
                }
                else
                {
                    Input.mousePosition = position;
                }
                EngineLoop.Step(FrameTime);
            }
            Input.currentTouches.Clear();
        }

        public const int DragFrames = 15;

        // The player drags the object named NAME (as Click names it) to the screen point (x, y) over a few frames and lets it go there.
        public static bool Drag(string name, float x, float y)
        {
            GameObject target = Find(name);
            if (target == null)
            {
                return false;
            }
            Vector3 from = Input.mousePosition;
            for (int i = 1; i <= DragFrames; i++)
            {
                Input.mousePosition = Vector3.Lerp(from, new Vector3(x, y, 0f), (float) i / DragFrames);
                EngineLoop.Step(FrameTime);
            }
            bool handled = PointerInput.Drag(target, from, new Vector2(x, y));
            EngineLoop.Step(FrameTime);
            return handled;
        }
    }
}
