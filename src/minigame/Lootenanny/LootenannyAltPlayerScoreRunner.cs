/*
 * Runs the animated scoring readout for one player's finished burger, one coroutine stage handing
 * off to the next. RunSequence lists card names and values, then starts a SumScores step per card.
 * Sauces multiply into their neighbour, patty and cheese values add into a combined score, and
 * toppings add into a combined percent that is applied to the score once. The first step to finish
 * that work starts the water stage: each card's cost slides into the player's water value. The
 * bonus stage then shows the bonus rows, folds them into the score and hands the total to the
 * player. The combined texts, hasCombined and firstPlayerIndexToFinish are shared by all stages
 * and reset at the end so the runner can be used again.
 */
using audio;
using core;
using minigame;
using shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ui;

namespace minigame.Lootenanny {
  public class LootenannyAltPlayerScoreRunner : MonoBehaviour {
    [SerializeField] private LootenannyAltPlayer myPlayer = null;
    [SerializeField] private CanvasGroup overallCanvasGroup = null;
    [SerializeField, Tooltip("Each row should have a left and right element, and they will be used for different things depending on the stage of the sequence. No bounds checks.")] private RectTransform[] leftElements = null;
    [SerializeField, Tooltip("Each row should have a left and right element, and they will be used for different things depending on the stage of the sequence. No bounds checks.")] private RectTransform[] rightElements = null;
    [SerializeField, Tooltip("Below the other rows, here will be placed the elements showing combined scores.")] private RectTransform combinedElement = null;
    [SerializeField, Tooltip("This player's water output.")] private Text playerWaterValue = null;
    [SerializeField, Tooltip("This material will be used on water cost text so it renders in front of things.")] private Material waterTextMaterial = null;
    [SerializeField] private AudioPlayer sfxBloop = null;
    [SerializeField] private AudioPlayer sfxClick = null;
    [SerializeField] private AudioPlayer sfxWoosh = null;
    [SerializeField] private AudioPlayer sfxPowerUp = null;
    [SerializeField] private AudioPlayer sfxDisplayBonus = null;
    [SerializeField] private AudioPlayer sfxChaching = null;

    /// <summary>
    /// Stops the pending waits and lerps so no later callback runs against this runner once it is
    /// destroyed.
    /// </summary>
    public void OnDestroy() {
      StopAllCoroutines();
    }

    /// <summary>
    /// Running totals below the rows; card is null and value holds the sum that
    /// SlamDownScoreElement adds into.
    /// </summary>
    private TextAndItsCard combinedScore;
    private TextAndItsCard combinedPercent;
    /// <summary>
    /// Set by the first SumScores step to get past its slam, so the percent merge and the water
    /// stage start only once per sequence.
    /// </summary>
    private bool hasCombined;
    /// <summary>
    /// X offset of the percent text from the score text, also the distance a topping slides right
    /// before slamming into it.
    /// </summary>
    private const float percentMultiplierOffset_c = 50f;
    private int firstPlayerIndexToFinish;

    /// <summary>
    /// RunSequence first yields on the canvas fade, so the index is stored before any stage that
    /// reads it runs.
    /// </summary>
    public void DoScoringSequence(List<LootenannyAltCard> cardsInBurger, int firstPlayerIndexToFinish) {
      StartCoroutine(RunSequence(cardsInBurger));
      this.firstPlayerIndexToFinish = firstPlayerIndexToFinish;
    }

