using System;
using CtxLog;

namespace Scan.Helpers
{
    /// <summary>
    /// Checks scanner serial numbers. Only validation lives here; nothing is parsed or stored.
    /// </summary>
    public static class SerialNumberHelper
    {
        /// <summary>
        /// Both the layout and checksum and the model prefix must hold. A null text throws at the
        /// length check rather than returning false.
        /// </summary>
        public static bool IsValidSerial(string text)
        {
            return IsGlobalScanningFormat(text) && IsSupportedScanner(text);
        }

        private static bool IsSupportedScanner(string text)
        {
            // The format check runs first and rejects lowercase, so the ignore-case comparison
            // only ever sees an uppercase prefix.
            return text.StartsWith("61AA", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A valid serial consists of 12 uppercase alphanumeric chars:
        /// at index 0-5   ("Base 36") set: 0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ
        /// at index 6-8   ("Base 30") set: 0123456789BCDFGHJKMNPQRSTVWXYZ
        /// at index 9-10  ("Base 36") set: 0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ
        /// at index 11    ("Base 22") set: ABCDFGHJKLMNPQRSTVWXYZ
        /// 
        /// The value of each of the first 11 chars is multiplied by its 1-based position and summed.
        /// The sum modulo 22 must equal the value of the last char.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static bool IsGlobalScanningFormat(string text)
        {
            // This guard must come before any indexing. Without it, shorter input would throw and
            // longer input would be accepted on its first 12 chars.
            if (text.Length != 12)
                return false;

            // The index runs on through all three loops and always equals the loop's i. It is 11
            // when the checksum char is read.
            int index = 0;
            int sum = 0;
            for (int i = 0; i < 6; i++)
            {
                int number = Base36(text[index++]);
                if (number < 0)
                    return false;
                // The weight is the 1-based position. The largest possible sum is 35*21 + 29*24 +
                // 35*21 = 2166, so int cannot overflow.
                sum += number * (1 + i);
            }

            for (int i = 6; i < 9; i++)
            {
                // Positions 6-8 use the 30-char set, so a vowel there fails even though Base36
                // would accept it.
                int number = Base30(text[index++]);
                if (number < 0)
                    return false;
                sum += number * (1 + i);
            }

            for (int i = 9; i < 11; i++)
            {
                int number = Base36(text[index++]);
                if (number < 0)
                    return false;
                sum += number * (1 + i);
            }

            // Only letters are allowed here. The 22 values match the 0-21 range of sum % 22
            // exactly.
            int checksum = Base22(text[index]);
            if (checksum < 0)
                return false;

            // For "61AA0000000P": 6*1 + 1*2 + 10*3 + 10*4 = 78, and 78 % 22 = 12, which is 'P' in
            // Base22.
            return sum % 22 == checksum;
        }

        /// <summary>
        /// Returns the base 22 equivalent for c. 
        /// If c is not an uppercase A-Z except for EIOU, returns -1.
        /// Each character corresponds to its index in the following set:
        /// ABCDFGHJKLMNPQRSTVWXYZ
        /// </summary>
        /// <param name="c"></param>
        /// <returns>index in ABCDFGHJKLMNPQRSTVWXYZ or -1</returns>
        private static int Base22(char c)
        {
            // Lowercase letters fall to default and give -1, so callers must not upper-case or
            // lower-case the input first.
            switch (c)
            {
                case 'A': return 0;
                case 'B': return 1;
                case 'C': return 2;
                case 'D': return 3;
                case 'F': return 4;
                case 'G': return 5;
                case 'H': return 6;
                case 'J': return 7;
                case 'K': return 8;
                case 'L': return 9;
                case 'M': return 10;
                case 'N': return 11;
                case 'P': return 12;
                case 'Q': return 13;
                case 'R': return 14;
                case 'S': return 15;
                case 'T': return 16;
                case 'V': return 17;
                case 'W': return 18;
                case 'X': return 19;
                case 'Y': return 20;
                case 'Z': return 21;
                default: return -1;
            }
        }

        /// <summary>
        /// Returns the base 30 equivalent for c. 
        /// If c is not an uppercase A-Z except for AEILOU, or a digit 0-9, returns -1.
        /// Each character corresponds to its index in the following set:
        /// 0123456789BCDFGHJKMNPQRSTVWXYZ
        /// </summary>
        /// <param name="c"></param>
        /// <returns>index in 0123456789BCDFGHJKMNPQRSTVWXYZ or -1</returns>
        private static int Base30(char c)
        {
            switch (c)
            {
                case '0': return 0;
                case '1': return 1;
                case '2': return 2;
                case '3': return 3;
                case '4': return 4;
                case '5': return 5;
                case '6': return 6;
                case '7': return 7;
                case '8': return 8;
                case '9': return 9;
                case 'B': return 10;
                case 'C': return 11;
                case 'D': return 12;
                case 'F': return 13;
                case 'G': return 14;
                case 'H': return 15;
                case 'J': return 16;
                case 'K': return 17;
                case 'M': return 18;
                case 'N': return 19;
                case 'P': return 20;
                case 'Q': return 21;
                case 'R': return 22;
                case 'S': return 23;
                case 'T': return 24;
                case 'V': return 25;
                case 'W': return 26;
                case 'X': return 27;
                case 'Y': return 28;
                case 'Z': return 29;
                default: return -1;
            }
        }

        /// <summary>
        /// Returns the base 36 equivalent for c. 
        /// If c is not an uppercase A-Z or a digit 0-9, returns -1.
        /// Each character corresponds to its index in the following set:
        /// 0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ
        /// </summary>
        /// <param name="c"></param>
        /// <returns>index in 0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ or -1</returns>
        private static int Base36(char c)
        {
            switch (c)
            {
                case '0': return 0;
                case '1': return 1;
                case '2': return 2;
                case '3': return 3;
                case '4': return 4;
                case '5': return 5;
                case '6': return 6;
                case '7': return 7;
                case '8': return 8;
                case '9': return 9;
                case 'A': return 10;
                case 'B': return 11;
                case 'C': return 12;
                case 'D': return 13;
                case 'E': return 14;
                case 'F': return 15;
                case 'G': return 16;
                case 'H': return 17;
                case 'I': return 18;
                case 'J': return 19;
                case 'K': return 20;
                case 'L': return 21;
                case 'M': return 22;
                case 'N': return 23;
                case 'O': return 24;
                case 'P': return 25;
                case 'Q': return 26;
                case 'R': return 27;
                case 'S': return 28;
                case 'T': return 29;
                case 'U': return 30;
                case 'V': return 31;
                case 'W': return 32;
                case 'X': return 33;
                case 'Y': return 34;
                case 'Z': return 35;
                default: return -1;
            }
        }
    }
}
