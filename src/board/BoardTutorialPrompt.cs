/*
 * Tutorial prompts shown on the board. The base prompt binds a controlling player and suspends
 * pausing through the pause handler while it is displayed, with the audio cycler set to ignore the
 * time scale. On dismissal it can lift that suspension and reports the next prompt's resource path
 * through a callback. The draft prompt shows while its player is drafting. It asks a board AI
 * which monster it would pick, puts that name in the prompt text, and hides the draft menu cursor
 * until the prompt accepts input.
 */
using UnityEngine;
using ui;
using player;
using core;

namespace board {
  public class BoardTutorialPrompt_Base : TutorialPrompt_Base {

    protected Board theBoard;

    [SerializeField]
    protected string nextPromptResourcesPath;

    private bool shouldResumePauseOnEnd;
    protected Callbacks.VoidT<string> onDismiss;
    protected time.PauseHandler pauseHandler;


    public virtual void Initialize(BoardPlayer controllingPlayer, Callbacks.VoidT<string> onDismissSetNextPrompt, time.PauseHandler pauseHandler, bool resumePauseOnEnd) {
      this.controllingPlayer = controllingPlayer.PlayerProfile;
      this.onDismiss = onDismissSetNextPrompt;
      this.myCanvasGroup.alpha = 0;
      this.pauseHandler = pauseHandler;
      this.shouldResumePauseOnEnd = resumePauseOnEnd;
  
      // Wrapping the virtual methods as callbacks means any subclass overrides of DisplayCondition
      // and DismissCondition are the ones checked.
      conditionToDisplay = new Callbacks.Bool(DisplayCondition);
      conditionToDismiss = new Callbacks.Bool(DismissCondition);
      theBoard = FindObjectOfType<Board>();
      hasInitialized = true;
    }


    protected override void OnDisplay() {
      pauseHandler.SuspendPause(true);
      FindObjectOfType<audio.AudioCycleMultiple>().ForceIgnoreTimeScale = true;
    }

    protected override void DestroyNow() {
      if (shouldResumePauseOnEnd) {
        pauseHandler.SuspendPause(false);
      }
      FindObjectOfType<audio.AudioCycleMultiple>().ForceIgnoreTimeScale = false;
      // The next prompt's path is reported before the base class destroys this prompt.
      onDismiss.Invoke(nextPromptResourcesPath);
      base.DestroyNow();
    }
  }

  public class BoardTutorialPrompt_Draft : BoardTutorialPrompt_Base {

    private GameObject draftMonsterContainer;
    private BoardAI findMonsterToRecommend;
    private ui.MenuCursor draftMenuCursor;

    protected override float inputDelayTime {
      get { return 1.2f; }
    }


    public override void Initialize(BoardPlayer controllingPlayer, Callbacks.VoidT<string> onDismissSetNextPrompt, time.PauseHandler pauseHandler, bool resumePauseOnEnd) {

      base.Initialize(controllingPlayer, onDismissSetNextPrompt, pauseHandler, resumePauseOnEnd);
      this.displaySequenceObject.gameObject.AddComponent<shared.objectWith.PlayerIndex>().playerIndex = this.controllingPlayer.PlayerIndex;
      draftMonsterContainer = GameObject.Find("DraftRegion");
      shouldAlwaysShowArrows = true;

      findMonsterToRecommend = new BoardAI(controllingPlayer);

      // The profile's input is swapped to a do-nothing hard AI only while the recommendation is
      // requested, then restored with the Human type.
      input.IInputSource previousInput = controllingPlayer.PlayerProfile.inputSource;
      controllingPlayer.PlayerProfile.SetInputSource(new input.ai.DoNothing(), PlayerProfile.PlayerType.AI_Hard);
      findMonsterToRecommend.PromptForMonsterDraft(theBoard.DraftableMonsterData);
      controllingPlayer.PlayerProfile.SetInputSource(previousInput, PlayerProfile.PlayerType.Human);
    }


    protected override void OnUpdate(float dt) {
      base.OnUpdate(dt);

      if (findMonsterToRecommend != null && isDisplaying) {
        input.ai.State[] output;
        // Five AI updates run each frame, and their output states are discarded.
        for (int i = 0; i < 5; i++)
          findMonsterToRecommend.OnUpdate(dt, out output);

        // A negative index means no pick yet. Once a pick exists, the text is filled and the AI is
        // disposed and set to null, so this block stops running.
        if (findMonsterToRecommend.GetSelectedMonsterIndex() > -1) {
          string monsterName = theBoard.DraftableMonsterData[findMonsterToRecommend.GetSelectedMonsterIndex()].Name;
          // {0} is a newline used twice, {1} is the character name and {2} is the recommended
          // monster.
          this.displaySequenceObject.GetComponentInChildren<ui.TextPlus>().text = string.Format("BoardInstructions_1Text_0{0}{0}{1}, BoardInstructions_1Text_1 {2}.", System.Environment.NewLine, this.controllingPlayer.CharacterName, monsterName);
          findMonsterToRecommend.Dispose();
          findMonsterToRecommend = null;
        }
      }

      // While input is not yet enabled, the draft cursor is found and hidden. Once input is
      // enabled, the cursor is shown again and the reference is cleared.
      if (isDisplaying && draftMenuCursor == null && !this.isInputEnabled) {
        draftMenuCursor = draftMonsterContainer.GetComponentInChildren<ui.MenuCursor>(false);

        if (draftMenuCursor != null) {
          draftMenuCursor.gameObject.SetActive(false);
        }
      } else if (draftMenuCursor != null && this.isInputEnabled) {
        draftMenuCursor.gameObject.SetActive(true);
        draftMenuCursor = null;
      }
    }


    protected override bool DisplayCondition() {
      // The prompt is shown only while the board's drafting player index matches this prompt's
      // player.
      return theBoard.CurrentDraftingPlayer == controllingPlayer.PlayerIndex;
    }
  }

}
