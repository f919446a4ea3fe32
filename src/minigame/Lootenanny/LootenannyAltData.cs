/*
 * Describes one burger ingredient loaded from YAML and scores finished burgers built from such
 * ingredients. CloneWithValue copies the loaded fields and rolls a random value, display text and
 * weight for the copy, based on its EffectMethodName. GetAllBurgerBonuses takes an ordered list of
 * cards and gathers every card's keywords into one flat list. It then runs the BurgerBonus_ checks
 * and appends each passing check's score and text key to two parallel output lists. Some checks
 * sit in else-if chains, so only the first match in that group counts, while the rest run on their
 * own.
 */
using core;
using System.Collections.Generic;
using System.Linq;
using YamlDotNet.Serialization;

namespace minigame.Lootenanny
{
    /// <summary>
    /// One ingredient's data. The unmarked properties are read from YAML. The [YamlIgnore] ones are
    /// skipped by YamlDotNet and are filled only by CloneWithValue, so on a freshly loaded instance
    /// they keep their defaults: 0, null and 0.
    /// </summary>
    [System.Serializable]
    public class LootenannyAltData
    {
        public string Name { get; set; }
        public int Cost { get; set; }
        public string BackgroundResourcesPath { get; set; }
        /// <summary>
        /// Selects the branch in both GetValueForEffect and GetValueText. The match is an exact,
        /// case-sensitive comparison against "Patty", "Topping", "Sauce", "Cheese" or "Bun". Any
        /// other string rolls value 0 and weight 0 and gets empty text.
        /// </summary>
        public string EffectMethodName { get; set; }
        public int DisplayOffset { get; set; }
        /// <summary>
        /// Tags the bonus checks look for, such as "Patty", "Meat", "Spicy", "Sauce" and "Messy".
        /// Occurrences are counted across all cards, so a repeated tag counts each time. The list
        /// must not be null: CloneWithValue indexes it, and GetAllBurgerBonuses passes it to
        /// AddRange.
        /// </summary>
        public List<string> Keywords { get; set; }

        [YamlIgnore]
        public double Value { get; set; }
        [YamlIgnore]
        public string ValueText { get; set; }
        [YamlIgnore]
        public int ValueWeight { get; set; }

        [YamlIgnore]
        public string FullName
        {
            // Derived by appending a suffix, so Name "Burger_Bacon" gives "Burger_Bacon_Full".
            get { return Name + "_Full"; }
        }

        [YamlIgnore]
        public string ShortName
        {
            get { return Name + "_Short"; }
        }

        /// <summary>
        /// Returns a fresh copy with a new random roll, so two clones of the same data can get
        /// different Value, ValueText and ValueWeight. The original instance is never modified.
        /// </summary>
        public LootenannyAltData CloneWithValue()
        {
            LootenannyAltData clone = new LootenannyAltData();
            clone.Name = Name;
            clone.Cost = Cost;
            clone.BackgroundResourcesPath = BackgroundResourcesPath;
            clone.EffectMethodName = EffectMethodName;
            clone.DisplayOffset = DisplayOffset;
            // A new list is built so that later changes to the clone's keywords do not reach the
            // source data.
            clone.Keywords = new List<string>();
            for (int i = 0; i < Keywords.Count; ++i)
            {
                clone.Keywords.Add(Keywords[i]);
            }

            double rngValue;
            int weight;
            // The roll uses the copied name and effect, so the Burger_Beef weight reduction
            // applies here. The text is formatted only after Value is set, because it is derived
            // from that value.
            GetValueForEffect(clone.Name, clone.EffectMethodName, out rngValue, out weight);
            clone.Value = rngValue;
            clone.ValueText = GetValueText(clone.EffectMethodName, clone.Value);
            clone.ValueWeight = weight;

            return clone;
        }