    private IEnumerator RunSequence(List<LootenannyAltCard> cardsInBurger) {
      // Set up per-step text display.

      yield return StartCoroutine(Coroutines.LerpCanvasAlpha(overallCanvasGroup, 1f, true, 0.6f));
      // Row is reversed, so with three cards card 0 lands in leftElements[2], the bottom row.
      for(int i = 0; i < cardsInBurger.Count; i++) {
        int row = cardsInBurger.Count - 1 - i; // Left display starts at bottom.
        GameObject obj = ResourceLoader.Instantiate("Minigame/Lootenanny_alt/ScorerTextElement", true, leftElements[row]);
        TextPlus text = obj.GetComponent<TextPlus>();
        text.text = cardsInBurger[i].MyData.ShortName;
      }
      yield return new WaitForSeconds(1.2f);
      List<TextAndItsCard> effectTexts = new List<TextAndItsCard>();
      // Computed from the whole burger, so every card's step waits the same sauce and topping
      // delays and the steps stay in step with each other.
      List<string> effectTypes = cardsInBurger.Select(card => card.MyData.EffectMethodName).ToList();
      bool hasNonBun = false;
      for(int i = 0; i < cardsInBurger.Count; i++) {
        LootenannyAltCard card = cardsInBurger[i];
        int row = cardsInBurger.Count - 1 - i; // Right display starts at bottom.

        GameObject obj = ResourceLoader.Instantiate("Minigame/Lootenanny_alt/ScorerTextElement", true, rightElements[row]);
        TextPlus text = obj.GetComponent<TextPlus>();
        TextAndItsCard textAndCard = new TextAndItsCard(card, text, card.MyData.Value);
        effectTexts.Add(textAndCard);
        // Bun rows stay blank but still get an entry, keeping effectTexts indices equal to card
        // indices for the index + 1 lookups.
        if(card.MyData.EffectMethodName != "Bun") {
          text.text = card.MyData.ValueText;
          hasNonBun = true;
        }
        RectTransform rt = obj.GetComponent<RectTransform>();
        // Starts 100 units left of its row so the lerp to zero slides it in.
        rt.anchoredPosition = new Vector2(-100f, 0f);

        // Slide in from left, then run the logic.
        this.StartCoroutineSequence(
          Coroutines.LerpUIPosition(rt, Vector2.zero, false, true, 0.7f, CoroutineLerps.QuadraticReverse),
          StepSequence_SumScores(effectTexts, i, effectTypes.Contains("Sauce"), effectTypes.Contains("Topping"))
        );
      }

      if(hasNonBun) {
        sfxPowerUp.Play();
      }
      // Create other display text elements (will move around some)
      GameObject textObj_score = ResourceLoader.Instantiate("Minigame/Lootenanny_alt/ScorerTextElement", true, combinedElement);
      GameObject textObj_percent = ResourceLoader.Instantiate("Minigame/Lootenanny_alt/ScorerTextElement", true, combinedElement);
      // Created after the per-card steps start; those steps wait 0.7s slide plus 1.4s before they
      // use them.
      combinedScore = new TextAndItsCard(null, textObj_score.GetComponent<TextPlus>(), 0);
      combinedPercent = new TextAndItsCard(null, textObj_percent.GetComponent<TextPlus>(), 0);
      textObj_percent.GetComponent<RectTransform>().anchoredPosition = new Vector2(percentMultiplierOffset_c, 0f);
      // Enlarges the totals by 20 percent, truncated, so a size of 20 becomes 24.
      combinedScore.text.fontSize = (int)(combinedScore.text.fontSize * 1.2);
      combinedPercent.text.fontSize = (int)(combinedPercent.text.fontSize * 1.2);
      // With no cards no SumScores step exists to start the water stage, and the water and prep
      // stages have nothing to do, so this skips straight to bonuses.
      if(cardsInBurger.Count == 0)
        RunSequence_GetBonuses(effectTexts);
    }

