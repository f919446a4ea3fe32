using minigame.integrationTest;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace ui.integrationTest
{
    /*
     * Spawns a cursor in the initiallyOverElement and optionally a subcursor to navigate the submenus.
     * This functions as a sort of tooling to skip over the main menu and jump directly into the minigames for testing.
     */
    public class CursorInitializer : MonoBehaviour
    {
        [SerializeField]
        private SelectableBase initiallyOverElement = null;

        [SerializeField]
        private PlayerInputFake playerInput = null;

        [SerializeField, Tooltip("If specified, this is treated as a submenu to initialize once a selection is made.")]
        private MenuCursor subMenuCursor = null;

        [SerializeField, Tooltip("If a subMenuCursor is used, its initiallyOverElement.")]
        private SelectableBase subInitiallyOverElement = null;

        public void Start()
        {
            // Throws rather than returning null when no MenuCursor sits on this object, so a
            // misconfigured test scene fails at Start.
            var menu = this.gameObject.GetComponentOrThrow<MenuCursor>();
            menu.Initialize(playerInput.playerProfile, this.OnSelected, this.initiallyOverElement, true, this.OnCancelled);

            // The submenu starts hidden and is only switched on once the main cursor selects
            // something.
            if (this.subMenuCursor != null)
            {
                this.subMenuCursor.gameObject.SetActive(false);
            }
        }

        private void OnSelected(MenuCursor cursor, SelectableBase selection)
        {
            if (subMenuCursor != null)
            {
                subMenuCursor.gameObject.SetActive(true);
                // The parent cursor is handed in so the submenu has its owner; the empty callbacks
                // mean the submenu's own selections and cancels are ignored here.
                subMenuCursor.Initialize(cursor, (c, s) => { }, subInitiallyOverElement, true, () => { });
                // The parent cursor is hidden after the submenu is initialized, so only the
                // submenu cursor is visible.
                cursor.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Cancelling from the top menu hides this whole object, cursor included.
        /// </summary>
        private void OnCancelled()
        {
            gameObject.SetActive(false);
        }
    }

    /*
     * Takes in an integer menu as well as a collection of selectables that have (x, y) coordinates set on them.
     * When initialized, this will connect the selectables together using those positions,
     *  add a menu cursor driven by the provided playerInput,
     *  and record the selected value whenever such a change is made.
     * Tests that actually use this should include some assert of difference from the initial index and the selection that terminates their testing.
    */
    public class IntegerMenuTester : MonoBehaviour
    {
        [SerializeField]
        private IntegerMenu integerMenu = null;

        [SerializeField]
        private PlayerInputFake playerInput = null;

        [SerializeField]
        private SelectableBase[] selectables = null;

        private bool hasUpdated = false;

        [Tooltip("Exposed so an AssertionComponent can pick up on it.")]
        public int selectedIndex = -1;

        public void Update()
        {
            // Setup runs on the first Update rather than in Start, once, guarded by hasUpdated.
            if (!this.hasUpdated)
            {
                this.integerMenu.Initialize(Select, this.selectables, Vector3.right);
                // The cursor starts at the middle selectable, e.g. index 2 of 5 or index 2 of 4,
                // so a test can move either way from it.
                this.integerMenu.AddCursor(playerInput.playerProfile, this.selectables.Length / 2);
                this.hasUpdated = true;
            }
        }

        private void Select(int selection, int playerIndex)
        {
            // The player index is ignored; only the latest selection is kept for assertions.
            this.selectedIndex = selection;
        }
    }

    /*
     * Recolors a texture over when My Anchor changes.
     * This isn't intended to be a fully featured texture recolorer, it's just here for testing.
     */
    public class RecolorOnAnchorChange : MonoBehaviour, ShiftWithAnchorChange.IHaveCallbackOnAnchorChange
    {
        [SerializeField]
        private Renderer myRenderer = null;

        [SerializeField]
        private Graphic myGraphic = null;

        [SerializeField, Tooltip("These will be iterated through in order, and then the last will be repeated.")]
        private Color[] colorsToChangeTo = null;

        private int currentColorIndex = 0;

        public void OnAnchorChange(float newAnchorX, float newAnchorY)
        {
            if (this.myRenderer != null)
            {
                // colorsToChangeTo must hold at least one color, or indexing throws on the first
                // anchor change.
                this.myRenderer.RecolorMainTexture(colorsToChangeTo[this.currentColorIndex]);
            }

            if (this.myGraphic != null)
            {
                this.myGraphic.color = colorsToChangeTo[this.currentColorIndex];
            }

            // Clamped so the index stops at the last color: with 3 colors the sequence is 0, 1, 2,
            // 2, 2.
            this.currentColorIndex = Math.Min(this.currentColorIndex + 1, this.colorsToChangeTo.Length - 1);
        }
    }

    /*
     * Given a list of selectables in the order they should appear, this will go through and link them according to the rules provided in SelectableBase.
     * */
    public class SelectableGridTest : MonoBehaviour
    {
        [SerializeField]
        private SelectableBase[] selectables = null;

        [SerializeField]
        private MenuCursor menuCursor = null;

        [SerializeField]
        private PlayerInputFake playerInput = null;

        public void Start()
        {
            // Selectables are linked along right and up with a spacing of 5; their order in the
            // array decides their grid placement.
            SelectableBase.NeighborSelectablesInGrid(this.selectables, Vector3.right, Vector3.up, 5.0f);
            // No select or cancel callback is passed, and the cursor starts on the first
            // selectable, so the array must not be empty.
            menuCursor.Initialize(playerInput.playerProfile, null, selectables[0], false, null);
        }
    }

    /* An example implementation of a SelectableBase that recolors a renderer and the cursor on highlight.
     * On select it hides itself and, while its renderer is white and it has neighbors, moves the cursor onto the first neighbor; otherwise it destroys the cursor.
     */
    public class SelectableTest : SelectableBase
    {
        [SerializeField]
        private Renderer rendererToRecolor = null;

        [SerializeField]
        private Color highlightColor = new Color();

        [SerializeField]
        private Color unhighlightColor = new Color();

        [SerializeField]
        private Color cursorColorOnHighlight = new Color();

        [SerializeField, Tooltip("Specify these to add neighbors directly.")]
        private List<SelectableBase.NavigableElement> neighbors = null;

        [SerializeField, Tooltip("Specify these to add neighbors via other Selectables.")]
        private List<SelectableBase> selectableNeighbors = null;

        /* Add our list of Selectables to be our neighbors. */
        public void Awake()
        {
            // Directly listed neighbors take priority; selectableNeighbors are used only when that
            // list is empty.
            if (this.neighbors.Count > 0)
            {
                // This assigns the serialized list itself, so later neighbor changes also change
                // that list.
                this.neighborElements = this.neighbors;
            }
            else if (this.selectableNeighbors.Count > 0)
            {
                foreach (var selectableNeighbor in this.selectableNeighbors)
                {
                    this.AddNeighbor(selectableNeighbor);
                }
            }
        }

        public override void OnHighlight(MenuCursor cursorOverThis)
        {
            this.rendererToRecolor.RecolorMainTexture(this.highlightColor);
            cursorOverThis.GetComponent<Image>().color = this.cursorColorOnHighlight;
        }

        public override void OnUnhighlight(MenuCursor cursorOverThis)
        {
            this.rendererToRecolor.RecolorMainTexture(this.unhighlightColor);
            cursorOverThis.GetComponent<Image>().color = Color.white;
        }

        public override void OnSelect(MenuCursor cursorOverThis, params string[] additionalParams)
        {
            this.gameObject.SetActive(false);

            // A white material means the cursor jumps to the first neighbor; any other color ends
            // the test by destroying the cursor.
            if (this.rendererToRecolor.material.color == Color.white && this.neighborElements.Count > 0)
            {
                // The cursor is moved before this selectable unlinks itself, while
                // neighborElements[0] is still reachable.
                cursorOverThis.ChangeHighlight(this.neighborElements[0].element);
                this.RemoveFromAndLinkNeighbors();
                cursorOverThis.gameObject.SetActive(true);
            }
            else
            {
                Destroy(cursorOverThis);
            }
        }
    }

    public class SelectableTest2 : SelectableBase
    {
        [SerializeField]
        private Renderer rendererToRecolor = null;

        [SerializeField]
        private Color highlightColor = new Color();

        [SerializeField]
        private Color unhighlightColor = new Color();

        [SerializeField]
        private Color cursorColorOnHighlight = new Color();

        [SerializeField, Tooltip("Specify these to add neighbors directly.")]
        private List<SelectableBase.NavigableElement> neighbors = null;

        [SerializeField]
        private bool shouldDisableOnSelect = true;

        /* Add our list of Selectables to be our neighbors. */
        public void Awake()
        {
            // Unlike SelectableTest, there is no fallback to selectable neighbors.
            if (this.neighbors.Count > 0)
            {
                this.neighborElements = this.neighbors;
            }
        }

        public override void OnHighlight(MenuCursor cursorOverThis)
        {
            this.rendererToRecolor.RecolorMainTexture(this.highlightColor);
            cursorOverThis.GetComponent<Image>().color = this.cursorColorOnHighlight;
        }

        public override void OnUnhighlight(MenuCursor cursorOverThis)
        {
            this.rendererToRecolor.RecolorMainTexture(this.unhighlightColor);
            cursorOverThis.GetComponent<Image>().color = Color.white;
        }

        public override void OnSelect(MenuCursor cursorOverThis, params string[] additionalParams)
        {
            if (this.shouldDisableOnSelect)
            {
                this.gameObject.SetActive(false);
            }
        }
    }

    /**
     * Test that verifies the ability to press and hold down on a menu item.
     * OnSelectReleased will fire even if you move the cursor off the Selectable.
    */
    public class SelectableTestWithRelease : SelectableBase
    {
        [SerializeField]
        private Renderer rendererToRecolor = null;

        [SerializeField]
        private Color[] cursorColorsOnHighlight = null;

        private int colorIndex = 0;
        /// <summary>
        /// A negative timer means the selectable is not held; OnSelect sets it to 0 and
        /// OnSelectReleased sets it back to -1.
        /// </summary>
        private float selectedTimer = -1.0f;

        public override void OnHighlight(MenuCursor cursorOverThis)
        {

        }

        public override void OnUnhighlight(MenuCursor cursorOverThis)
        {

        }

        public override void OnSelect(MenuCursor cursorOverThis, params string[] additionalParams)
        {
            cursorOverThis.gameObject.SetActive(true);
            rendererToRecolor.RecolorMainTexture(Color.black);
            this.selectedTimer = 0.0f;
        }

        public override void OnSelectReleased(MenuCursor cursorOverThis)
        {
            this.rendererToRecolor.RecolorMainTexture(Color.white);
            this.selectedTimer = -1.0f;
            this.colorIndex = 0;
        }

        public void Update()
        {
            if (this.selectedTimer < 0)
            {
                return;
            }

            // Uses the game's own time class, not UnityEngine.Time, so pausing follows the game's
            // rules.
            this.selectedTimer += time.Time.deltaTime;

            if (this.selectedTimer > 1.0f)
            {
                // One second is subtracted rather than resetting to 0, so leftover time carries
                // into the next step and each held second makes one color step.
                this.selectedTimer -= 1.0f;
                this.rendererToRecolor.RecolorMainTexture(this.cursorColorsOnHighlight[this.colorIndex]);
                // Clamped to the last color, which keeps showing while the hold continues.
                this.colorIndex = Math.Min(this.colorIndex + 1, this.cursorColorsOnHighlight.Length - 1);
            }
        }
    }

    /*
     * Attaches to a SetupMenuController and simulates the inputs it would receive to follow the flow through easily.
     * This is here mostly to provide an example for how sub tests of this nature might work.
     */
    public class SetupMenuTest : MonoBehaviour
    {
        [SerializeField]
        private mainMenu.SetupMenuController setupMenuController = null;

        [SerializeField, Tooltip("Located in Test/UnitTest.")]
        private string yamlFileName = null;

        [SerializeField]
        private PlayerInputFake[] playerInputs = null;

        private player.PlayerProfile menuPlayer = null;

        public int characters = -1;
        public int numTurns = -1;
        public int players = -1;
        public bool didCancel = false;

        public void Start()
        {
            this.menuPlayer = new player.PlayerProfile(0);
            // The menu player combines the inputs of every fake player that has an input source;
            // those without one are filtered out.
            this.menuPlayer.SetInputSource(
                new input.InputSourceMenuAllHumans(
                    this.playerInputs
                        .Select(pi => (input.IInputSource)pi.playerProfile.inputSource)
                        .Where(f => f != null)
                        .ToArray()),
                    player.PlayerProfile.PlayerType.Human,
                    false
            );

            this.setupMenuController.Initialize(OnComplete, OnCancel, this.menuPlayer);
            this.setupMenuController.StepSetup();
        }

        private void OnComplete(Dictionary<string, int> setupData)
        {
            // The setup result must contain these three keys, or the lookup throws.
            this.characters = setupData["Characters"];
            this.numTurns = setupData["NumTurns"];
            this.players = setupData["Players"];
        }

        private void OnCancel()
        {
            this.didCancel = true;
        }
    }

    /*
     * Sets up a SetupSubmenuDirectional, and notes both the passed back value and the confirm state.
     * */
    public class SetupSubmenuDirectionalTestSetup : MonoBehaviour
    {
        [SerializeField]
        private mainMenu.SetupSubmenuDirectional submenu = null;

        [SerializeField]
        private PlayerInputFake playerInput = null;

        [SerializeField]
        private string settingYamlResourcesPath = null;

        [SerializeField]
        private int expectedResult = -1;

        [SerializeField]
        private Text output = null;

        [SerializeField]
        private Image changeColorOnConfirm = null;

        public int actualResult = -1;
        public bool didCancel = false;

        public void Start()
        {
            // Only one player profile drives this submenu.
            this.submenu.Initialize(settingYamlResourcesPath, DeclareResult, Cancel, new[] { this.playerInput.playerProfile });
            this.submenu.Display();
        }

        private void DeclareResult(int selection)
        {
            this.actualResult = selection;
            this.output.text = selection.ToString();
            this.changeColorOnConfirm.color = Color.green;
        }

        private void Cancel()
        {
            this.didCancel = true;
        }
    }
}
