/*
 * Changes scenes while keeping a stack of scene paths to return to. DoSceneChange may push the
 * active scene, then pushes any extra paths and tells the outgoing SceneEntryPoint it is exiting.
 * It then loads the new scene and, once that has loaded, tells the new SceneEntryPoint it has
 * entered. The return methods pop paths and load them without pushing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using core;

namespace shared
{
    public class SceneChanger : MonoBehaviour
    {
        Stack<string> scenePathStack = new Stack<string>();

        public void ReturnToPreviousScene()
        {
            if (scenePathStack.Count == 0)
            {
                core.Logger.Error("There are no scenes in the stack!");
                return;
            }

            DoSceneChange(scenePathStack.Pop(), false);
        }

        public void ReturnToSpecificScene(string scenePath)
        {
            if (scenePathStack.Contains(scenePath))
            {
                // Pops everything above the requested path, then pops and loads that path itself;
                // a path not in the stack does nothing.
                while (scenePathStack.Peek() != scenePath)
                {
                    scenePathStack.Pop();
                }
                DoSceneChange(scenePathStack.Pop(), false);
            }
        }

        public void DoSceneChange(string sceneResourcePath, bool shouldAddCurrentToStack = true, params string[] additionalScenesToAdd)
        {
            if (shouldAddCurrentToStack)
            {
                // Example: "Assets/Scenes/Board.unity" becomes "Scenes/Board", the form later
                // passed to SceneManager.LoadScene.
                string currentSceneResourcePath = SceneManager.GetActiveScene().path.Substring("Assets/".Length);
                currentSceneResourcePath = currentSceneResourcePath.Substring(0, currentSceneResourcePath.IndexOf(".unity"));

                scenePathStack.Push(currentSceneResourcePath);
            }

            // Extra paths go on top of the current scene, so the last one given is the first a
            // return loads.
            for (int i = 0; i < additionalScenesToAdd.Length; ++i)
            {
                scenePathStack.Push(additionalScenesToAdd[i]);
            }

            SceneEntryPoint oldScene = FindObjectOfType<SceneEntryPoint>();
            if (oldScene != null)
            {
                oldScene.OnSceneExit();
            }

            // InitializeNewScene removes itself after its first call, so each change runs it once.
            SceneManager.sceneLoaded += InitializeNewScene;
            SceneManager.LoadScene(sceneResourcePath);
        }

        void InitializeNewScene(Scene scene, LoadSceneMode loadSceneMode)
        {
            SceneEntryPoint scenePoint = FindObjectOfType<SceneEntryPoint>();
            if (scenePoint != null)
            {
                scenePoint.OnSceneEnter();
            }

            SceneManager.sceneLoaded -= InitializeNewScene;
        }

        public void RepeatCurrentScene()
        {
            string currentSceneResourcePath = SceneManager.GetActiveScene().path.Substring("Assets/".Length);
            currentSceneResourcePath = currentSceneResourcePath.Substring(0, currentSceneResourcePath.IndexOf(".unity"));
            DoSceneChange(currentSceneResourcePath, false);
        }
    }
}
