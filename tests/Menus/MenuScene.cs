using core;
using shared;
using ui;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Menus
{
    /// <summary>
    /// What the menu scenes hold in common: the game, menu input through the keyboard of player 0
    /// (arrows, Z = A, X = B, Return = Pause), cursors, selectables and the fade prefab.
    /// </summary>
    public abstract class MenuScene : Scene
    {
        protected readonly Game game;

        protected MenuScene()
        {
            game = CreateGame();
            Frames(1);
        }

        /// <summary>
        /// Presses and releases a key; a new cursor ignores input for its first frames, so the
        /// press waits a few frames first.
        /// </summary>
        protected static void Press(KeyCode key)
        {
            Frames(4);
            Host.SetKey(key, true);
            Frames(1);
            Host.SetKey(key, false);
            Frames(1);
        }

        protected static T Make<T>(string name, Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go.AddComponent<T>();
        }

        /// <summary>
        /// A cursor as menus hold it: kept inactive until a menu clones or initializes it.
        /// </summary>
        protected static MenuCursor MakeCursor(Transform parent = null, bool isActive = false)
        {
            MenuCursor cursor = Make<MenuCursor>("Cursor", parent);
            cursor.gameObject.AddComponent<Image>();
            Make<Text>("Label", cursor.transform);
            cursor.gameObject.SetActive(isActive);
            return cursor;
        }

        protected static SelectableCallback MakeSelectable(string name, Transform parent, Vector3 position)
        {
            SelectableCallback selectable = Make<SelectableCallback>(name, parent);
            selectable.transform.position = position;
            return selectable;
        }

        /// <summary>
        /// Links each entry to the ones before and after it, as a scene sets a prefab's initial
        /// neighbours (links made at run time are not part of a prefab).
        /// </summary>
        protected static void LinkInColumn(params SelectableBase[] entries)
        {
            for (int i = 0; i < entries.Length; i++)
            {
                System.Collections.Generic.List<SelectableBase> neighbors = new System.Collections.Generic.List<SelectableBase>();
                if (i > 0)
                {
                    neighbors.Add(entries[i - 1]);
                }
                if (i < entries.Length - 1)
                {
                    neighbors.Add(entries[i + 1]);
                }
                Set(entries[i], "initialNeighbors", neighbors.ToArray());
            }
        }

        /// <summary>
        /// The fade prefab the menus load to cover a scene change: it runs its callback once faded out.
        /// </summary>
        protected static void RegisterFade()
        {
            GameObject fade = Host.NewPrefab("Shared/SceneTransitions/Fade");
            FadeController controller = fade.AddComponent<FadeController>();
            Set(controller, "canvasGroup", fade.AddComponent<CanvasGroup>());
            Set(controller, "fadeDurationOut", 0.2f);
            Set(controller, "fadeDurationIn", 0.2f);
        }

        protected static string ActiveScene()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().path;
        }
    }
}
