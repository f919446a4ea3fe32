/*
 * Plays a minigame's instruction video on a UI image and lays timed popups, either button icons or
 * text, over it. Initialize sets the text, loads YAML info for the video's dimensions and popups,
 * loads the video (optionally per language), resizes the rect to the video's aspect ratio and
 * builds a hidden object for each timed list of popup windows. Update starts the video on its
 * first call after Initialize, then counts unpaused time, restarts the video shortly before its
 * end, and shows or hides each popup by whether that time falls in one of its windows.
 * InstructionGifContainer only holds an ordered array of these displayers for other code to reach.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

using core;
using shared;
using ui;

namespace minigame
{
    public class InstructionGifContainer : MonoBehaviour
    {
        [Tooltip("Specify in order. Public for access from instructions displayer.")]
        public InstructionsGifDisplayer[] gifDisplayers;
    }

    public class InstructionsGifDisplayer : MonoBehaviour
    {
        /// <summary>
        /// Seconds before the video's end at which Update restarts it, e.g. a 5 s video restarts
        /// once the counter reaches 4.8 s.
        /// </summary>
        const float videoLoopBuffer_c = 0.2f;

        [SerializeField]
        [Tooltip("Actual output of the GIF video.")]
        RawImage gifOutput;
        /// <summary>
        /// Set by Initialize with looping off; Update loops it by hand so the popup clock can reset
        /// at the same moment.
        /// </summary>
        MovieTexture gifVideo;
        /// <summary>
        /// False until the first Update after Initialize, which starts playback and returns without
        /// touching the popups.
        /// </summary>
        bool hasGifStarted;

        [SerializeField]
        [Tooltip("Prefab for the button icons that will popup to illustrate how to play.")]
        GameObject popupDisplayObjectPrefab;

        [SerializeField]
        [Tooltip("Should use absolute size so that it can be sized to fit the video.")]
        RectTransform myRectTransform;

        [SerializeField]
        [Tooltip("Text output of the instructions along with this GIF.")]
        Text instructionsText;


        /// <summary>
        /// Null until Initialize; Update does nothing while it is null, and DoesUseAButton and
        /// DoesUseBButton need it set.
        /// </summary>
        InstructionsInfo instructionsInfo;

        /// <summary>
        /// Gets one entry for each popup, plus one more for each popup that has up frames.
        /// </summary>
        List<ButtonPopupInstance> loadedPopups = new List<ButtonPopupInstance>();
        /// <summary>
        /// Seconds of unpaused time since the last start or restart; every popup window is compared
        /// against it.
        /// </summary>
        float timeSinceVideoStart;

        #region YamlInfoContainers

        /// <summary>
        /// Filled from the YAML resource; Dimensions gives the video's width and height for the
        /// aspect ratio.
        /// </summary>
        public class InstructionsInfo
        {
            public core.yaml.Vector3 Dimensions { get; private set; }

            public List<ButtonPopup> ButtonPopups { get; private set; }
        }

        public class ButtonPopup
        {
            public string DisplayedIconResourcePath { get; private set; }
            public List<DisplayFrames> FramesToDisplayOn { get; private set; }
            /// <summary>
            /// When non-empty, a second object built from the icon path plus _UP is shown during
            /// these windows.
            /// </summary>
            public List<DisplayFrames> FramesToBeUpOn { get; private set; }

            public float NormalizedPositionX { get; private set; }
            public float NormalizedPositionY { get; private set; }

            /// <summary>
            /// Zero keeps the prefab's scale; any other value scales the icon or text uniformly.
            /// </summary>
            public float Scale { get; private set; }
        }

        /// <summary>
        /// A window that starts at Time and lasts Duration seconds, with both ends included.
        /// </summary>
        public class DisplayFrames
        {
            public float Time { get; set; }
            public float Duration { get; set; }
        }

        class ButtonPopupInstance
        {
            public GameObject currentObject;
            public List<DisplayFrames> displayFrames;

            public ButtonPopupInstance(GameObject correspondingObject, List<DisplayFrames> displayFrames)
            {
                this.currentObject = correspondingObject;
                this.displayFrames = displayFrames;
            }

            /// <summary>
            /// Shows the object if currentTime lies in any window, e.g. Time 1 and Duration 0.5
            /// show it from 1.0 s to 1.5 s, and hides it otherwise; an empty list keeps it hidden.
            /// </summary>
            public void SetVisibility(float currentTime)
            {
                for (int i = 0; i < displayFrames.Count; i++)
                {
                    if ((currentTime >= displayFrames[i].Time) && (currentTime <= displayFrames[i].Time + displayFrames[i].Duration))
                    {
                        currentObject.SetActive(true);
                        return;
                    }
                }
                currentObject.SetActive(false);
            }
        }

        #endregion

        #region Public bitch

        /// <summary>
        /// True if any popup's path contains ABUTTON; prefixed text paths are searched too, since
        /// the whole string is checked.
        /// </summary>
        public bool DoesUseAButton()
        {
            for (int i = 0; i < instructionsInfo.ButtonPopups.Count; i++)
            {
                if (instructionsInfo.ButtonPopups[i].DisplayedIconResourcePath.Contains("ABUTTON"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool DoesUseBButton()
        {
            for (int i = 0; i < instructionsInfo.ButtonPopups.Count; i++)
            {
                if (instructionsInfo.ButtonPopups[i].DisplayedIconResourcePath.Contains("BBUTTON"))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Expects the directory to hold an Instructions YAML resource and an InstructionsVideo
        /// resource, the video name suffixed with the current language when useLanguage is set.
        /// </summary>
        public void Initialize(string instructionImageDirectoryResourcesPath, string instructionsText, bool useLanguage)
        {
            this.instructionsText.text = instructionsText;

            string instructionsPath = Path.Combine(instructionImageDirectoryResourcesPath, "Instructions");
            instructionsInfo = YamlHandler.LoadYamlResource<InstructionsInfo>(instructionsPath);

            string videoPath = Path.Combine(instructionImageDirectoryResourcesPath, "InstructionsVideo" + (useLanguage ? TextByLanguage.CurrentLanguage : string.Empty));
            gifVideo = ResourceLoader.Get<MovieTexture>(videoPath, true);
            gifOutput.texture = gifVideo;
            // Looping is off because Update restarts the video itself, keeping timeSinceVideoStart
            // matched to playback.
            gifVideo.loop = false;

            // It is expected that the dimensions are given with absolute y.
            float correctY = myRectTransform.sizeDelta.y;
            // Width follows the current height, e.g. a rect 300 high with dimensions 640 by 480
            // becomes 400 wide.
            float aspectRatio = instructionsInfo.Dimensions.X / instructionsInfo.Dimensions.Y;

            myRectTransform.sizeDelta = new Vector2(correctY * aspectRatio, correctY);


            #region De el buttonistas
            for (int i = 0; i < instructionsInfo.ButtonPopups.Count; i++)
            {
                ButtonPopup popup = instructionsInfo.ButtonPopups[i];

                GameObject instantiatedPopupDisplay = CreatePopupImage(popup, popup.DisplayedIconResourcePath);
                // Stays hidden until Update finds the clock inside one of its windows.
                instantiatedPopupDisplay.SetActive(false);

                ButtonPopupInstance aButtonInstance = new ButtonPopupInstance(instantiatedPopupDisplay, popup.FramesToDisplayOn);
                loadedPopups.Add(aButtonInstance);

                // Here we handle the ButtonPopup.FramesToBeUpOn, which involves an *entirely different sprite* with the same properties
                if (popup.FramesToBeUpOn != null && popup.FramesToBeUpOn.Count > 0)
                {
                    GameObject instantiatedPopupDisplay_Up = CreatePopupImage(popup, popup.DisplayedIconResourcePath + "_UP");
                    instantiatedPopupDisplay_Up.SetActive(false);

                    ButtonPopupInstance aButtonInstance_Up = new ButtonPopupInstance(instantiatedPopupDisplay_Up, popup.FramesToBeUpOn);
                    loadedPopups.Add(aButtonInstance_Up);
                }
            }
            #endregion
        }

        #endregion

        #region buttonsss

        /// <summary>
        /// Path prefixes choose the object: TEXT:, DARKTEXT: and BITTEXT: build a text popup from
        /// the rest of the string, the latter two with a fixed dark colour or the PressStart2P
        /// font, and LOOT: builds combined adjective and noun text; any other path clones the icon
        /// prefab.
        /// </summary>
        GameObject CreatePopupImage(ButtonPopup popup, string iconResourcePathToUse)
        {
            if (iconResourcePathToUse.StartsWith("TEXT:"))
            {
                return CreateTextObjectInstead(popup, "Minigame/Shared/PopupText", iconResourcePathToUse.Substring("TEXT:".Length));
            }

            if (iconResourcePathToUse.StartsWith("LOOT:"))
            {
                return CreateTextObjectInstead_AdjNoun(popup, iconResourcePathToUse.Substring("LOOT:".Length));
            }

            if (iconResourcePathToUse.StartsWith("DARKTEXT:"))
            {
                GameObject darkTextObject = CreateTextObjectInstead(popup, "Minigame/Shared/PopupText", iconResourcePathToUse.Substring("DARKTEXT:".Length));
                darkTextObject.GetComponent<Text>().color = new Color(0.3f, 0f, 0f, 1f);
                return darkTextObject;
            }

            if (iconResourcePathToUse.StartsWith("BITTEXT:"))
            {
                GameObject bitTextObject = CreateTextObjectInstead(popup, "Minigame/Shared/PopupText", iconResourcePathToUse.Substring("BITTEXT:".Length));
                bitTextObject.GetComponent<Text>().font = ResourceLoader.Get<Font>("Font/PressStart2P", false);
                return bitTextObject;
            }

            // Setting both anchors to the normalized point with zero offset places the popup at
            // that fraction of this rect.
            GameObject instantiatedPopupDisplay = ResourceLoader.Clone(popupDisplayObjectPrefab, this.transform, false);
            RectTransform popupRectTransform = instantiatedPopupDisplay.GetComponent<RectTransform>();
            Vector2 relativePosition = new Vector2(popup.NormalizedPositionX, popup.NormalizedPositionY);
            popupRectTransform.anchorMin = relativePosition;
            popupRectTransform.anchorMax = relativePosition;

            popupRectTransform.anchoredPosition = Vector2.zero;

            InputOutput inputOutput = popupRectTransform.gameObject.GetComponentInChildren<InputOutput>();
            inputOutput.Display(iconResourcePathToUse);



            RawImage spriteOutput = popupRectTransform.gameObject.GetComponentInChildren<RawImage>();
            if (popup.Scale != 0)
            {
                spriteOutput.transform.localScale = new Vector3(popup.Scale, popup.Scale, popup.Scale);
            }
            // Shrinks the prefab size on one side to keep the texture's aspect: a 200 by 100
            // texture, ratio 2, keeps the width and halves the height; a 100 by 200 texture, ratio
            // 0.5, halves the width and keeps the height.
            float aspectRatio_A = (float)spriteOutput.texture.width / spriteOutput.texture.height;
            popupRectTransform.sizeDelta = new Vector2((aspectRatio_A > 1 ? 1 : aspectRatio_A) * popupRectTransform.sizeDelta.x, (aspectRatio_A < 1 ? 1 : 1 / aspectRatio_A) * popupRectTransform.sizeDelta.y);

            return instantiatedPopupDisplay;
        }

        /// <summary>
        /// Places the text popup like an icon popup, but Scale applies to the child Text rather
        /// than to the root.
        /// </summary>
        GameObject CreateTextObjectInstead(ButtonPopup popup, string popupResourcesPath, string textToDisplay)
        {
            GameObject popupResourceObject = ResourceLoader.Instantiate(popupResourcesPath, true, this.transform);

            RectTransform popupRectTransform = popupResourceObject.GetComponent<RectTransform>();
            Vector2 relativePosition = new Vector2(popup.NormalizedPositionX, popup.NormalizedPositionY);
            popupRectTransform.anchorMin = relativePosition;
            popupRectTransform.anchorMax = relativePosition;
            popupRectTransform.anchoredPosition = Vector2.zero;


            Text textInAssociatedObject = popupResourceObject.GetComponentInChildren<Text>();
            textInAssociatedObject.text = textToDisplay;
            if (popup.Scale != 0)
            {
                textInAssociatedObject.transform.localScale = new Vector3(popup.Scale, popup.Scale, popup.Scale);
            }

            return popupResourceObject;
        }
        /// <summary>
        /// Expects at least two space-separated words, adjective first then noun, so "Big Sword"
        /// passes Sword and Big; fewer words throw at stuff[1], and any words after the second are
        /// ignored.
        /// </summary>
        GameObject CreateTextObjectInstead_AdjNoun(ButtonPopup popup, string textToDisplay)
        {
            string[] stuff = textToDisplay.Split(' ');
            string combinedTogether = TextByLanguage.CombineNounAndAdjective(stuff[1], stuff[0]);

            return CreateTextObjectInstead(popup, "Minigame/Lootenanny/Instructions/PopupText", combinedTogether);
        }

        #endregion

        #region Update 

        /// <summary>
        /// The first call after Initialize only starts playback and zeroes the clock, so popups
        /// first update on the next call.
        /// </summary>
        public void Update()
        {

            if (this.instructionsInfo == null)
            {
                return;
            }

            if (!hasGifStarted)
            {
                gifVideo.Play();
                timeSinceVideoStart = 0;
                hasGifStarted = true;
                return;
            }
            else
            {
                // Unpaused delta time keeps the clock running while the game is paused.
                timeSinceVideoStart += time.Time.deltaTimeNoPause;
                // Stop then Play rewinds the video to its start, and the popup clock resets at the
                // same moment.
                if (timeSinceVideoStart >= gifVideo.duration - videoLoopBuffer_c)
                {
                    timeSinceVideoStart = 0;
                    gifVideo.Stop();
                    gifVideo.Play();
                }
            }

            for (int i = 0; i < loadedPopups.Count; i++)
            {
                loadedPopups[i].SetVisibility(timeSinceVideoStart);
            }
        }

        #endregion

        /// <summary>
        /// Stops playback when the object is destroyed; Initialize must have set gifVideo before
        /// this.
        /// </summary>
        public void OnDestroy()
        {
            gifVideo.Stop();
        }
    }
}
