/*
 * Builds the prefabs the setup-menu tests load. Register makes six left-right submenus and the
 * characters submenu. RegisterCharacters adds the per-player regions, the character selectable,
 * the cursor and one model for each name in Characters. Each prefab is a root from Host.NewPrefab,
 * with children made by Child and components passed to Scene.Set under the field names the menu
 * scripts use. EndCharactersIntro stands in for the end of the characters submenu's intro
 * animation, so it only works once a characters submenu exists in the scene.
 */
using audio;
using player;
using shared;
using ui;
using ui.mainMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Menus
{
    /// <summary>
    /// The prefabs the setup menu loads from Board/Setup (its six submenus, the character
    /// selectables and cursors, the AI difficulty submenu) and the characters' models.
    /// </summary>
    public static class SetupMenuParts
    {
        /// <summary>
        /// Five names, each given its own "Player/&lt;name&gt;/ModelObject" prefab below; in this
        /// order "Knute" sits at index 4.
        /// </summary>
        public static readonly string[] Characters = { "Joel", "Shinji", "Nubia", "Ashe", "Knute" };

        /// <summary>
        /// Each child carries a RectTransform so UI components can sit on it. SetParent with false
        /// keeps the new object's local position, rotation and scale rather than its world
        /// placement.
        /// </summary>
        private static T Child<T>(Transform parent, string name) where T : Component
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        public static void Register()
        {
            // Board selection and turn count use subclasses of the plain directional submenu; the
            // other four share the base type.
            Directional<SetupSubmenuDirectional>("Board/Setup/ModeSubmenu");
            Directional<SetupSubmenuDirectional>("Board/Setup/PlayersSubmenu");
            Directional<SetupSubmenuDirectional_Board>("Board/Setup/BoardSelectSubmenu");
            Directional<SetupSubmenuDirectional_NumTurns>("Board/Setup/NumTurnsSubmenu");
            Directional<SetupSubmenuDirectional>("Board/Setup/ReadySubmenu");
            Directional<SetupSubmenuDirectional>("Board/Setup/AIDifficultySubmenu");
            RegisterCharacters();
        }

        /// <summary>A left-right submenu: its text, the two arrows and an animator (no alerter: input at once).</summary>
        private static void Directional<T>(string path) where T : SetupSubmenuDirectional
        {
            GameObject root = Host.NewPrefab(path);
            T submenu = root.AddComponent<T>();
            Scene.Set(submenu, "textSelectionOutput", Child<Text>(root.transform, "Selection"));
            Scene.Set(submenu, "arrowNegative", Child<RectTransform>(root.transform, "Left"));
            Scene.Set(submenu, "arrowPositive", Child<RectTransform>(root.transform, "Right"));
            Scene.Set(submenu, "myAnimator", root.AddComponent<Animator>());
        }

        private static void RegisterCharacters()
        {
            GameObject root = Host.NewPrefab("Board/Setup/CharactersSubmenu");
            SetupSubmenuCharacters submenu = root.AddComponent<SetupSubmenuCharacters>();
            // Four regions, named Player0 to Player3, one per possible player. Each gets its own
            // name, bio and difficulty texts, a Frame image as the only graphic to recolor, and
            // particles.
            CharacterSelectInfo[] regions = new CharacterSelectInfo[4];
            for (int i = 0; i < 4; i++)
            {
                regions[i] = Child<CharacterSelectInfo>(root.transform, "Player" + i);
                Scene.Set(regions[i], "nameOutput", Child<Text>(regions[i].transform, "Name"));
                Scene.Set(regions[i], "bioOutput", Child<Text>(regions[i].transform, "Bio"));
                Scene.Set(regions[i], "difficultyOutput", Child<Text>(regions[i].transform, "Difficulty"));
                Scene.Set(regions[i], "toRecolor", new Graphic[] { Child<Image>(regions[i].transform, "Frame") });
                Scene.Set(regions[i], "selectParticles", Child<ParticleSystem>(regions[i].transform, "Particles"));
            }
            Scene.Set(submenu, "playerUIRegions", regions);
            Scene.Set(submenu, "characterDataYamlResource", "Player/characters");
            Scene.Set(submenu, "myAnimator", root.AddComponent<Animator>());
            // Unlike the directional submenus, the characters submenu gets an AnimatorAlerter on
            // the same root object, which is where EndCharactersIntro looks it up with
            // GetComponent.
            Scene.Set(submenu, "animatorAlerter", root.AddComponent<AnimatorAlerter>());
            Scene.Set(submenu, "brochureInteriorContainer", Child<RectTransform>(root.transform, "Brochure").transform);

            GameObject selectableRoot = Host.NewPrefab("Board/Setup/CharacterSelectable");
            CharacterSelectSelectable selectable = selectableRoot.AddComponent<CharacterSelectSelectable>();
            Scene.Set(selectable, "characterModelContainer", Child<RectTransform>(selectableRoot.transform, "Model").transform);
            Scene.Set(selectable, "sfxVoiceSelect", Child<AudioPlayer>(selectableRoot.transform, "Voice"));
            Scene.Set(selectable, "selectParticles", Child<ParticleSystem>(selectableRoot.transform, "Particles"));

            GameObject cursor = Host.NewPrefab("Board/Setup/CharacterSelectCursor");
            cursor.AddComponent<MenuCursor>();
            Child<Image>(cursor.transform, "Hand");
            Child<Text>(cursor.transform, "Label");

            foreach (string name in Characters)
            {
                GameObject model = Host.NewPrefab("Player/" + name + "/ModelObject");
                Child<Projector>(model.transform, "Shadow");
                // The Animator and the PlayerFaceAnimator share the Body object.
                Child<Animator>(model.transform, "Body").gameObject.AddComponent<PlayerFaceAnimator>();
            }
        }

        /// <summary>What the submenu's animation does at the end of its intro.</summary>
        public static void EndCharactersIntro()
        {
            // FindObjectOfType returns null when no characters submenu is in the scene, so calling
            // this too early throws; the setup tests call it only after the player count is
            // confirmed and the characters step has begun.
            Object.FindObjectOfType<SetupSubmenuCharacters>().GetComponent<AnimatorAlerter>().AlertObservers("Intro ended");
        }
    }
}
