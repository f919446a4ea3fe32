using shared;
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
    /// <summary>
    /// A short-lived text (a score, a "+1"): it pops out to full size, drifts by its velocity
    /// (slowed by drag), fades out over the second half of its show time, then destroys itself.
    /// Made through the Factory, which takes optional arguments that change its look.
    /// </summary>
    public class TextPopOutThenFade : MonoBehaviour
    {
        /// <summary>
        /// Seconds taken to grow from nothing to full size.
        /// </summary>
        private const float popDuration_c = 0.15f;

        private TextPlus text;
        private Vector3 velocity;
        private float drag;
        private float showTimeSeconds;
        private float lifetime;
        private Vector3 fullScale;
        private Color fullColor;
        private bool shouldFaceCamera;

        public void Update()
        {
            float dt = time.Time.deltaTime;
            lifetime += dt;

            velocity -= velocity * Mathf.Min(drag * dt, 1f);
            transform.localPosition += velocity * dt;
            transform.localScale = fullScale * Mathf.Clamp01(lifetime / popDuration_c);

            float fade = Mathf.InverseLerp(showTimeSeconds * 0.5f, showTimeSeconds, lifetime);
            text.color = new Color(fullColor.r, fullColor.g, fullColor.b, fullColor.a * (1f - fade));

            if (shouldFaceCamera && Camera.main != null)
            {
                transform.rotation = Camera.main.transform.rotation;
            }

            if (lifetime >= showTimeSeconds)
            {
                Destroy(gameObject);
            }
        }

        private void Setup(Vector3 pos, Vector3 velocity, float showTimeSeconds, string text, Factory.ITextPopOutThenFadeArgs[] args)
        {
            this.text = GetComponentInChildren<TextPlus>();
            this.text.text = text;
            this.text.alignment = TextAnchor.MiddleCenter;
            this.velocity = velocity;
            this.showTimeSeconds = showTimeSeconds;
            transform.localPosition = pos;
            fullScale = transform.localScale;

            if (args != null)
            {
                foreach (Factory.ITextPopOutThenFadeArgs arg in args)
                {
                    arg.Apply(this);
                }
            }

            fullColor = this.text.color;
            transform.localScale = Vector3.zero;
        }

        public static class Factory
        {
            /// <summary>
            /// An optional change made to a popup as it is created.
            /// </summary>
            public interface ITextPopOutThenFadeArgs
            {
                void Apply(TextPopOutThenFade popup);
            }

            /// <summary>
            /// A popup in the world (a world-space canvas), at pos local to parent (world space
            /// without a parent).
            /// </summary>
            public static TextPopOutThenFade Create(Transform parent, Vector3 pos, Vector3 velocity, float showTimeSeconds, string text, params ITextPopOutThenFadeArgs[] args)
            {
                GameObject root = new GameObject("TextPopOutThenFade", typeof(RectTransform));
                root.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
                return Build(root, parent, pos, velocity, showTimeSeconds, text, args);
            }

            /// <summary>
            /// A popup inside a UI, at pos (in the parent's units) from the parent's pivot.
            /// </summary>
            public static TextPopOutThenFade CreateUI(RectTransform parent, Vector3 pos, Vector3 velocity, float showTimeSeconds, string text, params ITextPopOutThenFadeArgs[] args)
            {
                GameObject root = new GameObject("TextPopOutThenFadeUI", typeof(RectTransform));
                return Build(root, parent, pos, velocity, showTimeSeconds, text, args);
            }

            /// <summary>
            /// As Create, with the pop sound: the prefab at sfxPrefabPath_c plays as a child of the
            /// popup.
            /// </summary>
            public static TextPopOutThenFade CreateWithSfx(Transform parent, Vector3 pos, Vector3 velocity, float showTimeSeconds, string text, params ITextPopOutThenFadeArgs[] args)
            {
                TextPopOutThenFade popup = Create(parent, pos, velocity, showTimeSeconds, text, args);
                ResourceLoader.Instantiate(sfxPrefabPath_c, true, popup.transform, false);
                return popup;
            }

            public const string sfxPrefabPath_c = "Shared/TextPopOutThenFadeSfx";

            private static TextPopOutThenFade Build(GameObject root, Transform parent, Vector3 pos, Vector3 velocity, float showTimeSeconds, string text, ITextPopOutThenFadeArgs[] args)
            {
                root.transform.SetParent(parent, false);
                GameObject textObject = new GameObject("Text", typeof(RectTransform));
                textObject.transform.SetParent(root.transform, false);
                textObject.AddComponent<TextPlus>();

                TextPopOutThenFade popup = root.AddComponent<TextPopOutThenFade>();
                popup.Setup(pos, velocity, showTimeSeconds, text, args);
                return popup;
            }

            public class ColorText : ITextPopOutThenFadeArgs
            {
                private readonly Color color;

                public ColorText(Color color)
                {
                    this.color = color;
                }

                public void Apply(TextPopOutThenFade popup)
                {
                    popup.text.color = color;
                }
            }

            /// <summary>
            /// Colours a number between two colours by where it lies in [min, max].
            /// </summary>
            public class ColorNumberWithinRange : ITextPopOutThenFadeArgs
            {
                private readonly Color color;

                public ColorNumberWithinRange(float value, float min, float max, Color colorAtMin, Color colorAtMax)
                {
                    color = Color.Lerp(colorAtMin, colorAtMax, Mathf.InverseLerp(min, max, value));
                }

                public void Apply(TextPopOutThenFade popup)
                {
                    popup.text.color = color;
                }
            }

            /// <summary>
            /// Slows the popup: each second it loses about drag times its velocity.
            /// </summary>
            public class ApplyDrag : ITextPopOutThenFadeArgs
            {
                private readonly float drag;

                public ApplyDrag(float drag)
                {
                    this.drag = drag;
                }

                public void Apply(TextPopOutThenFade popup)
                {
                    popup.drag = drag;
                }
            }

            /// <summary>
            /// Scales the popup and its velocity up, for parents measured in UI units rather than
            /// world units.
            /// </summary>
            public class ScaleForRectTransformParent : ITextPopOutThenFadeArgs
            {
                private readonly float scale;

                public ScaleForRectTransformParent(float scale)
                {
                    this.scale = scale;
                }

                public void Apply(TextPopOutThenFade popup)
                {
                    popup.fullScale *= scale;
                    popup.velocity *= scale;
                }
            }

            /// <summary>
            /// Keeps the popup turned the way the main camera looks.
            /// </summary>
            public class ForceFaceCamera : ITextPopOutThenFadeArgs
            {
                public void Apply(TextPopOutThenFade popup)
                {
                    popup.shouldFaceCamera = true;
                }
            }

            /// <summary>
            /// Uses the font of that name under Resources/Font.
            /// </summary>
            public class ChangeFont : ITextPopOutThenFadeArgs
            {
                private readonly string fontName;

                public ChangeFont(string fontName)
                {
                    this.fontName = fontName;
                }

                public void Apply(TextPopOutThenFade popup)
                {
                    popup.text.font = ResourceLoader.Get<Font>("Font/" + fontName, true);
                }
            }

            public class FontSize : ITextPopOutThenFadeArgs
            {
                private readonly int fontSize;

                public FontSize(int fontSize)
                {
                    this.fontSize = fontSize;
                }

                public void Apply(TextPopOutThenFade popup)
                {
                    popup.text.fontSize = fontSize;
                }
            }

            /// <summary>
            /// Puts the popup on the given layer, so a camera that culls by layer can show it above
            /// the default layer.
            /// </summary>
            public class SetLayerDefaultPlusOne : ITextPopOutThenFadeArgs
            {
                private readonly int layer;

                public SetLayerDefaultPlusOne(int layer)
                {
                    this.layer = layer;
                }

                public void Apply(TextPopOutThenFade popup)
                {
                    popup.gameObject.layer = layer;
                    popup.text.gameObject.layer = layer;
                }
            }
        }
    }
}
