using core;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Random = core.Random;
using Logger = core.Logger;

namespace minigame.CountOnIt
{

    /// <summary>
    /// One generated question: a localization key string plus its answer options, with the correct
    /// option always first.
    /// </summary>
    public class CountOnItQuestion
    {

        #region Nested Classes

        /// <summary>
        /// Question generation walks these values in shuffled order, so every new value needs a
        /// branch in GetValidQuestionForType or it is logged and skipped.
        /// </summary>
        public enum QuestionType
        {
            /// <summary>Which symbol appeared the most?</summary>
            Most,
            /// <summary>Which symbol appeared the second most?</summary>
            SecondMost,
            /// <summary>How many of a given symbol appeared?</summary>
            HowMany,
            /// <summary>Which symbol appeared the fewest?</summary>
            Fewest,
            /// <summary>Which symbol was in the given corner?</summary>
            Corner,
            /// <summary>How many X symbols were in the nth row?</summary>
            RowCount,
            /// <summary>What question number were we on just now?</summary>
            QuestionNumber,
            /// <summary>How many of these symbols were moving?</summary>
            HowManyMoving
        }

        #endregion Nested Classes

        #region Properties

        /// <summary>
        /// The text to read aloud.
        /// </summary>
        public string displayedText { get; private set; }

        /// <summary>
        /// The type of question being asked.
        /// </summary>
        public QuestionType questionType { get; private set; }

        /// <summary>
        /// If the question has a numeric answer, this is the answer options. Otherwise it's null.
        /// </summary>
        public List<int> answersNumeric { get; private set; }

        /// <summary>
        /// If the question has a symbol as the answer, this is the answer options. Otherwise it's null.
        /// </summary>
        public List<Texture2D> answersIcon { get; private set; }

        #endregion Properties

        /// <summary>
        /// Private so questions are only made by the generator, which keeps the correct answer at
        /// index 0.
        /// </summary>
        private CountOnItQuestion(string displayedText, QuestionType questionType, List<int> answersNumeric, List<Texture2D> answersIcon)
        {
            this.displayedText = displayedText;
            this.questionType = questionType;
            this.answersNumeric = answersNumeric;
            this.answersIcon = answersIcon;
        }

        /// <summary>
        /// Set the numeric answer options once the correct answer is known.
        /// </summary>
        /// <param name="correctAnswer">The correct answer to generate options for.</param>
        public void SetIntAnswerAfterQuestions(int correctAnswer)
        {
            if (questionType == QuestionType.HowManyMoving)
            {
                // HowManyMoving is built with null answers because the moving count is only known
                // later; other types are left unchanged here.
                answersNumeric = GetRandomVarianceFromCorrectAnswer(correctAnswer, Random.Range(3, 6));
            }
        }

