// Replacement for the maker's engine library (IceEngine), which cannot be had: the stack of screens and popups.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace IceEngine
{
    public class ScreenManager : MonoBehaviour
    {
        public static ScreenManager Instance { get; private set; }
        public EventSystem EventSystem { get { return GetComponent<EventSystem>(); } }
        public bool Transition { get; private set; }
        readonly List<GameScreen> stack = new List<GameScreen>();

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += (scene, mode) => Transition = false;
        }

        GameScreen Top
        {
            get
            {
                stack.RemoveAll(s => s == null);
                return stack.Count > 0 ? stack[stack.Count - 1] : null;
            }
        }

        static void Activate(GameScreen screen, bool on)
        {
            if (screen == null || screen.activated == on)
            {
                return;
            }
            screen.activated = on;
            if (on)
            {
                screen.gameObject.SetActive(true);
                screen.OnActivate();
            }
            else
            {
                screen.OnDeactivate();
            }
        }

        GameScreen Open(string name, bool popup)
        {
            GameObject view = Resources.Load<GameObject>(name);
            if (view == null)
            {
                Debug.Log(name + ": screen is not part of this build");
                return null;
            }
            GameScreen under = Top;
            Activate(under, false);
            if (under != null && !popup)
            {
                under.gameObject.SetActive(false);
            }
            GameObject go = Instantiate(view);
            go.name = name;
            GameScreen screen = go.GetComponent<GameScreen>();
            stack.Add(screen);
            Activate(screen, true);
            return screen;
        }

        /// <summary>A screen that a loaded scene holds (not pushed) becomes the top screen.</summary>
        internal void Adopt(GameScreen screen)
        {
            if (stack.Contains(screen))
            {
                return;
            }
            Activate(Top, false);
            stack.Add(screen);
            Activate(screen, true);
        }

        internal void Close(GameScreen screen, bool ok)
        {
            if (!stack.Remove(screen))
            {
                return;
            }
            Activate(screen, false);
            PopupScreen popup = screen as PopupScreen;
            if (popup != null)
            {
                popup.RaiseClose(ok);
            }
            Destroy(screen.gameObject);
            Activate(Top, true);
        }

        public void PushScene(string scene, bool additive, bool immediate)
        {
            Open(scene, false);
        }

        public PopupScreen PushPopup(string popup, string titleKey, string textKey, string extra = "")
        {
            PopupScreen screen = Open(popup, true) as PopupScreen;
            if (screen != null)
            {
                screen.SetTexts(titleKey, textKey, extra);
            }
            return screen;
        }

        public void ReplaceScene(string scene)
        {
            GameObject view = Resources.Load<GameObject>(scene);
            if (view == null && !EngineLoop.HasScene(scene))
            {
                Debug.Log(scene + ": screen is not part of this build");
                return;
            }
            if (view == null)
            {
                Transition = true;
                SceneManager.LoadScene(scene);
                return;
            }
            foreach (GameScreen screen in stack.ToArray())
            {
                stack.Remove(screen);
                Activate(screen, false);
                if (screen != null)
                {
                    Destroy(screen.gameObject);
                }
            }
            Open(scene, false);
        }

        public void PopScene()
        {
            GameScreen top = Top;
            if (top != null)
            {
                Close(top, false);
            }
        }

        public GameObject PeekScene(bool ignorePopups = true)
        {
            for (int i = stack.Count - 1; i >= 0; i--)
            {
                if (stack[i] != null && !(ignorePopups && stack[i] is PopupScreen))
                {
                    return stack[i].gameObject;
                }
            }
            return null;
        }

        public void PopAllActivePopups()
        {
            while (Top is PopupScreen)
            {
                Close(Top, false);
            }
        }

        public void Back()
        {
            GameScreen top = Top;
            if (top != null)
            {
                top.OnBackButton();
            }
        }
    }
}
