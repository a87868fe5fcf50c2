/*
 * Classifies counter increment strings by numeric base and rewrites integer increments in a base's
 * digit alphabet. Each base is a string of its digits in sequenceDict. The Is... checks accept a
 * string only if every character appears in that base's digits. CSCounterTypeByValue tries those
 * checks in a fixed order to pick the base, and ConvertLvIncrementToCs uses the same digit strings
 * to encode a value.
 */
using System.Collections.Generic;
using System;
using static LvConverter.LvConstants;

namespace LvConverter
{
    public class CounterUtils
    {
        public static string Sequence(CSCounterType csBase)
        {
            // The dictionary indexer throws KeyNotFoundException for a counter type with no entry
            // in sequenceDict.
            return sequenceDict[csBase];
        }

        private static bool DataContainsOneDot(string data)
        {
            return DataContainsOneSymbol(data, '.');
        }

        private static bool DataContainsOneComma(string data)
        {
            return DataContainsOneSymbol(data, ',');
        }

        /// <summary>
        /// Returns true only for exactly one occurrence; zero, or two or more, give false.
        /// </summary>
        private static bool DataContainsOneSymbol(string data, char symbol)
        {
            int count = 0;
            foreach (var c in data)
            {
                if (c == symbol)
                {
                    count++;
                }
            }
            return count == 1;
        }

        public static bool IsDecimal(string data)
        {
            // One leading sign is dropped, then a single dot or single comma is removed, so "-1.5"
            // checks as "15" and passes. "1.2.3" keeps its dots and fails. A lone sign or "."
            // leaves an empty string, which the next check rejects.
            var tempStr = data.StartsWith("+") || data.StartsWith("-") ? data.Substring(1) : data;

            if (DataContainsOneDot(tempStr) || DataContainsOneComma(tempStr))
            {
                tempStr = tempStr.Replace(".", "");
                tempStr = tempStr.Replace(",", "");
            }

            if (string.IsNullOrEmpty(tempStr))
            {
                return false;
            }

            var decimalString = sequenceDict[CSCounterType.BaseDecimal];

            foreach (var c in tempStr)
            {
                if (decimalString.IndexOf(c) == -1)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsHexiDecimal(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return false;
            }

            var hexString = sequenceDict[CSCounterType.BaseHexadecimal];

            foreach (var c in data)
            {
                if (hexString.IndexOf(c) == -1)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsAlphaBetic(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return false;
            }

            // A space is accepted as well, so "AB C" counts as alphabetic. Only uppercase letters
            // match, which is why CSCounterTypeByValue uppercases first.
            var alphaString = sequenceDict[CSCounterType.BaseAlphabetic] + " ";

            foreach (var c in data)
            {
                if (alphaString.IndexOf(c) == -1)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsAlphaNameric(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return false;
            }

            var alphaString = sequenceDict[CSCounterType.BaseAlphaNumeric] + " ";

            foreach (var c in data)
            {
                if (alphaString.IndexOf(c) == -1)
                {
                    return false;
                }
            }

            return true;
        }

        public static CSCounterType CSCounterTypeByValue(string incrementData, char incrementMethod)
        {
            // Uppercasing and trimming first lets "  ab" test as "AB" against the uppercase digit
            // strings.
            incrementData = incrementData.ToUpper().Trim();
            // An incrementMethod equal to 2 gives hexadecimal priority, so "1A" becomes
            // BaseHexadecimal here. With any other method, "1A" fails the decimal and alphabetic
            // checks and lands on BaseAlphaNumeric. Decimal is tried before the letter bases, so
            // "12" is decimal whenever the method is not 2.
            if (incrementMethod == 2 && IsHexiDecimal(incrementData))
            {
                return CSCounterType.BaseHexadecimal;
            }

            if (IsDecimal(incrementData))
            {
                return CSCounterType.BaseDecimal;
            }

            if (IsAlphaBetic(incrementData))
            {
                return CSCounterType.BaseAlphabetic;
            }

            if (IsAlphaNameric(incrementData))
            {
                return CSCounterType.BaseAlphaNumeric;
            }

            if (IsHexiDecimal(incrementData))
            {
                return CSCounterType.BaseHexadecimal;
            }

            // A string matching no base, such as "A-B", falls back to alphanumeric.
            return CSCounterType.BaseAlphaNumeric;
        }

        public static string ConvertLvIncrementToCs(string incrementValue, CSCounterType counterType)
        {
            if (counterType == CSCounterType.BaseDecimal)
            {
                // Decimal increments pass through unchanged, keeping any sign, dot or comma.
                return incrementValue;
            }

            var targetStr = sequenceDict[counterType];

            // int.Parse throws on anything but an integer. The sign is set aside here and restored
            // as a "-" prefix below, so binary -5 gives "-101".
            var increment = Math.Abs(int.Parse(incrementValue));

            // The increment written in the base's digits, e.g. hexadecimal 16 gives "10" and
            // alphabetic (26) 28 gives "BC".
            var digits = string.Empty;
            // A do-while makes zero still yield one digit: hexadecimal 0 gives "0" and alphabetic
            // 0 gives "A".
            do
            {
                digits = targetStr[increment % targetStr.Length] + digits;
                increment /= targetStr.Length;
            } while (increment > 0);


            if (!incrementValue.StartsWith("-"))
            {
                return digits;
            }

            return "-" + digits;
        }

        /// <summary>
        /// Each string lists a base's digits in value order, so a character's index is its digit
        /// value and the string length is the radix.
        /// </summary>
        private static Dictionary<CSCounterType, string> sequenceDict = new Dictionary<CSCounterType, string>()
        {
            { CSCounterType.BaseBinary , "01" },
            { CSCounterType.BaseOctal , "01234567" },
            { CSCounterType.BaseDecimal , "0123456789" },
            { CSCounterType.BaseHexadecimal, "0123456789ABCDEF" },
            { CSCounterType.BaseAlphabetic, "ABCDEFGHIJKLMNOPQRSTUVWXYZ" },
            { CSCounterType.BaseAlphaNumeric, "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ" }
        };
    }
}