        /// <summary>
        /// Find a set of questions for the symbols selected.
        /// </summary>
        /// <param name="selectedSymbols">The symbols already selected.</param>
        /// <param name="possibleIcons">The possible icons.</param>
        /// <param name="numQuestionsToSelect">The number of questions to select.</param>
        /// <param name="numQuestionsSelectedSoFar">The number of questions selected in the minigame so far.</param>
        /// <param name="numRows">Number of rows the symbols are laid out in.</param>
        /// <param name="currentStats">Tracking for already-asked question types.</param>
        /// <param name="selectedQuestions">A list to fill with the selected questions.</param>
        /// <param name="mustHaveVelocity">A bool representing if the questions either need to have a velocity, may have a velocity, or cannot have a velocity.</param>
        /// <returns>True if a valid set of questions was found.</returns>
        public static bool FindQuestionsForSymbolSet(List<Texture2D> selectedSymbols, List<Texture2D> possibleIcons, int numQuestionsToSelect, int numQuestionsSelectedSoFar, int numRows, CountOnItController.CountCurrentSessionStats currentStats, out List<CountOnItQuestion> selectedQuestions, out bool? mustHaveVelocity)
        {
            // Filled even on failure; callers should only use it when the method returns true.
            selectedQuestions = new List<CountOnItQuestion>();

            // whether or not the next question needs to have symbols with velocities or not
            mustHaveVelocity = false;

            // an icon list for answer options
            List<Texture2D> availableIcons = new List<Texture2D>(possibleIcons);
            // The shuffled copy decides which icon HowMany and RowCount ask about, and removing
            // from it stops two questions in one set having the same correct icon.
            availableIcons.Shuffle();

            // generate available questions
            List<QuestionType> questionTypes = new List<QuestionType>((QuestionType[])System.Enum.GetValues(typeof(QuestionType)));

            // shuffle the question options
            Queue<QuestionType> queue = questionTypes.ShuffleToQueue();

            // a bunch of possible questions to choose from in random order
            for (int questionNum = 0; questionNum < numQuestionsToSelect; questionNum++)
            {
                // generate a question for the current type
                CountOnItQuestion q = null;
                // The queue is shared across all questions in the set, so each type is tried at
                // most once per call and a type is never picked twice.
                while (queue.Count > 0)
                {
                    // try the next type of question
                    QuestionType type = queue.Dequeue();

                    // a valid answer was found
                    q = GetValidQuestionForType(type, selectedSymbols, possibleIcons, availableIcons, numRows, numQuestionsSelectedSoFar + questionNum, questionNum == 0, mustHaveVelocity, currentStats);
                    // Only the first question may alter selectedSymbols, so later questions see
                    // the layout the earlier ones were checked against.
                    if (q != null)
                    {
                        break;
                    }
                }

                // we failed to find a valid question, we'll need to retry from the top
                if (q == null)
                {
                    // Runs out of types; the caller has to retry, usually with a new symbol set.
                    return false;
                }

                // we are good with the question we selected!
                selectedQuestions.Add(q);

                // these questions require symbols not to have velocity
                if (q.questionType == QuestionType.Corner || q.questionType == QuestionType.RowCount)
                {
                    // fail if we didn't expect the variable to need to change
                    if (mustHaveVelocity.HasValue && mustHaveVelocity.Value)
                    {
                        // mustHaveVelocity is a three-state value: false means undecided, null
                        // means symbols must stay still, true means they must move.
                        return false;
                    }

                    // now we know the symbols definitely don't need velocities for the next question
                    mustHaveVelocity = null;
                }
                // this question requires symbols have velocity
                else if (q.questionType == QuestionType.HowManyMoving)
                {
                    // fail if we didn't expect the variable to need to change
                    if (!mustHaveVelocity.HasValue)
                    {
                        // A moving question can't follow a Corner or RowCount question in the same
                        // set, since those need still symbols.
                        return false;
                    }

                    // now the next question does require velocity
                    mustHaveVelocity = true;
                }
            }

            // validate that "most", "second most", and "least" are not all asked together
            IEnumerable<QuestionType> types = selectedQuestions.Select((sq) => sq.questionType);
            // Asking all three ranking questions at once is rejected as a set.
            if (types.Contains(QuestionType.Most) &&
                types.Contains(QuestionType.SecondMost) &&
                types.Contains(QuestionType.Fewest))
            {
                return false;
            }

            // validated!
            return true;
        }