    /// <summary>
    /// Hierarchically sum all bun data.
    /// </summary>
    private IEnumerator StepSequence_SumScores(List<TextAndItsCard> workingCards, int index, bool hasSauce, bool hasToppings) {
      yield return new WaitForSeconds(1.4f);
      TextAndItsCard current = workingCards[index];
      yield return null;
      bool shouldBreak = false;
      // A sauce either fades out on its own, when no card follows or the next card is a sauce or
      // bun, or flies onto the next card and multiplies its value.
      if(current.card.MyData.EffectMethodName == "Sauce") {
        hasSauce = true;
        // If we're the last card, or the card to the right is also a sauce, we should merely fade out rather than using this merge all (since it's only the one effect)
        if(index >= workingCards.Count - 1 || workingCards[index + 1].card.MyData.EffectMethodName == "Sauce" || workingCards[index + 1].card.MyData.EffectMethodName == "Bun") {
          StartCoroutine(Coroutines.LerpArbitrary<float>(f => {
            Color c = current.text.color;
            current.text.color = new Color(c.r, c.g, c.b, f);
          }, 1f, 0f, true, 0.8f, CoroutineLerps.Linear));
          StartCoroutine(Coroutines.LerpRotation(current.text.transform, Quaternion.Euler(0, 0, 20), true, 0.8f, true, null, () => {
            current.text.transform.rotation = Quaternion.identity;
          }));
        } else {
          TextAndItsCard next = workingCards[index + 1];
          StartCoroutine(Coroutines.LerpPosition(current.text.transform, next.text.transform.position, false, 0.5f, false, CoroutineLerps.SwoopIn2D, () => {
            MultiplyCardValue(current, next);
            shouldBreak = true;
            sfxBloop.Play();
          }));
        }
      }
      // The 0.6s wait outlasts the 0.5s flight, so shouldBreak is already set for a merged sauce
      // and its step ends here.
      if(hasSauce)
        yield return new WaitForSeconds(0.6f);
      if(shouldBreak)
        yield break;
      // Moves the topping over into the percent column before it is slammed into combinedPercent.
      if(current.card.MyData.EffectMethodName == "Topping") {
        StartCoroutine(Coroutines.LerpUIPosition(current.text.GetComponent<RectTransform>(), Vector2.right * percentMultiplierOffset_c, true, true, 0.3f));
        sfxWoosh.PlayIfNotAlready();
      }
      if(hasToppings)
        yield return new WaitForSeconds(0.5f); // Let the woosh finish
      // Read again here because a sauce may have multiplied this card's value since the step
      // began.
      current.value = current.card.MyData.Value;
      // Cheese is summed into the score with patty formatting; other effect types add nothing
      // here.
      if(current.card.MyData.EffectMethodName == "Patty" || current.card.MyData.EffectMethodName == "Cheese")
        StartCoroutine(SlamDownScoreElement(current, combinedScore, "Patty", 0.7f));
      if(current.card.MyData.EffectMethodName == "Topping")
        StartCoroutine(SlamDownScoreElement(current, combinedPercent, "Topping", 0.7f));
      yield return new WaitForSeconds(1f);
      // The card's value is zeroed once its contribution has been slammed into the totals.
      current.card.MyData.Value = 0;
      // Defer moving-and-using of topping percentage to first non-topping element (the first patty, probably)
      if(hasCombined)
        yield break;
      hasCombined = true;
      // Flies the percent onto the score and scales it once: a score of 31 with a percent of 0.25
      // gives (int)(31 * 1.25) = 38.
      if(combinedPercent.value > 0) {
        StartCoroutine(Coroutines.LerpPosition(combinedPercent.text.transform, combinedScore.text.transform.position, true, 0.7f, false, CoroutineLerps.SwoopIn2D, () => {
          combinedPercent.text.text = String.Empty;
          combinedScore.value = (int)(combinedScore.value * (1f + combinedPercent.value));
          combinedScore.text.text = LootenannyAltData.GetValueText("Patty", combinedScore.value);
          sfxBloop.PlayIfNotAlready();
        }));
        yield return new WaitForSeconds(1.2f);
      }
      // Hands the same shared list to the water stage; only the step that set hasCombined gets
      // here.
      RunSequence_ApplyWater(workingCards);
    }

