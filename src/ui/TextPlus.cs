/*
 * Extends Unity's Text so that bracketed keys become inline icons drawn by child RawImages.
 * GetOutputText localizes the text, applies gender and plural tags, and turns each remaining key
 * into a transparent quad tag sized to fontSize. UpdateIconsAndVertices scans that result for
 * quads, records four vertices per match and gives each match its own pooled RawImage with a
 * loaded texture. OnPopulateMesh meshes the processed text, reads each quad's vertex position and
 * moves the matching image there. When doesContainInput is set, a messenger message forces the
 * same refresh.
 */
using core;
using player;
using shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using RegexOptions = System.Text.RegularExpressions.RegexOptions;
using Text = UnityEngine.UI.Text;

namespace ui
{
    // A Text that can display images inline with its text.
    public class TextPlus : Text, IReceiveMessages
    {
        #region Members
        /// <summary>
        /// Added to every icon position computed in GetVertexActualPositions.
        /// </summary>
        [SerializeField]
        public Vector2 imageOffset = Vector2.zero;
        /// <summary>
        /// Index i serves the i-th quad match; the pool grows on demand and is destroyed in
        /// OnDestroy.
        /// </summary>
        readonly List<RawImage> insertedImagePool = new List<RawImage>();
        /// <summary>
        /// One entry per quad match in actualOutputText; GetVertexActualPositions clears it after
        /// reading.
        /// </summary>
        readonly List<ShiftedTextVertices> imageReplacedTextVertices = new List<ShiftedTextVertices>();

        string actualOutputText;
        List<Vector2> iconActualPositions = new List<Vector2>();
        /// <summary>
        /// Null leaves gender tags in the text; the IsMasculine getter reports false in that case.
        /// </summary>
        bool? isMasculine = null;