        /// <summary>
        /// Try to retrieve a question for the given type from the list of selected symbols. May invalidate the sent symbol lists if necessary.
        /// </summary>
        /// <param name="questionType">The type of question to generate.</param>
        /// <param name="selectedSymbols">The selected symbols. Can be changed if canAlterSelectedSymbols is true.</param>
        /// <param name="possibleIcons">The possible symbols to select from.</param>
        /// <param name="availableIcons">This starts as a copy of possibleIcons, but is uses as a layer between the other int[] icon collections. Used so we add new values in questions without removing them from all previous symbols.</param>
        /// <param name="numRows">The number of rows in the question. Used for corners and rows.</param>
        /// <param name="questionNumberIndex">The index of this question in the session.</param>
        /// <param name="canAlterSelectedSymbols">If the valid question needs to change selectedSymbols.</param>
        /// <param name="mustHaveVelocity">Specifies the velocity of selectedSymbols. If mustHaveVelocity.value == true, true, every chosen symbol needs to have velocity. If it's null, we need to still be able to not have velocity.</param>
        /// <param name="currentStats">Tracking for already-asked question types.</param>
        /// <returns>A valid question from the given inputs, or null if no valid question is found.</returns>
        private static CountOnItQuestion GetValidQuestionForType(QuestionType questionType, List<Texture2D> selectedSymbols, List<Texture2D> possibleIcons, List<Texture2D> availableIcons, int numRows, int questionNumberIndex, bool canAlterSelectedSymbols, bool? mustHaveVelocity, CountOnItController.CountCurrentSessionStats currentStats)
        {

            // Returns null instead of throwing so the caller can move on to the next shuffled
            // type.
            if (questionType == QuestionType.QuestionNumber)
            {
                // validate we haven't asked this question yet
                if (currentStats.hasAskedQuestionNumber)
                {
                    return null;
                }

                // only say the question number after a point
                if (questionNumberIndex < 8)
                {
                    // Index 8 is the ninth question of the session, so this is never asked before
                    // that.
                    return null;
                }

                // 1in3 chance we ask it
                if (Random.Range(0, 3) > 0)
                {
                    return null;
                }

                // create an answer
                List<int> answers = GetRandomVarianceFromCorrectAnswer(questionNumberIndex + 1, 3, 0.01);

                // lastly, return it
                return new CountOnItQuestion("CountOnIt_QuestionNumber", questionType, answers, null);
            }
            // corner view question
            else if (questionType == QuestionType.Corner)
            {

                // 1in6 chance we skip it
                if (Random.Range(0, 6) == 0)
                {
                    return null;
                }

                // choose the corner
                int symbolIndex;
                string textOutput;
                switch (Random.Range(0, 4))
                {
                    case 0:
                        textOutput = "Dir_TopLeft";
                        symbolIndex = 0;
                        break;
                    case 1:
                        textOutput = "Dir_TopRight";
                        // Assumes the symbols fill numRows equal rows in row-major order; e.g. 12
                        // symbols in 3 rows gives top-right index 3.
                        symbolIndex = selectedSymbols.Count / numRows - 1;
                        break;
                    case 2:
                        textOutput = "Dir_BotLeft";
                        // With 12 symbols in 3 rows: 12 - 4 = 8, the first slot of the last row.
                        symbolIndex = selectedSymbols.Count - selectedSymbols.Count / numRows;
                        break;
                    case 3:
                    default:
                        textOutput = "Dir_BotRight";
                        symbolIndex = selectedSymbols.Count - 1;
                        break;
                }

                // set the text output
                string text = "CountOnIt_Corner_0 " + textOutput + "CountOnIt_Corner_1";


                // every other symbol is possible, but the correct answer gets added to the front of the list
                Texture2D correctSymbol = selectedSymbols[symbolIndex];
                List<Texture2D> icons = new List<Texture2D>(possibleIcons);
                // Remove then Insert puts the correct icon first even if it was absent from
                // possibleIcons.
                icons.Remove(correctSymbol);
                icons.Insert(0, correctSymbol);

                // lastly, return it
                return new CountOnItQuestion(text, questionType, null, icons);
            }
            // row count question
            else if (questionType == QuestionType.RowCount)
            {

                // 1in4 chance we skip it
                if (Random.Range(0, 4) == 0)
                {
                    return null;
                }

                // figure out the set of symbols in the row
                int symbolsPerRow = selectedSymbols.Count / numRows;
                int rowIndex = Random.Range(0, numRows);
                // Counts the half-open range [rowIndex*perRow, (rowIndex+1)*perRow), e.g. row 1 of
                // 4 per row covers indices 4 to 7.
                Dictionary<Texture2D, int> counts = selectedSymbols.GetCounts(rowIndex * symbolsPerRow, (rowIndex + 1) * symbolsPerRow);

                // find a symbol to count
                int randomIconIndex = Random.Range(0, availableIcons.Count);
                // The icon may not be in the row; GetCounts must return a zero for it or the
                // lookup below throws.
                Texture2D iconToCount = availableIcons[randomIconIndex];
                availableIcons.RemoveAt(randomIconIndex);

                // create an answer
                List<int> answers = GetRandomVarianceFromCorrectAnswer(counts[iconToCount], Random.Range(3, 5), 0.1, true);

                // set the text output
                StringBuilder text = new StringBuilder();
                text.Append("CountOnIt_RowCount_0 [[");
                text.Append(iconToCount.name);
                text.Append("]] CountOnIt_RowCount_1 ");
                // First and last row use top/bottom, the middle of an odd count uses middle,
                // otherwise rank 2, and anything else falls to rank 3.
                text.Append((rowIndex == 0) ? "OrderTop" : (rowIndex == numRows - 1) ? "OrderBottom" : (rowIndex == numRows / 2 && numRows % 2 == 1) ? "OrderMiddle" : (rowIndex == 1) ? "OrdinalRank2" : "OrdinalRank3");
                text.Append("CountOnIt_RowCount_2");

                return new CountOnItQuestion(text.ToString(), questionType, answers, null);
            }
            else if (questionType == QuestionType.HowManyMoving)
            {
                // validate we haven't asked this question yet
                if (currentStats.hasHadMovingSymbols)
                {
                    return null;
                }

                // 1in4 chance we ask it
                if (Random.Range(0, 4) < 3)
                {
                    // Returns null three times in four, so roughly one call in four goes on to the
                    // index check below.
                    return null;
                }

                // only ask about moving symbols after a point
                if (questionNumberIndex < 4)
                {
                    return null;
                }

                // lastly, return it
                return new CountOnItQuestion("CountOnIt_HowManyMoving", questionType, null, null);
            }

            // generate non-unique answer counts, these asks should need both most/least information
            Dictionary<Texture2D, int> answerCounts = selectedSymbols.GetCounts();

            // how many questions
            if (questionType == QuestionType.HowMany)
            {
                // find a symbol to count
                int randomIconIndex = Random.Range(0, availableIcons.Count);
                Texture2D iconToCount = availableIcons[randomIconIndex];
                availableIcons.RemoveAt(randomIconIndex);

                // set the text output
                string text = "CountOnIt_HowMany_0 [[" + iconToCount.name + "]] CountOnIt_HowMany_1";

                // create an answer
                List<int> answers = GetRandomVarianceFromCorrectAnswer(answerCounts[iconToCount], Random.Range(4, 6));

                // return it
                return new CountOnItQuestion(text, questionType, answers, null);
            }
            // least question
            if (questionType == QuestionType.Fewest)
            {
                // find the least
                int lowestIndex = -1, nextLowestIndex = -1;
                for (int i = 0; i < possibleIcons.Count; i++)
                {
                    int count = answerCounts[possibleIcons[i]];
                    // <= moves a tying later icon into lowest, so on a tie lowest and next-lowest
                    // share a count and the conflict check below sees it.
                    if (lowestIndex == -1 || count <= answerCounts[possibleIcons[lowestIndex]])
                    {
                        nextLowestIndex = lowestIndex;
                        lowestIndex = i;
                    }
                    else if ((nextLowestIndex == -1 || count <= answerCounts[possibleIcons[nextLowestIndex]]))
                    {
                        nextLowestIndex = i;
                    }
                }

                // there was a value conflict
                if (answerCounts[possibleIcons[lowestIndex]] == answerCounts[possibleIcons[nextLowestIndex]])
                {
                    // Only a count above 1 may drop, otherwise the icon would vanish and the
                    // question would be about a missing symbol.
                    if (canAlterSelectedSymbols && answerCounts[possibleIcons[lowestIndex]] > 1)
                    {
                        // swap out a symbol of the type not to be asked about for one of the target symbol
                        int swapOutIndex = selectedSymbols.IndexOf(possibleIcons[lowestIndex]);
                        int swapInIndex;
                        do
                        {
                            swapInIndex = Random.Range(0, possibleIcons.Count);
                        }
                        while (swapInIndex == lowestIndex);
                        selectedSymbols[swapOutIndex] = possibleIcons[swapInIndex];
                    }
                    else
                    {
                        return null;
                    }
                }

                // is this part of our pool?
                Texture2D icon = possibleIcons[lowestIndex];
                // Icons already used as another question's answer are rejected so one set doesn't
                // share a correct icon.
                if (!availableIcons.Contains(icon))
                {
                    return null;
                }
                availableIcons.Remove(icon);

                // every other symbol is possible, but the correct answer gets added to the front of the list
                List<Texture2D> icons = new List<Texture2D>(possibleIcons);
                icons.Remove(possibleIcons[lowestIndex]);
                icons.Insert(0, possibleIcons[lowestIndex]);

                return new CountOnItQuestion("CountOnIt_Fewest", questionType, null, icons);
            }
            // most or second most question
            else if (questionType == QuestionType.Most || questionType == QuestionType.SecondMost)
            {
                // find the most
                int mostIndex = -1, nextMostIndex = -1, lastMostIndex = -1;
                for (int i = 0; i < possibleIcons.Count; i++)
                {
                    int count = answerCounts[possibleIcons[i]];
                    // >= keeps the top three in order and lets a tying later icon become most,
                    // exposing the tie below.
                    if (mostIndex == -1 || count >= answerCounts[possibleIcons[mostIndex]])
                    {
                        lastMostIndex = nextMostIndex;
                        nextMostIndex = mostIndex;
                        mostIndex = i;
                    }
                    else if (nextMostIndex == -1 || count >= answerCounts[possibleIcons[nextMostIndex]])
                    {
                        lastMostIndex = nextMostIndex;
                        nextMostIndex = i;
                    }
                    else if (lastMostIndex == -1 || count >= answerCounts[possibleIcons[lastMostIndex]])
                    {
                        lastMostIndex = i;
                    }
                }

                // asking most
                if (questionType == QuestionType.Most)
                {
                    // there was a value conflict
                    if (answerCounts[possibleIcons[mostIndex]] == answerCounts[possibleIcons[nextMostIndex]])
                    {
                        if (canAlterSelectedSymbols)
                        {
                            // swap out the ask-about symbol for a symbol of the other symbols
                            int swapOutIndex = selectedSymbols.IndexOf(possibleIcons[nextMostIndex]);
                            // Turning one nextMost symbol into the most icon raises most by one
                            // and lowers nextMost by one, breaking the tie.
                            selectedSymbols[swapOutIndex] = possibleIcons[mostIndex];
                        }
                        else
                        {
                            return null;
                        }
                    }

                    // is this part of our pool?
                    Texture2D icon = possibleIcons[mostIndex];
                    if (!availableIcons.Contains(icon))
                    {
                        return null;
                    }
                    availableIcons.Remove(icon);

                    // every other symbol is possible, but the correct answer gets added to the front of the list
                    List<Texture2D> icons = new List<Texture2D>(possibleIcons);
                    icons.Remove(possibleIcons[mostIndex]);
                    icons.Insert(0, possibleIcons[mostIndex]);

                    return new CountOnItQuestion("CountOnIt_Most", questionType, null, icons);
                }
                else
                {
                    // Second most is asked only if it is strictly between first and third; it is
                    // never altered to force that.
                    if (answerCounts[possibleIcons[nextMostIndex]] == answerCounts[possibleIcons[mostIndex]] ||
                        answerCounts[possibleIcons[nextMostIndex]] == answerCounts[possibleIcons[lastMostIndex]])
                    {
                        return null;
                    }

                    // is this part of our pool?
                    Texture2D icon = possibleIcons[nextMostIndex];
                    if (!availableIcons.Contains(icon))
                    {
                        return null;
                    }
                    availableIcons.Remove(icon);

                    // every other symbol is possible, but the correct answer gets added to the front of the list
                    List<Texture2D> icons = new List<Texture2D>(possibleIcons);
                    icons.Remove(possibleIcons[nextMostIndex]);
                    icons.Insert(0, possibleIcons[nextMostIndex]);

                    return new CountOnItQuestion("CountOnIt_SecondMost", questionType, null, icons);
                }
            }

            // they didn't fit anywhere?
            Logger.Warning(questionType + " is not supported yet!");
            return null;
        }