        /// <summary>
        /// Both outputs start at 0, so an unrecognised effect name, including "Bun", leaves the
        /// ingredient with no value and no weight. Each recognised effect draws one integer and
        /// maps it through descending thresholds. Higher draws give larger values and also larger
        /// weights.
        /// </summary>
        private static void GetValueForEffect(string ingredientName, string effectMethodName, out double newValue, out int newValueWeight)
        {
            // Defaults
            newValue = 0.0;
            newValueWeight = 0;

            if (effectMethodName == "Patty")
            {
                // The thresholds treat 19 as the top draw. So 19 gives 50, 16 to 18 give 40, 10 to
                // 15 give 30, 4 to 9 give 20, and lower draws give 15. For example, a draw of 12
                // gives Value 30 and weight 17.
                int rngResult = Random.Range(0, 20);
                newValue = rngResult == 19 ? 50 :
                    rngResult >= 16 ? 40 :
                    rngResult >= 10 ? 30 :
                    rngResult >= 4 ? 20 : 15;
                newValueWeight = rngResult + 5;

                // Slightly reduce the weight of beef
                if (ingredientName.Equals("Burger_Beef"))
                {
                    // For a Burger_Beef draw of 12, the weight drops from 17 to 12, while the
                    // value stays 30.
                    newValueWeight -= 5;
                }
            }
            else if (effectMethodName == "Topping")
            {
                int rngResult = Random.Range(0, 20);
                // Uses the same bands as Patty, but with fractional values: 0.3, 0.25, 0.2, 0.15
                // or 0.1. These are shown as percentages by GetValueText. The weight is the bare
                // draw, with no +5 added.
                newValue = rngResult == 19 ? 0.3 :
                    rngResult >= 16 ? 0.25 :
                    rngResult >= 10 ? 0.2 :
                    rngResult >= 4 ? 0.15 : 0.1;
                newValueWeight = rngResult;
            }
            else if (effectMethodName == "Sauce")
            {
                int rngResult = Random.Range(0, 20);
                // Uses four bands rather than five: 18 or higher gives 3.0, 14 to 17 gives 2.5, 6
                // to 13 gives 2.0, and lower draws give 1.5. For example, a draw of 15 gives Value
                // 2.5 and weight 20.
                newValue = rngResult >= 18 ? 3.0 :
                    rngResult >= 14 ? 2.5 :
                    rngResult >= 6 ? 2.0 : 1.5;
                newValueWeight = rngResult + 5;
            }
            else if (effectMethodName == "Cheese")
            {
                int rngResult = Random.Range(0, 20);
                // Uses the same band edges as Patty, with smaller amounts: 20, 16, 12, 8 or 5. The
                // weight is the bare draw.
                newValue = rngResult == 19 ? 20 :
                    rngResult >= 16 ? 16 :
                    rngResult >= 10 ? 12 :
                    rngResult >= 4 ? 8 : 5;
                newValueWeight = rngResult;
            }
        }

        /// <summary>
        /// Public and static, so it can format any value for a given effect name without needing an
        /// instance. Unknown names return an empty string.
        /// </summary>
        public static string GetValueText(string effectMethodName, double value)
        {
            if (effectMethodName == "Patty")
            {
                // The "###0" format shows the value with no decimals. For example, 30 becomes
                // "30", and 0 still prints as "0" because of the trailing 0 placeholder.
                return value.ToString("###0");
            }
            else if (effectMethodName == "Topping")
            {
                // Scales by 100 and truncates to an int. For example, 0.25 gives "+25%".
                return string.Format("+{0}%", (int)(value * 100.0));
            }
            else if (effectMethodName == "Sauce")
            {
                // Produces one decimal place after the fixed prefix. For example, 2.0 gives
                // "TheWordNext x2.0".
                string valueText = "TheWordNext x" + value.ToString("0.0");
                return valueText;
            }
            else if (effectMethodName == "Cheese")
            {
                return value.ToString("###0");
            }
            else if (effectMethodName == "Bun")
            {
                // A Bun ignores its value and always returns this fixed key.
                return "Burger_BunText";
            }
            return string.Empty;
        }

