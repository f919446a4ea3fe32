/*
 * Builds the object tree an OptionsMenuController expects and fills its fields by name, so tests
 * can run the options menu outside its scene. Child creates every object, and Set and Get pass
 * field names as strings to Scene. Tab and Slider wrap the two shapes that repeat. Build makes the
 * remapping panels, the cursor base and the sound, minigame and display controllers, then their
 * tabs. Several fields are read back with Get after being stored, so each Set must run before the
 * Get that reads it.
 */
using System.Collections.Generic;
using audio;
using shared;
using ui;
using ui.mainMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Menus
{
    /// <summary>
    /// The options menu as the main menu scene holds it: five tabs (display, sound, input,
    /// minigame, credits), each over its submenu, the sound sliders, the minigame odds list (with
    /// the slider entry prefab it loads), the display settings, a remapping panel per player and
    /// the cursor template.
    /// </summary>
    public static class OptionsMenuParts
    {
        /// <summary>
        /// Makes a new GameObject carrying a RectTransform and parents it with worldPositionStays
        /// false, so it keeps its local placement under the parent. It returns the added component
        /// of type T. With a null parent the object sits at the scene root.
        /// </summary>
        private static T Child<T>(Transform parent, string name) where T : Component
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Every wiring step in this class comes through here with the field name as a plain
        /// string, so the compiler does not catch a renamed field; the mismatch only shows when a
        /// test runs.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            Scene.Set(target, field, value);
        }

        /// <summary>A tab under its submenu's controller object, showing its submenu while highlighted.</summary>
        private static SelectableSupermenu Tab(Transform parent, string name, SelectableBase initial)
        {
            SelectableSupermenu tab = Child<SelectableSupermenu>(parent, name + "Tab");
            Image background = Child<Image>(tab.transform, "Background");
            Set(tab, "background", background);
            // The submenu container gets its own Background child. The minigame section later
            // reads this same container back from its tab.
            GameObject container = Child<RectTransform>(tab.transform, "Submenu").gameObject;
            Child<Image>(container.transform, "Background");
            Set(tab, "submenuContainer", container);
            // The initial selectable may be null, as it is for the credits tab.
            Set(tab, "submenuInitial", initial);
            return tab;
        }

        private static SetupSlider Slider(Transform parent, string name)
        {
            SetupSlider slider = Child<SetupSlider>(parent, name);
            Set(slider, "labelOutput", Child<Text>(slider.transform, "Label"));
            Set(slider, "valueOutput", Child<Text>(slider.transform, "Value"));
            Set(slider, "sliderOutput", Child<RectTransform>(slider.transform, "Handle"));
            // Both target lists start empty. With no SliderSpeed entries the slider maps position
            // to value one to one, so 0.4 stays 0.4, as OptionsMenuTests checks.
            Set(slider, "ClampTargets", new List<SetupSlider.OddsClamp>());
            Set(slider, "SpeedTargets", new List<SetupSlider.SliderSpeed>());
            // This Select child is what the sound tab finds with GetComponentInChildren, so that
            // tab opens on the master volume.
            Child<SelectableCallback>(slider.transform, "Select");
            return slider;
        }

        public static OptionsMenuController Build(Transform parent)
        {
            OptionsMenuController options = Child<OptionsMenuController>(parent, "Options");
            Transform root = options.transform;

            // One remapping panel per player, indices 0 to 3. They are built first because the
            // input tab at the end reads player 0's selectables.
            OptionsMenuRemappingController[] remaps = new OptionsMenuRemappingController[4];
            for (int p = 0; p < 4; p++)
            {
                remaps[p] = Remapping(root, p);
            }
            Set(options, "remapSubmenusByPlayer", remaps);
            Set(options, "remappingGlobalOutput", Child<Text>(root, "RemapMessage"));
            Set(options, "additionalSubmenuContainer", Child<RectTransform>(root, "Extra"));
            MenuCursor cursor = Child<MenuCursor>(root, "CursorBase");
            cursor.gameObject.AddComponent<Image>();
            Child<Text>(cursor.transform, "Label");
            // The cursor base is stored inactive, unlike every other object built here.
            cursor.gameObject.SetActive(false);
            Set(options, "menuCursorBase", cursor);

            OptionsMenuSoundController sound = Child<OptionsMenuSoundController>(root, "Sound");
            string[] sliders = { "volumeMaster", "volumeSfx", "volumeMusic", "volumeVoice" };
            SetupSlider master = null;
            foreach (string field in sliders)
            {
                SetupSlider slider = Slider(sound.transform, field);
                // master keeps the first slider made, volumeMaster, because ?? only assigns while
                // master is still null.
                master = master ?? slider;
                Set(sound, field, slider);
            }
            AudioPlayer[] samples = new AudioPlayer[3];
            for (int i = 0; i < 3; i++)
            {
                samples[i] = Child<AudioPlayer>(sound.transform, "Sample" + i);
                samples[i].AudioEventPath = "event:/Test/Sample" + i;
            }
            Set(sound, "sampleAudioPlayers", samples);
            Set(options, "soundSubmenuTab", Tab(sound.transform, "Sound", master.GetComponentInChildren<SelectableCallback>()));

            OptionsMenuMinigameController minigames = Child<OptionsMenuMinigameController>(root, "Minigames");
            Mask mask = Child<Mask>(minigames.transform, "Mask");
            Set(minigames, "minigameOddsContent", Child<RectTransform>(mask.transform, "Content"));
            Set(minigames, "scrollDownIfBelowThis", Child<RectTransform>(minigames.transform, "Below"));
            Set(minigames, "scrollUpIfAboveThis", Child<RectTransform>(minigames.transform, "Above"));
            RectTransform duplicate = Child<RectTransform>(minigames.transform, "Duplicates");
            SelectableCallback duplicateSelect = Child<SelectableCallback>(duplicate, "Select");
            Set(minigames, "duplicateCheck", duplicate);
            Set(minigames, "duplicateCheckIcon", Child<RectTransform>(duplicate, "Icon"));
            Set(minigames, "duplicateCheckDescription", Child<Text>(duplicate, "Text"));
            // The duplicate check's Select child becomes the minigame tab's initial selectable,
            // and the tab is also stored as the controller's parentMenu.
            SelectableSupermenu minigameTab = Tab(minigames.transform, "Minigame", duplicateSelect);
            Set(minigames, "parentMenu", minigameTab);
            // submenuContainer is read back from the tab rather than rebuilt, so the controller
            // and the tab share one container object. This Get depends on Tab having already set
            // that field.
            Set(minigames, "submenuContainer", Get<GameObject>(minigameTab, "submenuContainer"));
            Set(options, "minigameSubmenuTab", minigameTab);
            // Registers the entry prefab the odds list loads, sized 200 by 30 and holding a
            // complete slider built by Slider.
            GameObject entry = Host.NewPrefab("Board/Setup/MinigameSliderEntry");
            entry.AddComponent<RectTransform>().sizeDelta = new Vector2(200, 30);
            Slider(entry.transform, "Slider");

            OptionsMenuDisplayController display = Child<OptionsMenuDisplayController>(root, "Display");
            foreach (string field in new[] { "fullscreenCheck", "resolutionSelectable", "customResolutionSelectable", "vsyncSelectable" })
            {
                Set(display, field, Child<SelectableCallback>(display.transform, field));
            }
            foreach (string field in new[] { "currentResolutionOutput", "customResolutionOutput", "vsyncOutput" })
            {
                Set(display, field, Child<Text>(display.transform, field));
            }
            foreach (string field in new[] { "arrowResolutionLeft", "arrowResolutionRight", "arrowCustomLeft", "arrowCustomRight", "arrowVSyncLeft", "arrowVSyncRight" })
            {
                Set(display, field, Child<Image>(display.transform, field));
            }
            Set(display, "fullscreenCheckIcon", Child<RectTransform>(display.transform, "FullscreenIcon"));
            // The language checks and their icons are parallel arrays, so index 0 and index 1 each
            // pair a check with its icon. OptionsMenuTests selects index 1 and then index 0.
            Set(display, "languageChecks", new[] { Child<SelectableCallback>(display.transform, "Language1"), Child<SelectableCallback>(display.transform, "Language2") });
            Set(display, "languageCheckIcons", new[] { Child<RectTransform>(display.transform, "Language1Icon"), Child<RectTransform>(display.transform, "Language2Icon") });
            // The display tab opens on the fullscreen check, read back from the controller after
            // the first loop stored it.
            Set(options, "displaySubmenuTab", Tab(display.transform, "Display", Get<SelectableCallback>(display, "fullscreenCheck")));

            // The input tab sits directly under the options root and opens on player 0's A-button
            // selectable. It is found by casting InputType.Input_ButtonA to an index into the
            // array that Remapping filled in enum order.
            Set(options, "inputSubmenuTab", Tab(root, "Input", Get<SelectableCallback[]>(remaps[0], "inputSelectables")[(int)input.InputType.Input_ButtonA]));
            // Credits has no initial selectable and is marked unselectable on the next line,
            // through a Get of the tab just stored.
            Set(options, "creditsSubmenuTab", Tab(root, "Credits", null));
            Set(Get<SelectableSupermenu>(options, "creditsSubmenuTab"), "isUnselectable", true);
            return options;
        }

        private static T Get<T>(object target, string field)
        {
            return Scene.Get<T>(target, field);
        }

        /// <summary>
        /// Builds one player's panel, named Remap plus the player index, with remap-all and
        /// defaults buttons and a swap button that shows Left and Right images.
        /// </summary>
        private static OptionsMenuRemappingController Remapping(Transform parent, int player)
        {
            OptionsMenuRemappingController remap = Child<OptionsMenuRemappingController>(parent, "Remap" + player);
            Transform root = remap.transform;
            Set(remap, "remapAllButton", Child<SelectableCallback>(root, "RemapAll"));
            Set(remap, "restoreDefaultsButton", Child<SelectableCallback>(root, "Defaults"));
            SelectableCallback swap = Child<SelectableCallback>(root, "Swap");
            Child<RawImage>(swap.transform, "Left");
            Child<RawImage>(swap.transform, "Right");
            Set(remap, "swapWithButton", swap);
            // Makes one selectable per InputType value, from 0 up to but not including
            // Num_InputTypes. Each is named by the enum's ToString and given an Icon child.
            // selectables and icons share indices, so icons[i] belongs to selectables[i].
            int count = (int)input.InputType.Num_InputTypes;
            SelectableCallback[] selectables = new SelectableCallback[count];
            RawImage[] icons = new RawImage[count];
            for (int i = 0; i < count; i++)
            {
                selectables[i] = Child<SelectableCallback>(root, ((input.InputType)i).ToString());
                icons[i] = Child<RawImage>(selectables[i].transform, "Icon");
            }
            Set(remap, "inputSelectables", selectables);
            Set(remap, "inputSelectableIcons", icons);
            Set(remap, "dirAllIcon", Child<RawImage>(root, "DirAll"));
            Set(remap, "instructionsText", Child<TextPlus>(root, "Instructions"));
            Set(remap, "controllerNameText", Child<TextPlus>(root, "ControllerName"));
            return remap;
        }
    }
}