        /// <summary>
        /// Create a set of possible answers for a given piece of data.
        /// </summary>
        /// <param name="answer">The correct answer being asked for.</param>
        /// <param name="numAnswers">The number of options to generate.</param>
        /// <param name="varianceAmount">The percentage of the answer to shrink variance by.</param>
        /// <param name="canBeZero">If the lowest answer can be 0.</param>
        /// <returns>Returns numAnswers random variants of answer, with variance increasing by a percentage.</returns>
        public static List<int> GetRandomVarianceFromCorrectAnswer(int answer, int numAnswers, double varianceAmount = 0.1, bool canBeZero = false)
        {

            List<int> output = new List<int>();
            output.Add(answer);

            // negative of # of places that start on
            int startNeg = Random.Range(-numAnswers + 1, 0);

            // minimum amount the numbers displayed change by
            int minChangeAmount = (int)System.Math.Max(1, System.Math.Ceiling((double)answer * varianceAmount));

            // move away from the zero
            while (answer + startNeg * minChangeAmount <= (canBeZero ? -1 : 0))
            {
                startNeg++;
            }

            for (int x = 0; x < numAnswers; x++)
            {
                // we don't need the one with 0 in it, we have it above with the real answer
                if (startNeg + x == 0)
                {
                    // Offset 0 is the correct answer already added first, so correct stays at
                    // index 0 and the rest follow in ascending order.
                    continue;
                }

                output.Add(answer + minChangeAmount * (startNeg + x));
            }

            return output;
        }

    }

}