    /// <summary>
    /// Slide water down from the player.
    /// </summary>
    private void RunSequence_ApplyWater(List<TextAndItsCard> workingCards) {
      bool hasAdvancedPrematurely = false;
      // Starts below any card cost, so -1 after the loop means the list was empty.
      int maxCost = -1;
      for(int i = 0; i < workingCards.Count; i++) {
        if(workingCards[i].card.MyData.Cost > maxCost)
          maxCost = workingCards[i].card.MyData.Cost;
      }

      for(int i = 0; i < workingCards.Count; i++) {
        int displayThisTime = workingCards[i].card.MyData.Cost;
        // Only the first card whose cost equals the maximum advances, so ties start the next stage
        // just once.
        bool shouldAdvance = !hasAdvancedPrematurely && !(displayThisTime < maxCost); // Only advance (prep for bonus and final) after most expensive card
        hasAdvancedPrematurely |= shouldAdvance;

        // Costlier cards linger longer, so the most expensive one finishes last: a cost of 350
        // waits 1.7 + 0.5 = 2.2s.
        float waitTime = (1.7f) + (displayThisTime / 700f);

        StartCoroutine(StepSequence_ApplyWater(
          workingCards[i],
          () => {
            if(shouldAdvance)
              RunSequence_PrepForBonuses(workingCards);
          },
          waitTime
        ));
      }
      if(maxCost == -1) // No iterations, go to bonus!
        RunSequence_PrepForBonuses(workingCards);
    }

    /// <summary>
    /// Reuses the card's own text element as the water readout, then calls onComplete after the
    /// cost is taken from the player.
    /// </summary>
    private IEnumerator StepSequence_ApplyWater(TextAndItsCard currentCard, Callbacks.Void onComplete, float displayTime) {
      // Show water number near player.
      RectTransform textRT = currentCard.text.GetComponent<RectTransform>();
      textRT.anchoredPosition = new Vector2(-100f, 0f);
      // A cost of 5 shows "-5LiterAbbrv".
      currentCard.text.text = "-" + currentCard.card.MyData.Cost + "LiterAbbrv";
      currentCard.text.color = Color.white;
      currentCard.text.material = waterTextMaterial;
      sfxPowerUp.PlayIfNotAlready();

      // Put it in place, wait, highlight, and then consolidate travel time.
      yield return StartCoroutine(Coroutines.LerpUIPosition(textRT, Vector2.zero, false, true, 0.7f, CoroutineLerps.QuadraticReverse)); // Slide in
      yield return new WaitForSeconds(displayTime);
      // Shrinks the text's width to zero while it flies to the player's water value over the same
      // 0.6s.
      StartCoroutine(Coroutines.LerpArbitrary<float>(f => {
        currentCard.text.rectTransform.sizeDelta = new Vector2(f, 0f);
      }, 0, -currentCard.text.rectTransform.rect.width, true, 0.6f, CoroutineLerps.Linear));
      yield return StartCoroutine(Coroutines.LerpPosition(currentCard.text.transform, playerWaterValue.transform.position, true, 0.6f, false, CoroutineLerps.Quadratic));

      // Consolidate the two.
      sfxClick.Play();
      // Water can go below zero here; the bonus stage turns any deficit into a negative bonus row.
      myPlayer.WaterCurrent -= currentCard.card.MyData.Cost;
      currentCard.text.text = String.Empty;
      onComplete();
    }

    /// <summary>
    /// Clears text from the number display.
    /// </summary>
    private void RunSequence_PrepForBonuses(List<TextAndItsCard> workingCards) {
      bool hasAdvancedPrematurely = false;
      // Fades the card names from the left rows; only the first text found continues to the bonus
      // stage once its fade ends.
      for(int i = 0; i < leftElements.Length; i++) {
        TextPlus text = leftElements[i].GetComponentInChildren<TextPlus>();
        if(text == null) continue;
        bool shouldAdvance = !hasAdvancedPrematurely; // Only advance after the first text found
        hasAdvancedPrematurely = true;
        StartCoroutine(Coroutines.LerpArbitrary<float>(f => {
          text.color = new Color(1f, 1f, 1f, f);
        }, 1f, 0f, true, 0.5f, CoroutineLerps.SmoothStep, () => {
          GameObject.Destroy(text.gameObject);
          if(shouldAdvance)
            RunSequence_GetBonuses(workingCards);
        }));
      }
      // No names were left to fade, so advance at once.
      if(!hasAdvancedPrematurely) RunSequence_GetBonuses(workingCards);
    }

