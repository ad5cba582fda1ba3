/*
 * Reshapes Persian text for a Unity UI Text label that lays glyphs out left to right. Each letter
 * gets a contextual glyph chosen from its neighbours, and digits become Arabic-Indic digits. The
 * character order is reversed so the text reads right to left, while runs of ASCII characters and
 * digits keep their own left-to-right order. FixText does the per-string work using five static
 * tables that InitChars fills on the first call. FixMultiline, for labels that wrap, shapes word
 * by word and measures the label's preferredHeight to decide where lines break, overwriting the
 * label's text while it measures.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;


namespace UnityPersianSupport
{
    /// <summary>
    /// The form a character is rendered in; ReplaceChar uses this value to pick the lookup table.
    /// </summary>
    enum CharState
    {
        init,
        middle,
        final,
        isolated,
        number
    }

    public class PersianFixer
    {
        /// <summary>
        /// Lookup tables keyed by code point, shared by all calls. Keys 48..57 and 1632..1641 in
        /// numbers both map to '٠'..'٩'. The other tables map a letter to its glyph for that form.
        /// </summary>
        static Dictionary<int, char> numbers;
        static Dictionary<int, char> init;
        static Dictionary<int, char> final;
        static Dictionary<int, char> middle;
        static Dictionary<int, char> isolate;


        /// <summary>
        /// Set before InitChars runs, so the tables are built on the first FixText call only and
        /// later calls reuse them.
        /// </summary>
        static bool isCharsInitialized = false;
        /// <summary>
        /// A letter next to one of these characters gets no join on that side. Line breaks and tabs
        /// are not in this set, so they count as ordinary neighbours.
        /// </summary>
        static bool CheckSeparator(char input)
        {
            return (input == ' ' || input == '!' || input == '.' || input == '،' || input == '?' || input == '؟');
        }

        /// <summary>
        /// When the previous character is one of these letters, the current letter is shaped as if
        /// it started a word (init or isolated), so no join is drawn from them to the next letter.
        /// </summary>
        static bool CheckSpecific(char input)
        {
            return (input == 'آ' || input == 'أ' || input == 'ا' || input == 'د' || input == 'ذ' || input == 'ر'
                || input == 'ز' || input == 'و' || input == 'ژ');
        }

        /// <summary>
        /// Needs non-null rawText and text. With Overflow the label never wraps, so the whole
        /// string is shaped in one call. Otherwise each line is rebuilt word by word. When a line
        /// has more than one word, the label is left holding the last string measured, not the
        /// returned value.
        /// </summary>
        public static string FixMultiline(string rawText, Text text)
        {
            if (text.horizontalOverflow == HorizontalWrapMode.Overflow)
                return FixText(rawText);
            else
            {
                string finalString = string.Empty;
                string[] lines = rawText.Split(new char[] { '\n' });
                foreach (var line in lines)
                {
                    string tempLine = string.Empty;
                    // Splits on single spaces only, so two spaces in a row give an empty word.
                    // FixText("") returns "", so that word adds an extra space.
                    string[] words = line.Split(new char[] { ' ' });

                    // The first word is placed without measuring, so a single word wider than the
                    // label still stays on its own line.
                    tempLine += FixText(words[0]);

                    for (int i = 1; i < words.Length; i++)
                    {
                        // The height is measured on the line so far, which the label already
                        // holds unless the line just began. A rise in preferredHeight after adding
                        // the word means the line wrapped in the label, so the line is closed
                        // before this word.
                        if (text.text != tempLine)
                        {
                            text.text = tempLine;
                            text.Rebuild(CanvasUpdate.Prelayout);
                        }
                        float lastHeight = text.preferredHeight;

                        // Each new word is prepended, so words A, B, C become "C B A". In a
                        // left-to-right label the first word then sits at the right end.
                        text.text = FixText(words[i]) + " " + tempLine;
                        text.Rebuild(CanvasUpdate.Prelayout);

                        if (text.preferredHeight > lastHeight)
                        {
                            // The finished line is closed with '\n' and the word that caused the
                            // wrap starts the next line.
                            finalString += tempLine + "\n";
                            tempLine = FixText(words[i]);
                        }
                        else
                            tempLine = FixText(words[i]) + " " + tempLine;

                    }
                    // Every line, the last included, gets a '\n', and the next step removes the
                    // final one. Empty rawText gives one empty line, "\n", which is trimmed to "".
                    finalString += tempLine + "\n";
                }
                finalString = finalString.Remove(finalString.Length - 1);

                return finalString;
            }
        }

        /// <summary>
        /// Works in two passes. First, each character's form is chosen from its neighbours in input
        /// order and stored at the same index. Then the array is walked backwards to reverse it,
        /// and ASCII and digit runs are swapped for placeholders and restored afterwards. Empty
        /// input returns "".
        /// </summary>
        public static string FixText(string input, bool ignored = false)
        {
            if (!isCharsInitialized)
            {
                isCharsInitialized = true;
                InitChars();
            }

            char[] inputChars = input.ToCharArray();
            char[] toReturnChars = new char[inputChars.Length];

            List<char> characters = new List<char>();

            for (int i = 0; i < inputChars.Length; i++)
            {

                // Digits take the number form whatever their position, but to a neighbouring
                // letter they still count as an ordinary joining character.
                if (IsNumericChar(inputChars[i]))
                {
                    toReturnChars[i] = ReplaceChar(inputChars[i], CharState.number);
                }
                else if (i + 1 == inputChars.Length)
                {
                    // Last character: it is isolated if it stands alone or follows a separator or
                    // a listed letter. Otherwise it takes the final form. For example, in "با" the
                    // ا follows ب, so it becomes final 'ﺎ'.
                    if (inputChars.Length == 1)
                    {
                        toReturnChars[i] = ReplaceChar(inputChars[i], CharState.isolated);
                    }
                    else if (CheckSeparator(inputChars[i - 1]) || CheckSpecific(inputChars[i - 1]))
                    {
                        toReturnChars[i] = ReplaceChar(inputChars[i], CharState.isolated);
                    }
                    else
                    {
                        toReturnChars[i] = ReplaceChar(inputChars[i], CharState.final);
                    }

                }
                else
                {
                    // First character of a longer string: init form unless the next character is a
                    // separator. A listed letter still takes init here, and its init entry is its
                    // isolated glyph.
                    if (i == 0)
                    {
                        if (!CheckSeparator(inputChars[i + 1]))
                        {
                            toReturnChars[i] = ReplaceChar(inputChars[i], CharState.init);
                        }
                        else
                        {
                            toReturnChars[i] = ReplaceChar(inputChars[i], CharState.isolated);
                        }

                    }
                    else
                    {
                        // An interior character before a separator is shaped as a word end, using
                        // the same rule as the last character.
                        if (CheckSeparator(inputChars[i + 1]))
                        {
                            if (CheckSeparator(inputChars[i - 1]) || CheckSpecific(inputChars[i - 1]))
                            {
                                toReturnChars[i] = ReplaceChar(inputChars[i], CharState.isolated);
                            }
                            else
                            {
                                toReturnChars[i] = ReplaceChar(inputChars[i], CharState.final);
                            }
                        }
                        else
                        {
                            // Interior character followed by a non-separator: it takes init after
                            // a separator or a listed letter, otherwise middle. Tracing "کتاب": ک
                            // is init 'ﻛ'; ت is middle 'ﺘ'; ا is middle 'ﺎ' (the same glyph as its
                            // final form); ب follows listed ا, so it is isolated 'ﺏ'.
                            if (CheckSeparator(inputChars[i - 1]))
                            {
                                if (CheckSeparator(inputChars[i + 1]))
                                {
                                    toReturnChars[i] = ReplaceChar(inputChars[i], CharState.isolated);
                                }
                                else
                                {
                                    toReturnChars[i] = ReplaceChar(inputChars[i], CharState.init);
                                }

                            }
                            else
                            {
                                if (CheckSpecific(inputChars[i + 1]))
                                {
                                    if (CheckSeparator(inputChars[i - 1]) || CheckSpecific(inputChars[i - 1]))
                                    {
                                        toReturnChars[i] = ReplaceChar(inputChars[i], CharState.init);
                                    }
                                    else
                                    {
                                        toReturnChars[i] = ReplaceChar(inputChars[i], CharState.middle);
                                    }

                                }
                                else
                                {
                                    if (CheckSpecific(inputChars[i - 1]))
                                    {
                                        if (CheckSeparator(inputChars[i + 1]))
                                        {
                                            toReturnChars[i] = ReplaceChar(inputChars[i], CharState.isolated);

                                        }
                                        else
                                        {
                                            toReturnChars[i] = ReplaceChar(inputChars[i], CharState.init);
                                        }


                                    }
                                    else
                                    {

                                        toReturnChars[i] = ReplaceChar(inputChars[i], CharState.middle);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // runs holds each run's text in the order the backward walk meets it. counter counts
            // the placeholders written.
            List<string> runs = new List<string>();
            string run = "";
            int counter = 0;



            // Walking from the end reverses the string, so the first character in logical order is
            // emitted last and shows at the right.
            for (int i = toReturnChars.Length - 1; i >= 0; i--)
            {
                char toReturnChar = toReturnChars[i];
                int toReturnCharUnicode = toReturnChar;

                // A run is made of printable ASCII 32..126, which includes space, Latin letters
                // and '!', '.', '?', or of codes 1632..1641, the keys of the '٠'..'٩' table. After
                // shaping, all digits fall in that second range. A lone space between Persian
                // words forms a one-character run. The Arabic comma and question mark are outside
                // both ranges, so they are reversed like letters.
                if (toReturnCharUnicode <= 126 && toReturnCharUnicode >= 32 || toReturnCharUnicode <= 1641 && toReturnCharUnicode >= 1632)
                {
                    if (string.IsNullOrEmpty(run))
                    {
                        // The first character of a new run emits one '¿' placeholder and bumps
                        // counter. The run's text collects in run and is pushed to runs
                        // when the run ends. A literal '¿' in the input would later be taken as a
                        // placeholder.
                        characters.Add('¿');
                        counter++;
                    }
                    run += toReturnChar;
                }
                else
                {
                    // Any other character closes the open run and is emitted directly, so runs and
                    // characters stay in step.
                    if (!(string.IsNullOrEmpty(run)))
                    {
                        runs.Add(run);
                    }
                    run = "";
                    characters.Add(toReturnChar);
                }
            }


            // A run that reaches the start of the input is still open when the loop ends, so it is
            // pushed here.
            if (!string.IsNullOrEmpty(run))
            {
                runs.Add(run);
            }


            string finalString = "";
            // '\0' entries, which ReplaceChar returns for code 8204, are dropped here, so that
            // character leaves no trace in the output.
            for (int i = 0; i < characters.Count; i++)
            {

                if (characters[i] != '\0')
                    finalString += characters[i];
            }


            // Placeholders are filled in left to right, and runs holds the runs in that same
            // order, so the first '¿' found always takes runs[0]. Each run was gathered
            // while walking backwards, so it is reversed again here. For example, input "12" is
            // gathered as "٢١" and restored to "١٢".
            for (int i = 0; i < counter; i++)
            {
                for (int idx = 0; idx < finalString.Length; idx++)
                {
                    if (finalString[idx] == '¿')
                    {
                        string s = "";
                        string num = runs[0];
                        runs.RemoveAt(0);
                        for (int j = 0; j < num.Length; j++)
                        {
                            s += num[num.Length - 1 - j];
                        }

                        // Only the first remaining '¿' is replaced on each pass. Each pass rescans
                        // and rebuilds the string, so the cost grows with the run count times the
                        // length.
                        finalString = finalString.Remove(idx, 1).Insert(idx, s);
                        break;
                    }
                }
            }

            return finalString;
        }



        /// <summary>
        /// Creates fresh dictionaries on each call, so calling it again rebuilds the tables rather
        /// than adding duplicate keys to them.
        /// </summary>
        private static void InitChars()
        {
            numbers = new Dictionary<int, char>();
            init = new Dictionary<int, char>();
            final = new Dictionary<int, char>();
            middle = new Dictionary<int, char>();
            isolate = new Dictionary<int, char>();

            #region Number
            // IsNumericChar treats all twenty keys as digits, so ASCII digits and Arabic-Indic
            // digits both come out as '٠'..'٩'.
            numbers.Add(1632, '٠');
            numbers.Add(1633, '١');
            numbers.Add(1634, '٢');
            numbers.Add(1635, '٣');
            numbers.Add(1636, '٤');
            numbers.Add(1637, '٥');
            numbers.Add(1638, '٦');
            numbers.Add(1639, '٧');
            numbers.Add(1640, '٨');
            numbers.Add(1641, '٩');

            numbers.Add(48, '٠');
            numbers.Add(49, '١');
            numbers.Add(50, '٢');
            numbers.Add(51, '٣');
            numbers.Add(52, '٤');
            numbers.Add(53, '٥');
            numbers.Add(54, '٦');
            numbers.Add(55, '٧');
            numbers.Add(56, '٨');
            numbers.Add(57, '٩');
            #endregion

            #region Init
            // The four letter tables share one key set. Code points 1705/1603, 1607/1726 and
            // 1740/1610 share glyphs in every table; 1569/1574 share them only in init and middle.
            // For each letter that CheckSpecific lists, the init glyph equals its isolate glyph.
            init.Add(1570, 'ﺁ');//آ
            init.Add(1575, 'ﺍ');//ا
            init.Add(1576, 'ﺑ');//ب
            init.Add(1662, 'ﭘ');//پ
            init.Add(1578, 'ﺗ');//ت
            init.Add(1579, 'ﺛ');//ث
            init.Add(1580, 'ﺟ');//ج
            init.Add(1670, 'ﭼ');//چ
            init.Add(1581, 'ﺣ');//ح
            init.Add(1582, 'ﺧ');//خ
            init.Add(1583, 'ﺩ');//د
            init.Add(1584, 'ﺫ');//ذ
            init.Add(1585, 'ﺭ');//ر
            init.Add(1586, 'ﺯ');//ز
            init.Add(1688, 'ﮊ');//ژ
            init.Add(1587, 'ﺳ');//س
            init.Add(1588, 'ﺷ');//ش
            init.Add(1589, 'ﺻ');//ص
            init.Add(1590, 'ﺿ');//ض
            init.Add(1591, 'ﻃ');//ط
            init.Add(1592, 'ﻇ');//ظ
            init.Add(1593, 'ﻋ');//ع
            init.Add(1594, 'ﻏ');//غ
            init.Add(1601, 'ﻓ');//ف
            init.Add(1602, 'ﻗ');//ق
            init.Add(1705, 'ﻛ');//ک
            init.Add(1603, 'ﻛ');//ک
            init.Add(1711, 'ﮔ');//گ
            init.Add(1604, 'ﻟ');//ل
            init.Add(1605, 'ﻣ');//م
            init.Add(1606, 'ﻧ');//ن
            init.Add(1608, 'ﻭ');//و
            init.Add(1607, 'ﻫ');//ه
            init.Add(1726, 'ﻫ');//ه
            init.Add(1740, 'ﻳ');//ی
            init.Add(1610, 'ﻳ');//ی
            init.Add(1571, 'ﺃ');//أ
            init.Add(1569, 'ﺋ');//ئ
            init.Add(1574, 'ﺋ');//ئ
            #endregion

            #region Middle
            // For each letter that CheckSpecific lists, the middle glyph equals its final glyph,
            // so these letters never show a join on their left side.
            middle.Add(1570, 'ﺁ');//آ
            middle.Add(1575, 'ﺎ');//ا
            middle.Add(1576, 'ﺒ');//ب
            middle.Add(1662, 'ﭙ');//پ
            middle.Add(1578, 'ﺘ');//ت
            middle.Add(1579, 'ﺜ');//ث
            middle.Add(1580, 'ﺠ');//ج
            middle.Add(1670, 'ﭽ');//چ
            middle.Add(1581, 'ﺤ');//ح
            middle.Add(1582, 'ﺨ');//خ
            middle.Add(1583, 'ﺪ');//د
            middle.Add(1584, 'ﺬ');//ذ
            middle.Add(1585, 'ﺮ');//ر
            middle.Add(1586, 'ﺰ');//ز
            middle.Add(1688, 'ﮋ');//ژ
            middle.Add(1587, 'ﺴ');//س
            middle.Add(1588, 'ﺸ');//ش
            middle.Add(1589, 'ﺼ');//ص
            middle.Add(1590, 'ﻀ');//ض
            middle.Add(1591, 'ﻄ');//ط
            middle.Add(1592, 'ﻈ');//ظ
            middle.Add(1593, 'ﻌ');//ع
            middle.Add(1594, 'ﻐ');//غ
            middle.Add(1601, 'ﻔ');//ف
            middle.Add(1602, 'ﻘ');//ق
            middle.Add(1705, 'ﻜ');//ک
            middle.Add(1603, 'ﻜ');//ک
            middle.Add(1711, 'ﮕ');//گ
            middle.Add(1604, 'ﻠ');//ل
            middle.Add(1605, 'ﻤ');//م
            middle.Add(1606, 'ﻨ');//ن
            middle.Add(1608, 'ﻮ');//و
            middle.Add(1607, 'ﻬ');//ه
            middle.Add(1726, 'ﻬ');//ه
            middle.Add(1740, 'ﻴ');//ی
            middle.Add(1610, 'ﻴ');//ی
            middle.Add(1571, 'ﺄ');//أ
            middle.Add(1569, 'ﺌ');//ئ
            middle.Add(1574, 'ﺌ');//ئ


            #endregion

            #region final
            // A key missing from this table would make the final form fall back to the raw
            // character in ReplaceChar.
            final.Add(1570, 'ﺁ');//آ
            final.Add(1575, 'ﺎ');//ا
            final.Add(1576, 'ﺐ');//ب
            final.Add(1662, 'ﭗ');//پ
            final.Add(1578, 'ﺖ');//ت
            final.Add(1579, 'ﺚ');//ث
            final.Add(1580, 'ﺞ');//ج
            final.Add(1670, 'ﭻ');//چ
            final.Add(1581, 'ﺢ');//ح
            final.Add(1582, 'ﺦ');//خ
            final.Add(1583, 'ﺪ');//د
            final.Add(1584, 'ﺬ');//ذ
            final.Add(1585, 'ﺮ');//ر
            final.Add(1586, 'ﺰ');//ز
            final.Add(1688, 'ﮋ');//ژ
            final.Add(1587, 'ﺲ');//س
            final.Add(1588, 'ﺶ');//ش
            final.Add(1589, 'ﺺ');//ص
            final.Add(1590, 'ﺾ');//ض
            final.Add(1591, 'ﻂ');//ط
            final.Add(1592, 'ﻆ');//ظ
            final.Add(1593, 'ﻊ');//ع
            final.Add(1594, 'ﻎ');//غ
            final.Add(1601, 'ﻒ');//ف
            final.Add(1602, 'ﻖ');//ق
            final.Add(1705, 'ﮏ');//ک
            final.Add(1603, 'ﮏ');//ک
            final.Add(1711, 'ﮓ');//گ
            final.Add(1604, 'ﻞ');//ل
            final.Add(1605, 'ﻢ');//م
            final.Add(1606, 'ﻦ');//ن
            final.Add(1608, 'ﻮ');//و
            final.Add(1607, 'ﻪ');//ه
            final.Add(1726, 'ﻪ');//ه
            final.Add(1740, 'ﻰ');//ی
            final.Add(1610, 'ﻰ');//ی
            final.Add(1571, 'ﺄ');//أ
            final.Add(1569, 'ﺀ');//ء
            final.Add(1574, 'ﺊ');//ئ
            #endregion

            #region Isolated
            isolate.Add(1570, 'ﺁ');//آ
            isolate.Add(1575, 'ﺍ');//ا
            isolate.Add(1576, 'ﺏ');//ب
            isolate.Add(1662, 'ﭖ');//پ
            isolate.Add(1578, 'ﺕ');//ت
            isolate.Add(1579, 'ﺙ');//ث
            isolate.Add(1580, 'ﺝ');//ج
            isolate.Add(1670, 'ﭺ');//چ
            isolate.Add(1581, 'ﺡ');//ح
            isolate.Add(1582, 'ﺥ');//خ
            isolate.Add(1583, 'ﺩ');//د
            isolate.Add(1584, 'ﺫ');//ذ
            isolate.Add(1585, 'ﺭ');//ر
            isolate.Add(1586, 'ﺯ');//ز
            isolate.Add(1688, 'ﮊ');//ژ
            isolate.Add(1587, 'ﺱ');//س
            isolate.Add(1588, 'ﺵ');//ش
            isolate.Add(1589, 'ﺹ');//ص
            isolate.Add(1590, 'ﺽ');//ض
            isolate.Add(1591, 'ﻁ');//ط
            isolate.Add(1592, 'ﻅ');//ظ
            isolate.Add(1593, 'ﻉ');//ع
            isolate.Add(1594, 'ﻍ');//غ
            isolate.Add(1601, 'ﻑ');//ف
            isolate.Add(1602, 'ﻕ');//ق
            isolate.Add(1705, 'ﮎ');//ک
            isolate.Add(1603, 'ﮎ');//ک
            isolate.Add(1711, 'ﮒ');//گ
            isolate.Add(1604, 'ﻝ');//ل
            isolate.Add(1605, 'ﻡ');//م
            isolate.Add(1606, 'ﻥ');//ن
            isolate.Add(1608, 'ﻭ');//و
            isolate.Add(1607, 'ﻩ');//ه
            isolate.Add(1726, 'ﻩ');//ه
            isolate.Add(1740, 'ﻯ');//ی
            isolate.Add(1610, 'ﻯ');//ی
            isolate.Add(1571, 'ﺃ');//أ
            isolate.Add(1569, 'ﺀ');//ء
            isolate.Add(1574, 'ﺉ');//ئ
            #endregion
        }

        /// <summary>
        /// Matches both the ASCII digits and the Arabic-Indic digits, because numbers is keyed by
        /// both.
        /// </summary>
        private static bool IsNumericChar(int unicode)
        {
            return numbers.ContainsKey(unicode);
        }

        /// <summary>
        /// Looks up the table for the given state. A code point not in that table is returned
        /// unchanged, so Latin letters, punctuation and unlisted characters pass through. Code 8204
        /// becomes '\0' before any lookup, whatever the state.
        /// </summary>
        private static char ReplaceChar(int unicode, CharState _state)
        {
            if ((ushort)unicode == 8204)
            {
                return '\0';
            }

            switch (_state)
            {
                case CharState.init:
                    if (init.ContainsKey(unicode))
                    {
                        return init[unicode];
                    }

                    return (char)unicode;

                case CharState.middle:
                    if (middle.ContainsKey(unicode))
                    {
                        return middle[unicode];
                    }

                    return (char)unicode;

                case CharState.final:
                    if (final.ContainsKey(unicode))
                    {
                        return final[unicode];
                    }

                    return (char)unicode;

                case CharState.isolated:
                    if (isolate.ContainsKey(unicode))
                    {
                        return isolate[unicode];
                    }

                    return (char)unicode;

                case CharState.number:
                    if (numbers.ContainsKey(unicode))
                    {
                        return numbers[unicode];
                    }

                    return (char)unicode;

                default:
                    // Reached only for a CharState value outside the five declared ones.
                    return '*';
            }
        }
    }
}