        /// <summary>
        /// Both output lists are always created, even if no bonus applies. They stay index-aligned,
        /// so scores[i] belongs to texts[i], and entries appear in the order the checks run. Card
        /// order in burgerContents matters to the wrap, Basic and CordonBleu checks, which look at
        /// the first card, the last card or the sequence of cards.
        /// </summary>
        public static void GetAllBurgerBonuses(List<LootenannyAltCard> burgerContents, out List<int> scores, out List<string> texts)
        {
            scores = new List<int>();
            texts = new List<string>();
            // All keywords are flattened into one list, with duplicates kept. This lets the
            // keyword-based checks count occurrences, such as four "Spicy" tags, across the whole
            // burger.
            List<string> burgerContentsKeywords = new List<string>();

            for (int i = 0; i < burgerContents.Count; ++i)
            {
                burgerContentsKeywords.AddRange(burgerContents[i].MyData.Keywords);
            }

            int score;
            string results;

            // uncomfortable but not unusuable
            if (BurgerBonus_NoPatty(burgerContentsKeywords, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            //IMPORTANT: The following three checks must be performed in priority order
            if (BurgerBonus_LettuceWrap(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }
            else if (BurgerBonus_BaconWrap(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }
            // uncomfortable but not unusuable
            else if (BurgerBonus_NoBun(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            // IMPORTANT: The following two checks must be performed in priority order
            if (BurgerBonus_TooSpicy(burgerContentsKeywords, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }
            else if (BurgerBonus_SoSpicy(burgerContentsKeywords, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }
            
            if (BurgerBonus_Variety(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            // IMPORTANT: The following three checks must be performed in priority order
            if (BurgerBonus_Vegan(burgerContents.Count, burgerContentsKeywords, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }
            else if (BurgerBonus_Vegetarian(burgerContents.Count, burgerContentsKeywords, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }
            else if (BurgerBonus_MeatLover(burgerContents.Count, burgerContentsKeywords, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            if (BurgerBonus_Basic(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            if (BurgerBonus_MapoTofu(burgerContentsKeywords, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            // IMPORTANT: The following two checks must be performed in priority order
            if (BurgerBonus_MessFree(burgerContents.Count, burgerContentsKeywords, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }
            else if (BurgerBonus_Saucy(burgerContentsKeywords, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            // The remaining checks each run on their own, so a single burger can collect several
            // of them. For example, bacon, lettuce, tomato and mayo with fries and egg can earn
            // both BLT and Breakfast.
            if (BurgerBonus_CordonBleu(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            if (BurgerBonus_Cheese(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            if (BurgerBonus_BLT(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            if (BurgerBonus_ThreeBean(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            if (BurgerBonus_FishAndChips(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            if (BurgerBonus_ChickenEgg(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            if (BurgerBonus_Breakfast(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }

            if (BurgerBonus_Chili(burgerContents, out score, out results))
            {
                scores.Add(score);
                texts.Add(results);
            }
        }

        // uncomfortable but not unusable
        public static bool BurgerBonus_NoPatty(List<string> burgerContentsKeywords, out int score, out string results)
        {
            score = -1;
            results = null;

            int count = burgerContentsKeywords.Where(k => k == "Patty").Count();
            if (count == 0)
            {
                score = -20;
                results = "BurgerBonus_NoPatty";
                return true;
            }
            return false;
        }

        // uncomfortable but not unusable
        public static bool BurgerBonus_NoBun(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            // Only a card named exactly Burger_TopBun counts as a bun, so a burger holding only
            // other bun cards is still penalised -50.
            int bunCount = burgerContents.Where(bc => bc.MyData.Name.Equals("Burger_TopBun")).Count();
            if (bunCount == 0)
            {
                score = -50;
                results = "BurgerBonus_NoBun";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_SoSpicy(List<string> burgerContentsKeywords, out int score, out string results)
        {
            score = -1;
            results = null;

            // Counts tag occurrences rather than cards, so one card carrying two "Spicy" tags is
            // enough.
            int count = burgerContentsKeywords.Where(k => k == "Spicy").Count();
            if (count >= 2)
            {
                score = 20;
                results = "BurgerBonus_SoSpicy";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_TooSpicy(List<string> burgerContentsKeywords, out int score, out string results)
        {
            score = -1;
            results = null;

            int count = burgerContentsKeywords.Where(k => k == "Spicy").Count();
            if (count >= 4)
            {
                score = 40;
                results = "BurgerBonus_TooSpicy";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_Variety(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            // The dictionary serves as a set of names. Its byte value is never read. For example,
            // 9 cards including two Burger_Bacon give 8 unique names, which qualifies.
            Dictionary<string, byte> uniqueIngredients = new Dictionary<string, byte>();
            for (int i = 0; i < burgerContents.Count; ++i)
            {
                if (!uniqueIngredients.ContainsKey(burgerContents[i].MyData.Name))
                {
                    uniqueIngredients.Add(burgerContents[i].MyData.Name, 1);
                }
            }
            if (uniqueIngredients.Keys.Count >= 8)
            {
                score = 30;
                results = "BurgerBonus_Variety";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_Vegetarian(int burgerSize, List<string> burgerContentsKeywords, out int score, out string results)
        {
            score = -1;
            results = null;

            // Burgers of 3 or fewer cards never qualify, no matter what they contain.
            if (burgerSize <= 3)
            {
                return false;
            }
            bool hasPatty = burgerContentsKeywords.Where(bc => bc == "Patty").Count() > 0;
            // A single "Meat" tag anywhere disqualifies the burger. This is a separate tag from
            // the "NonVegan" tag used by the vegan check.
            bool hasMeat = burgerContentsKeywords.Contains("Meat");

            if (hasPatty && !hasMeat)
            {
                score = 20;
                results = "BurgerBonus_Vegetarian";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_Vegan(int burgerSize, List<string> burgerContentsKeywords, out int score, out string results)
        {
            score = -1;
            results = null;

            if (burgerSize <= 3)
            {
                return false;
            }
            bool hasPatty = burgerContentsKeywords.Where(bc => bc == "Patty").Count() > 0;
            // Despite the variable name, this tests the "NonVegan" tag, not "Meat".
            bool hasMeat = burgerContentsKeywords.Contains("NonVegan");

            if (hasPatty && !hasMeat)
            {
                score = 40;
                results = "BurgerBonus_Vegan";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_MeatLover(int burgerSize, List<string> burgerContentsKeywords, out int score, out string results)
        {
            score = -1;
            results = null;

            if (burgerSize <= 3)
            {
                return false;
            }
            // Needs at least 3 "Meat" tag occurrences, with no "Veggie" and no "MeatSubstitute"
            // tag anywhere. Two meat cards are not enough.
            int meatCount = burgerContentsKeywords.Where(bc => bc == "Meat").Count();
            bool hasVeggie = burgerContentsKeywords.Contains("Veggie");
            bool hasMeatSubstitute = burgerContentsKeywords.Contains("MeatSubstitute");

            if (meatCount > 2 && !hasVeggie && !hasMeatSubstitute)
            {
                score = 50;
                results = "BurgerBonus_MeatLover";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_Basic(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            // Requires exactly 4 cards. Unlike the keyword checks, the counts below count cards
            // that contain a tag. So one card tagged Sauce twice still counts as 1, and two sauce
            // cards make the check fail.
            if (burgerContents.Count != 4)
            {
                return false;
            }
            int pattyCount = burgerContents.Where(bc => bc.MyData.Keywords.Contains("Patty")).Count();
            int sauceCount = burgerContents.Where(bc => bc.MyData.Keywords.Contains("Sauce")).Count();

            // The last card must be Burger_TopBun. Together with one patty card and one sauce
            // card, this leaves room for exactly one other card.
            if (pattyCount == 1 && sauceCount == 1 && burgerContents[burgerContents.Count - 1].MyData.Name.Equals("Burger_TopBun"))
            {
                score = 40;
                results = "BurgerBonus_Basic";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_MapoTofu(List<string> burgerContentsKeywords, out int score, out string results)
        {
            score = -1;
            results = null;

            // Each tag may come from any card, and a single card carrying several of them
            // satisfies several conditions at once.
            bool hasPork = burgerContentsKeywords.Contains("Pork");
            bool hasSoy = burgerContentsKeywords.Contains("Soy");
            bool hasSpicy = burgerContentsKeywords.Contains("Spicy");
            if (hasPork && hasSoy && hasSpicy)
            {
                score = 40;
                results = "BurgerBonus_MapoTofu";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_LettuceWrap(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            // Needs at least two cards, so the first and last positions are different cards.
            if (burgerContents.Count < 2)
            {
                return false;
            }

            bool hasLettuce = burgerContents[0].MyData.Name.Equals("Burger_Lettuce");
            if (hasLettuce)
            {
                // && binds tighter than ||, so this reads as (last card is lettuce) or
                // (second-to-last card is lettuce and the last card is the top bun). For example,
                // [Lettuce, Patty, Lettuce, TopBun] passes through the second form.
                if (burgerContents.Count >= 2 && burgerContents[burgerContents.Count - 1].MyData.Name.Equals("Burger_Lettuce") || // FrontLettuce / BackLettuce
                    burgerContents.Count >= 3 && burgerContents[burgerContents.Count - 2].MyData.Name.Equals("Burger_Lettuce") && burgerContents[burgerContents.Count - 1].MyData.Name.Equals("Burger_TopBun")) // BothLettuce
                {
                    score = 60;
                    results = "BurgerBonus_LettuceWrap";
                    return true;
                }
            }
            return false;
        }

        public static bool BurgerBonus_MessFree(int burgerSize, List<string> burgerContentsKeywords, out int score, out string results)
        {
            score = -1;
            results = null;
            // A burger of 4 or more cards with no "Messy" tag passes. Smaller burgers fail even if
            // none of their cards is messy.
            if (burgerSize < 4)
            {
                return false;
            }
            if (!burgerContentsKeywords.Contains("Messy"))
            {
                score = 40;
                results = "BurgerBonus_MessFree";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_Saucy(List<string> burgerContentsKeywords, out int score, out string results)
        {
            score = -1;
            results = null;
            // Counts occurrences of the "Sauce" tag, so 3 tags spread across any cards are enough.
            int sauceCount = burgerContentsKeywords.Where(k => k.Equals("Sauce")).Count();
            if (sauceCount >= 3)
            {
                score = 20;
                results = "BurgerBonus_Saucy";
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans the cards in order and earns 200 only when two Burger_Chicken cards enclose
        /// exactly one pork card and one cheese card, with nothing else between them. For example,
        /// [Chicken, Ham, Swiss, Chicken] passes, while [Chicken, Ham, Swiss, Lettuce, Chicken]
        /// fails.
        /// </summary>
        public static bool BurgerBonus_CordonBleu(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            bool hasChicken = false;
            int porkCount = 0, cheeseCount = 0, otherCount = 0;

            for (int i = 0; i < burgerContents.Count; ++i)
            {
                LootenannyAltCard card = burgerContents[i];
                if (card.MyData.Name.Equals("Burger_Chicken"))
                {
                    if (!hasChicken)
                    {
                        hasChicken = true;
                    }
                    else if (porkCount == 1 && cheeseCount == 1 && otherCount == 0)
                    {
                        score = 200;
                        results = "BurgerBonus_CordonBleu";
                        return true;
                    }
                    // Every chicken card clears the counters, so each pair of neighbouring
                    // chickens is judged separately. Cards before the first chicken never count,
                    // and if a second chicken fails, it becomes the start of the next window.
                    porkCount = 0; // reset the pork count for another chicken patty
                    cheeseCount = 0; // reset the cheese count for another chicken patty
                    otherCount = 0; // reset the count for another chicken patty
                }
                else if (card.MyData.Keywords.Contains("Pork"))
                {
                    ++porkCount;
                }
                else if (card.MyData.Keywords.Contains("Cheese"))
                {
                    ++cheeseCount;
                }
                else
                {
                    ++otherCount;
                }
            }
            return false;
        }

        public static bool BurgerBonus_Cheese(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            Dictionary<string, byte> cheeses = new Dictionary<string, byte>();
            for (int i = 0; i < burgerContents.Count; ++i)
            {
                // Distinct card names tagged "Cheese" are collected, so two cards of the same
                // cheese count once.
                if (burgerContents[i].MyData.Keywords.Contains("Cheese") && !cheeses.ContainsKey(burgerContents[i].MyData.Name))
                {
                    cheeses.Add(burgerContents[i].MyData.Name, 1);
                }
            }
            // The number of cheeses must be exactly 3. Four different cheeses earn nothing.
            if (cheeses.Keys.Count == 3)
            {
                score = 60;
                results = "BurgerBonus_Cheese";
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same positional rule as LettuceWrap, with Burger_Bacon in place of lettuce:
        /// bacon first, and bacon last or bacon just under a final Burger_TopBun. It is reached
        /// only when LettuceWrap fails.
        /// </summary>
        public static bool BurgerBonus_BaconWrap(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            if (burgerContents.Count < 2)
            {
                return false;
            }

            bool hasBacon = burgerContents[0].MyData.Name.Equals("Burger_Bacon");
            if (hasBacon)
            {
                if (burgerContents.Count >= 2 && burgerContents[burgerContents.Count - 1].MyData.Name.Equals("Burger_Bacon") ||
                    burgerContents.Count >= 3 && burgerContents[burgerContents.Count - 2].MyData.Name.Equals("Burger_Bacon") && burgerContents[burgerContents.Count - 1].MyData.Name.Equals("Burger_TopBun"))
                {
                    score = 60;
                    results = "BurgerBonus_BaconWrap";
                    return true;
                }
            }
            return false;
        }

        public static bool BurgerBonus_BLT(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            // Matches on names only, in any position. Duplicates are harmless, because each flag
            // is only ever set to true.
            bool hasBacon = false, hasLettuce = false, hasTomato = false, hasMayo = false;
            for (int i = 0; i < burgerContents.Count; ++i)
            {
                string name = burgerContents[i].MyData.Name;
                if (name.Equals("Burger_Bacon"))
                {
                    hasBacon = true;
                }
                else if (name.Equals("Burger_Lettuce"))
                {
                    hasLettuce = true;
                }
                else if (name.Equals("Burger_Tomato"))
                {
                    hasTomato = true;
                }
                else if (name.Equals("Burger_Mayo"))
                {
                    hasMayo = true;
                }
            }
            if (hasBacon && hasLettuce && hasTomato && hasMayo)
            {
                score = 60;
                results = "BurgerBonus_BLT";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_ThreeBean(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            bool hasBlackBean = false, hasStickyBean = false, hasMagicBean = false;
            for (int i = 0; i < burgerContents.Count; ++i)
            {
                string name = burgerContents[i].MyData.Name;
                if (name.Equals("Burger_BlackBean"))
                {
                    hasBlackBean = true;
                }
                else if (name.Equals("Burger_Soy") || name.Equals("Burger_Tofu"))
                {
                    hasStickyBean = true;
                }
                else if (name.Equals("Burger_Lentil"))
                {
                    hasMagicBean = true;
                }
            }
            if (hasBlackBean && hasStickyBean && hasMagicBean)
            {
                score = 33;
                results = "BurgerBonus_ThreeBean";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_FishAndChips(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            // Burger_Mayo is also used by BLT, so one mayo card can count toward both bonuses.
            bool hasCod = false, hasFries = false, hasMayo = false;
            for (int i = 0; i < burgerContents.Count; ++i)
            {
                string name = burgerContents[i].MyData.Name;
                if (name.Equals("Burger_Cod"))
                {
                    hasCod = true;
                }
                else if (name.Equals("Burger_Fries"))
                {
                    hasFries = true;
                }
                else if (name.Equals("Burger_Mayo"))
                {
                    hasMayo = true;
                }
            }
            if (hasCod && hasFries && hasMayo)
            {
                score = 30;
                results = "BurgerBonus_FishAndChips";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_ChickenEgg(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            // One Burger_Chicken card and one Burger_Egg card anywhere earn 20.
            bool hasChicken = false, hasEgg = false;
            for (int i = 0; i < burgerContents.Count; ++i)
            {
                string name = burgerContents[i].MyData.Name;
                if (name.Equals("Burger_Chicken"))
                {
                    hasChicken = true;
                }
                else if (name.Equals("Burger_Egg"))
                {
                    hasEgg = true;
                }
            }
            if (hasChicken && hasEgg)
            {
                score = 20;
                results = "BurgerBonus_ChickenEgg";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_Breakfast(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            // Shares Burger_Fries with FishAndChips and Burger_Egg with ChickenEgg. Each check
            // reads the cards on its own, so these shared cards can trigger several bonuses.
            bool hasFries = false, hasEgg = false, hasBacon = false;
            for (int i = 0; i < burgerContents.Count; ++i)
            {
                string name = burgerContents[i].MyData.Name;
                if (name.Equals("Burger_Fries"))
                {
                    hasFries = true;
                }
                else if (name.Equals("Burger_Egg"))
                {
                    hasEgg = true;
                }
                else if (name.Equals("Burger_Bacon"))
                {
                    hasBacon = true;
                }
            }
            if (hasFries && hasEgg && hasBacon)
            {
                score = 40;
                results = "BurgerBonus_Breakfast";
                return true;
            }
            return false;
        }

        public static bool BurgerBonus_Chili(List<LootenannyAltCard> burgerContents, out int score, out string results)
        {
            score = -1;
            results = null;

            bool hasBlackBean = false, hasRedStuff = false, hasSpicy = false, hasOnion = false;
            for (int i = 0; i < burgerContents.Count; ++i)
            {
                string name = burgerContents[i].MyData.Name;
                if (name.Equals("Burger_BlackBean"))
                {
                    hasBlackBean = true;
                }
                else if (name.Equals("Burger_Tomato") || name.Equals("Burger_Ketchup"))
                {
                    hasRedStuff = true;
                }
                else if (name.Equals("Burger_Onion"))
                {
                    hasOnion = true;
                }
                else if (burgerContents[i].MyData.Keywords.Contains("Spicy"))
                {
                    hasSpicy = true;
                }
            }
            if (hasBlackBean && hasRedStuff && hasSpicy && hasOnion)
            {
                score = 40;
                results = "BurgerBonus_Chili";
                return true;
            }
            return false;
        }
    }
}