    /// <summary>
    /// Get all bonuses and add them to the bonus text elements.
    /// </summary>
    private void RunSequence_GetBonuses(List<TextAndItsCard> workingCards) {
      List<int> scores;
      List<string> texts;
      LootenannyAltData.GetAllBurgerBonuses(workingCards.Select(wc => wc.card).ToList(), out scores, out texts);
      // A deficit is moved into the bonus list and water is reset to 0, so water of -15 becomes a
      // -15 row.
      if(myPlayer.WaterCurrent < 0) {
        int waterValue = myPlayer.WaterCurrent;
        myPlayer.WaterCurrent = 0;
        scores.Insert(0, waterValue);
        texts.Insert(0, "BurgerBonus_InsufficientWater");
      }
      // Inserted at index 0 after the water row, so the first-finish bonus of 20 is listed above
      // it.
      if(myPlayer.playerIndex == firstPlayerIndexToFinish) {
        scores.Insert(0, 20);
        texts.Insert(0, "BurgerBonus_FirstFinish");
      }

      // Finally destroy objects.
      for(int i = 0; i < workingCards.Count; i++) {
        // The cards and their texts have served every stage and are destroyed before the bonus
        // rows reuse leftElements and rightElements.
        GameObject.Destroy(workingCards[i].card.gameObject);
        GameObject.Destroy(workingCards[i].text.gameObject);
      }

      // Show bonus text if it exists.
      if(scores.Count > 0) {
        StartCoroutine(StepSequence_ShowBonuses(scores, texts));
      } else StartCoroutine(StepSequence_Final());
    }

    /// <summary>
    /// Shows each bonus as a score on the left and its label on the right, then slams every score
    /// into combinedScore and clamps the total at zero.
    /// </summary>
    private IEnumerator StepSequence_ShowBonuses(List<int> scores, List<string> texts) {
      yield return null;
      List<TextAndItsCard> scoreTexts = new List<TextAndItsCard>();
      List<TextPlus> textTexts = new List<TextPlus>();

      for(int st = 0; st < scores.Count; st++) {
        // Row st must exist in both arrays, so there must be at least as many rows as bonuses.
        GameObject scoreTextObj = ResourceLoader.Instantiate("Minigame/Lootenanny_alt/ScorerTextElement", true, leftElements[st]);
        GameObject textTextObj = ResourceLoader.Instantiate("Minigame/Lootenanny_alt/ScorerTextElement", true, rightElements[st]);
        TextPlus scoreText = scoreTextObj.GetComponent<TextPlus>();
        TextPlus textText = textTextObj.GetComponent<TextPlus>();
        scoreTexts.Add(new TextAndItsCard(null, scoreText, scores[st]));
        textTexts.Add(textText);
        scoreText.text = scores[st].ToString();
        scoreText.alignment = TextAnchor.MiddleRight;
        textText.text = texts[st];
        sfxDisplayBonus.Play();
        yield return new WaitForSeconds(0.4f);
      }
      // Longer lists stay up longer: three bonuses wait 0.5 + 0.75 = 1.25s.
      yield return new WaitForSeconds(0.5f + scores.Count * 0.25f);
      for(int st = 0; st < scoreTexts.Count; st++) { // Collapse window animation
        TextAndItsCard curr = scoreTexts[st];
        StartCoroutine(Coroutines.LerpArbitrary<float>(f => {
          curr.text.rectTransform.sizeDelta = new Vector2(f, 0f);
        }, 0, -curr.text.rectTransform.rect.width, true, 0.7f, CoroutineLerps.Linear));
        // Every row slams at once; negative rows such as the water deficit subtract from the
        // total.
        StartCoroutine(SlamDownScoreElement(curr, combinedScore, "Patty", 0.7f));
      }
      // Waits out the 0.7s slams with margin before destroying the rows.
      yield return new WaitForSeconds(0.3f + 0.7f + 1f + 0.1f);
      for(int st = 0; st < scoreTexts.Count; st++) { // Destroy texts after.
        Destroy(scoreTexts[st].text.gameObject);
        Destroy(textTexts[st].gameObject);
      }
      // A penalty larger than the earned score would leave a negative total; it is clamped to 0
      // both in value and text.
      if(combinedScore.value < 0) {
        combinedScore.value = 0;
        combinedScore.text.text = "0";
      }
      StartCoroutine(StepSequence_Final());
    }