        public const string genderSignifierTag_c = "[[|M/F|]]";
        public const string pluralSignifierTag_c = "[[|/S|]]";
        /// <summary>
        /// Matches the quads GetOutputText writes: for "&lt;quad color=#00000000 size=24
        /// ABUTTONICON/&gt;", group 1 is "24" and group 2 is "ABUTTONICON".
        /// </summary>
        static readonly Regex nonVisibleTagRegex_s = new Regex(@"\<quad color=#00000000 size=(\d*\.?\d+%?) (.+?)\s*/\>", RegexOptions.Singleline);
        #region Inspector
        [SerializeField, Tooltip("If icons to use are known in advance, include them here, and surround key text with \"[[ ]]\" in the Text field.")]
        IconName[] inspectorIconList;
        [SerializeField, Tooltip("If true, if controllers are unplugged/plugged in, this will immediately update child icons to suit.")]
        bool doesContainInput;
        #endregion
        /// <summary>
        /// Keys that are rewritten to a per-player input-config resource name before loading.
        /// </summary>
        static readonly List<string> playerInputTags_c = new List<string>
        {
            "ABUTTONICON", "BBUTTONICON", "DIRECTIONICON", "PAUSEICON", "LEFTICON", "RIGHTICON", "UPICON", "DOWNICON",
        };
        #endregion
        #region Properties
        // Selects whether the masculine or feminine form of gendered text is displayed.
        public bool IsMasculine { get { return isMasculine.HasValue ? isMasculine.Value : false; } set { isMasculine = value; } }
        #endregion
        #region Unity
        protected override void Start()
        {
            base.Start();

            // Registration here is paired with Unregister in OnDestroy, both gated on the same
            // flag.
            if (doesContainInput)
                Game.Instance.Messenger.Register(this);
        }
        #endregion
        #region UI.Text
        public void GiveMessage(string msg) 
        {
            if (msg.Equals("InputOutput force refresh"))
            {
                SetVerticesDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            string textHolder = m_Text;
            // Swapping m_Text makes the base class mesh the processed text while text keeps
            // returning the authored string.
            m_Text = actualOutputText;

            base.OnPopulateMesh(toFill);
            
            m_Text = textHolder;
            // The vertex list was cleared by the previous GetVertexActualPositions call, so it is
            // rebuilt before positions are read.
            UpdateIconsAndVertices();
            iconActualPositions = GetVertexActualPositions(toFill, imageReplacedTextVertices, insertedImagePool, imageOffset);

            UpdateIconPositions();
        }

        public override void SetVerticesDirty()
        {
            base.SetVerticesDirty();

            // Rebuilding here also creates any new pool images, so they exist before the next mesh
            // pass.
            UpdateIconsAndVertices();
            UpdateIconPoolVisibility();
        }
        #endregion
        #region Methods
        protected void UpdateIconsAndVertices()
        {
            // Destroyed images are dropped; an empty pool adopts existing child RawImages.
            insertedImagePool.RemoveAll(image => image == null);
            if (insertedImagePool.Count == 0)
            {
                GetComponentsInChildren<RawImage>(insertedImagePool);
            }

            actualOutputText = GetOutputText();
            imageReplacedTextVertices.Clear();
            MatchCollection matches = nonVisibleTagRegex_s.Matches(actualOutputText);
            foreach (Match match in matches)
            {
                // This treats each character as four vertices: a quad starting at index 5 covers
                // vertices 20 to 23.
                int vertexStartIndex = match.Index * 4;
                int vertexEndIndex = vertexStartIndex + 3;
                ShiftedTextVertices newShiftedVertices = new ShiftedTextVertices(vertexStartIndex, vertexEndIndex);
                imageReplacedTextVertices.Add(newShiftedVertices);
                // One image per match is needed, so a new RawImage is created under this rect, on
                // the same layer, whenever matches outnumber pooled images.
                if (imageReplacedTextVertices.Count > insertedImagePool.Count)
                {
                    GameObject rawObj = DefaultControls.CreateRawImage(new DefaultControls.Resources());
                    rawObj.layer = gameObject.layer;

                    RectTransform rt = rawObj.transform as RectTransform;
                    if (rt != null)
                        rt.SetParent(rectTransform, false);

                    insertedImagePool.Add(rawObj.GetComponent<RawImage>());
                }

                string format = match.Groups[2].Value;
                RawImage iconComponent = insertedImagePool[imageReplacedTextVertices.Count - 1];
                // The texture is reloaded only when it is missing or its name differs from the
                // key.
                if (iconComponent.texture == null || iconComponent.texture.name != format)
                {
                    if (playerInputTags_c.Contains(format))
                    {
                        IHavePlayerIndex iconOwner = gameObject.GetComponentInParentOrSiblings<IHavePlayerIndex>(1);
                        if (iconOwner != null)
                        {
                            // With playerIndex 0, "ABUTTONICON" loses its last four characters and
                            // becomes "INPUTCONFIG_P1_ABUTTON".
                            format = string.Format("{0}{1}_{2}", "INPUTCONFIG_P", iconOwner.playerIndex + 1, format.Remove(format.Length - 4));
                        }
                    }

                    Texture2D loadedTexture;
                    // Quotes are stripped before the resource lookup; on failure, the first
                    // inspector entry whose keyText equals the key supplies the sprite.
                    if (ResourceLoader.TryGet(format.Replace("\"", String.Empty), true, out loadedTexture))
                    {
                        iconComponent.texture = loadedTexture;
                        iconComponent.enabled = true;
                    }
                    else if (inspectorIconList != null && inspectorIconList.Length > 0)
                    {
                        foreach (IconName icon in inspectorIconList)
                        {
                            if (icon.keyText.Equals(format))
                            {
                                iconComponent.texture = icon.sprite.texture;
                                iconComponent.enabled = true;
                                break;
                            }
                        }
                    }
                }
                // The size group sets both width and height, giving square icons.
                int iconSize = int.Parse(match.Groups[1].Value);
                iconComponent.rectTransform.sizeDelta = new Vector2(iconSize, iconSize);
            }
        }

        void UpdateIconPositions()
        {
            for (int p = 0; p < insertedImagePool.Count; ++p)
            {
                if (p < iconActualPositions.Count)
                {
                    Vector2 dimChange = new Vector2(rectTransform.rect.width, rectTransform.rect.height);
                    // Mesh positions are relative to the pivot, while the child images sit
                    // relative to the rect's center. With pivot (0,1) on a 200x50 rect this adds
                    // (-100, 25), so the vertex (10,-5) becomes (-90, 20).
                    Vector2 includePivot = (rectTransform.pivot - Vector2.one * 0.5f).MultiplyBy(dimChange);
                    insertedImagePool[p].rectTransform.anchoredPosition = iconActualPositions[p] + includePivot;
                }
            }
        }

        void UpdateIconPoolVisibility()
        {
            for (int p = 0; p < insertedImagePool.Count; ++p)
            {
                // Images beyond the current match count are hidden, not destroyed, so they can be
                // reused.
                insertedImagePool[p].enabled = (p < imageReplacedTextVertices.Count);
            }
        }

        // Since our images are rendered outside of the UI.Text component and VertexHelper system, have to figure out where this component would put them.
        static List<Vector2> GetVertexActualPositions(VertexHelper toFill, List<ShiftedTextVertices> imageShiftedTextVertices, List<RawImage> correspondingImages, Vector2 imageOffset)
        {
            List<Vector2> output = new List<Vector2>();
            UIVertex imageCenterVertex = new UIVertex();
            for (int i = 0; i < imageShiftedTextVertices.Count; ++i)
            {
                // The vertex at vertexEndIndex plus half the icon size gives the image's center:
                // vertex (40,-10) with a 24x24 icon and zero offset yields (52, 2).
                int imageBeginVertexIndex = imageShiftedTextVertices[i].vertexEndIndex;
                RectTransform iconRT = correspondingImages[i].rectTransform;
                Vector2 imageDims = iconRT.sizeDelta;
                toFill.PopulateUIVertex(ref imageCenterVertex, imageBeginVertexIndex);
                output.Add(new Vector2(imageCenterVertex.position.x + imageDims.x / 2.0f, 
                                       imageCenterVertex.position.y + imageDims.y / 2.0f) + imageOffset);
            }
            // Clears the caller's list in place as well as returning positions.
            imageShiftedTextVertices.Clear();
            return output;
        }

        protected string GetOutputText()
        {
            //first, if the text is purely a number display that number.
            double text_number;
            // Empty and purely numeric text is returned as-is, skipping localization and all tag
            // handling.
            if (string.IsNullOrEmpty(text) || double.TryParse(text, out text_number))
                return text;

            string outputText = TextByLanguage.Get(text);
            if (inspectorIconList != null && inspectorIconList.Length > 0)
            {
                foreach (IconName icon in inspectorIconList)
                {
                    if (icon.keyText != null && icon.keyText != string.Empty)
                    {
                        string iconConstant = string.Format("[[{0}]]", icon.keyText);

                        // Inspector keys become quads sized to fontSize, so the icon occupies a
                        // glyph-sized gap.
                        outputText = outputText.Replace(iconConstant, string.Format("<quad color=#00000000 size={0} {1}/>", fontSize, icon.keyText));
                    }
                }
            }
            //If the text contains the special masculine/feminine condition, remove the appropriate text.
            if (outputText.Length > 0 && outputText[0] == 172 && isMasculine.HasValue)
            {
                outputText = outputText.Remove(0, 1);
                int genderSepIndex = outputText.IndexOf(genderSignifierTag_c);

                if (isMasculine.Value)
                {
                    outputText = outputText.Substring(0, genderSepIndex);
                }
                else
                {
                    outputText = outputText.Substring(genderSepIndex + genderSignifierTag_c.Length);
                }
            }

            Regex findBracketedText = new Regex(@"\[\[(.+?)\]\]");
            // Each match is searched for in the current text, starting after the previous edit.
            int searchStart = 0;
            // Text is edited inside the loop, so each search restarts from searchStart in the
            // updated string rather than reusing stale match indices.
            for (Match match = findBracketedText.Match(outputText); match.Success; match = findBracketedText.Match(outputText, searchStart))
            {
                if (match.Value.Equals(genderSignifierTag_c) && isMasculine.HasValue)
                {
                    if (isMasculine.Value)
                    {
                        outputText = outputText.Substring(0, match.Index);
                        searchStart = outputText.Length;
                    }
                    else
                    {
                        // Dropping the prefix shifts every later character, so searching restarts
                        // at 0.
                        outputText = outputText.Substring(match.Index + genderSignifierTag_c.Length);
                        searchStart = 0;
                    }
                    continue;
                }
                if (match.Value.Equals(pluralSignifierTag_c))
                {
                    // "1 apple[[|/S|]]s" is cut to "1 apple", while "3 apple[[|/S|]]s" only loses
                    // the tag and becomes "3 apples".
                    if (outputText.StartsWith("1 "))
                    {
                        outputText = outputText.Substring(0, match.Index);
                        searchStart = outputText.Length;
                    }
                    else
                    {
                        outputText = outputText.Remove(match.Index, match.Length);
                        searchStart = match.Index;
                    }
                    continue;
                }
                string imgAsset = match.Groups[1].Value;
                string quadText = string.Format("<quad color=#00000000 size={0} {1}/>", fontSize, imgAsset);
                // Replace swaps every occurrence of this key; the search then resumes just past
                // the inserted quad so the quad text is not rescanned.
                outputText = outputText.Replace(match.Value, quadText);
                searchStart = match.Index + quadText.Length;
            }
            return outputText;
        }
        #endregion

        /// <summary>
        /// Pooled images live on their own child objects, so they are destroyed explicitly along
        /// with this component.
        /// </summary>
        protected override void OnDestroy()
        {
            for (int i = 0; i < insertedImagePool.Count; ++i)
            {
                if (insertedImagePool[i] == null)
                    continue;

                Destroy(insertedImagePool[i].gameObject);
            }
            if (doesContainInput)
                Game.Instance.Messenger.Unregister(this);

            base.OnDestroy();
        }

        #region Types
        /// <summary>
        /// The four-vertex range of one quad character; only vertexEndIndex is read when placing
        /// icons.
        /// </summary>
        struct ShiftedTextVertices
        {
            public int vertexStartIndex;
            public int vertexEndIndex;
            public ShiftedTextVertices(int vertexStartIndex, int vertexEndIndex)
            {
                this.vertexStartIndex = vertexStartIndex;
                this.vertexEndIndex = vertexEndIndex;
            }
        }

        /// <summary>
        /// Maps a key written as [[keyText]] in the text to a sprite, used when resource loading
        /// finds nothing.
        /// </summary>
        [Serializable]
        public struct IconName
        {
            public string keyText;
            public Sprite sprite;
        }
        #endregion
    }
}