    /// <summary>
    /// Sends the total to the player's score output, fades the panel out and resets the shared
    /// state for the next sequence.
    /// </summary>
    private IEnumerator StepSequence_Final() {
      // Show final score on left side, mitigated by player's water.
      yield return StartCoroutine(Coroutines.LerpPosition(combinedScore.text.transform, myPlayer.ScoreOutput.position, true, 1f, false, CoroutineLerps.SwoopIn2D));
      combinedScore.text.text = String.Empty;
      // The double total is truncated to an int for the player.
      myPlayer.EndScoringSequence((int)combinedScore.value);
      sfxChaching.Play();
      yield return StartCoroutine(Coroutines.LerpCanvasAlpha(overallCanvasGroup, 0f, true, 0.6f));
      Destroy(combinedScore.text.gameObject);
      combinedScore = null;
      Destroy(combinedPercent.text.gameObject);
      combinedPercent = null;
      // Cleared along with hasCombined so a following sequence begins from scratch.
      firstPlayerIndexToFinish = -1;
      hasCombined = false;
    }

    /// <summary>
    /// Pairs a text element with the value it carries; card is null for the combined totals and
    /// bonus rows.
    /// </summary>
    private class TextAndItsCard {
      public LootenannyAltCard card;
      public TextPlus text;
      /// <summary>
      /// A double so the topping percent can be a fraction and products are only truncated when
      /// shown or handed on.
      /// </summary>
      public double value;

      public TextAndItsCard(LootenannyAltCard card, TextPlus text, double value) {
        this.card = card;
        this.text = text;
        this.value = value;
      }
    }

    /// <summary>
    /// Applies a sauce to the card it lands on: a sauce of 2 on a patty of 10 leaves the patty at
    /// 20 and its text re-rendered.
    /// </summary>
    private static void MultiplyCardValue(TextAndItsCard current, TextAndItsCard target) {
      current.text.text = String.Empty;
      target.card.MyData.Value *= current.card.MyData.Value;
      target.card.MyData.ValueText = LootenannyAltData.GetValueText(target.card.MyData.EffectMethodName, target.card.MyData.Value);
      target.text.text = target.card.MyData.ValueText;
      // The sauce's own value becomes 1, the multiplicative identity.
      current.card.MyData.Value = 1;
    }

    /// <summary>
    /// Flies a row's text onto a total, then adds its value and re-renders the total with the given
    /// effect's formatting.
    /// </summary>
    private IEnumerator SlamDownScoreElement(TextAndItsCard inputText, TextAndItsCard outputText, string effectMethodName, float duration = 0.7f) {
      sfxWoosh.PlayIfNotAlready();
      yield return StartCoroutine(Coroutines.LerpPosition(inputText.text.transform, outputText.text.transform.position, true, duration, false, CoroutineLerps.SwoopIn2D));
      sfxBloop.PlayIfNotAlready();
      inputText.text.text = String.Empty;
      outputText.value += inputText.value;
      outputText.text.text = LootenannyAltData.GetValueText(effectMethodName, outputText.value);
    }
  }
}
