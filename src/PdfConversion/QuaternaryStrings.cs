/*
 * Maps an integer id to a text through a fixed table and a key shared by all calls. The static
 * constructor runs first, building an eight-char key and a 52-slot cache. Lookup converts the id
 * to a slot and returns any cached string. On a miss it picks the slot's literal, XORs each char
 * with a key char chosen by the char's position plus the id, and caches the result for later
 * calls.
 */
namespace PdfConversion
{
    internal sealed class QuaternaryStrings
    {
        /// <summary>
        /// Built once from eight bytes; no char exceeds 0xFFF, so decoding leaves bits above the
        /// low twelve of each literal char unchanged.
        /// </summary>
        private static readonly char[] key;
        /// <summary>
        /// Indexed by slot, 0 to 51; a null entry means the slot has not been decoded yet.
        /// </summary>
        private static readonly string[] cache;
        internal static string Lookup(int id)
        {
            // Only ids that XOR with this constant to 0..51 are accepted; any other id makes the
            // cache read throw IndexOutOfRangeException. For example id 1958999594 gives slot 1.
            int slot = id ^ 1958999595;
            string text;
            // A non-null entry is returned as is, so the switch and the loop run only on a miss.
            if ((text = cache[slot]) != null)
                return text;
            // Slots without a case, such as 4, 11, 12 or 31 to 34, leave text null, and
            // encoded.Length below then throws NullReferenceException.
            switch (slot)
            {
                default: text = null; break;
                case 0: text = "\u0B1D\u0B86\u0022\u0AC4\u0D57"; break;
                case 1: text = ""; break;
                case 2: text = "\u0DE4\u069C\u0B4B\u0BB9\u0013\u0AF0\u0D19\u08E5\u0D99\u06A9\u0B7C\u0B90I"; break;
                case 3: text = "\u08D0\u0DD7\u069E\u0B5D\u0B81\u000F\u0AE6\u0D0E\u08E8"; break;
                case 5: text = "\u0ADA\u0D35\u08E2\u0DDC\u069C\u0B5B\u0BA2"; break;
                case 6: text = "$\u0AC0\u0D15\u08F8"; break;
                case 7: text = "\u0B90\u0009\u0AF0\u0D17\u08D4\u0DCF\u0689\u0B5D"; break;
                case 8: text = "\u0B79\u0B86"; break;
                case 9: text = "\u0682\u0B08\u0BABF\u0AF5\u0D70"; break;
                case 10: text = "\u0DD0\u06F3"; break;
                case 13: text = "\u0AC1\u0D3B"; break;
                case 14: text = "0\u0AC3"; break;
                case 15: text = "\u0BE5\u0022\u0AD4"; break;
                case 16: text = "\u0B71\u0B95"; break;
                case 17: text = "\u06BA"; break;
                case 18: text = "\u0DBC"; break;
                case 19: text = "\u08C2\u0DE5"; break;
                case 20: text = "\u0D36"; break;
                case 21: text = "\u0ACC\u0D15\u08EE\u0DD3"; break;
                case 22: text = "4\u0AC1"; break;
                case 23: text = "\u0BF0"; break;
                case 24: text = "\u0B5E\u0BB9\u0008\u0AF6\u0D57\u08F3\u0DDF\u0683\u0B5D"; break;
                case 25: text = "\u068D\u0B5D\u0BAE\u0012\u0AAF\u0D1E\u08E5\u0DD5\u0696\u0B4A\u0BB7\u0012\u0AEB\u0D15\u08EE"; break;
                case 26: text = "\u0DC0\u069C\u0B4A\u0BA2\u000F\u0AE1\u0D1B\u08EC\u0D9B\u0698\u0B54\u0BBF\u0001\u0AEC"; break;
                case 27: text = "\u08F2\u0DD1\u069B\u0B10"; break;
                case 28: text = "\u0D0E\u08E5\u0DCE\u068D\u0B15\u0BB2\u0003\u0AE1\u0D15\u08F2\u0DD7\u068D\u0B51\u0BB9\u0008\u0AB8\u0D16\u08E9\u0DD8\u069C\u0B15\u0BA2\u000E\u0AF0\u0D15\u08F5\u0DD1\u0691\u0B03"; break;
                case 29: text = "\u0AE4\u0D15\u08EE\u0DC2\u06D4\u0B4F\u0BB3\u000F\u0AE5\u0D12\u08F4\u0D8C\u069B\u0B57\u0BBA\u0002\u0AB9"; break;
                case 30: text = "V\u0AB2"; break;
                case 35: text = "\u08D4\u0DD3\u0681\u0B4C\u0B93\u0008\u0AE1\u0D15\u08E4\u0DDF\u0697\u0B5F"; break;
                case 36: text = "\u0D33\u08EE\u0DD2\u069C\u0B48\u0BB3\u0008\u0AE6\u0D1F\u08EE\u0DC2\u06A9\u0B59\u0BB1\u0003\u0AF1\u0D13\u08FA\u0DD3"; break;
                case 37: text = "\u0AD2\u0D1B\u08E7\u0DD3\u06B1\u0B5D\u0BBF\u0001\u0AEA\u0D0E"; break;
                case 38: text = "4\u0AE7\u0D09\u08EF\u0DDA\u068C\u0B4C\u0BBF\u0009\u0AEC\u0D22"; break;
                case 39: text = "\u0B85\u000B\u0AED\u0D15\u08F4\u0DDE\u06BF\u0B54\u0BB7\u0001\u0AF1"; break;
                case 43: text = "\u08D0\u0DC4\u0690\u0B56\u0BA24\u0AE7\u0D09\u08EF\u0DDA\u068C\u0B4C\u0BBF\u0009\u0AEC\u0D22"; break;
                case 44: text = "\u0D2A\u08E1\u0DC5\u068A\u0B4F\u0BB9\u0014\u0AE6"; break;
                case 46: text = "\u005C"; break;
                case 47: text = "\u0B85\u0003\u0AF3"; break;
                case 48: text = "\u0B50\u0BA2\u0012\u0AF2\u0D40\u08AF\u0D99\u0689\u0B4D\u0BA4\u000A\u0AAC\u0D15\u08F2\u0DD1\u06D6\u0B5C\u0BB5I\u0AE7\u0D16\u08E5\u0DDB\u069C\u0B56\u0BA2\u0015\u0AAD\u0D4B\u08AE\u0D87\u06D6\u0B64\u0BB2\u0003\u0AF1\u0D19\u08F2\u0DDF\u0689\u0B4C\u0BBF\u0009\u0AEC\u0D26\u08C1\u0DDA\u068D\u0B64\u0B9F\u0012\u0AE7\u0D17\u08DC\u0DE0\u0698\u0B54\u0BA3\u0003"; break;
                case 49: text = "\u0691\u0B4C\u0BA2\u0016\u0AB8\u0D55\u08AF\u0DD8\u068A\u0B16\u0BB7\u0002\u0AED\u0D18\u08E5\u0D98\u069A\u0B57\u0BBBI\u0AF2\u0D1E\u08E6\u0D99\u06C8\u0B16\u0BE5I\u0ADE\u0D2A\u08F2\u0DD9\u069D\u0B4D\u0BB5\u0003\u0AF0\u0D26\u08D6\u0DD7\u0695\u0B4D\u0BB3"; break;
                case 50: text = "\u0DDE\u068D\u0B4C\u0BA6\u005C\u0AAD\u0D55\u08EE\u0DC5\u06D7\u0B59\u0BB2\u0009\u0AE0\u0D1F\u08AE\u0DD5\u0696\u0B55\u0BF9\u001E\u0AE3\u0D0A\u08AF\u0D87\u06D7\u0B08\u0BF9:\u0ACF\u0D1F\u08F4\u0DD7\u069D\u0B59\u0BA2\u0007\u0AC6\u0D1B\u08F4\u0DD3\u06A5\u0B6E\u0BB7\u000A\u0AF7\u0D1F"; break;
                case 51: text = "\u08A5\u0DE5\u0680\u0B4B\u0BA2\u0003\u0AEF\u0D28\u08EF\u0DD9\u068D\u0B1D"; break;
            }
            string encoded = text;
            int capacity;
            char[] chArray = new char[capacity = encoded.Length];
            char[] keyChars = key;
            int length = keyChars.Length;
            for (int index = 0; index < capacity; ++index)
                chArray[index] = (char)(encoded[index] ^ keyChars[(index + id) % length]);
            string decoded = new string(chArray);
            // Written before the return so the next call with this id hits the cache; two threads
            // missing together each store an equal string.
            cache[slot] = decoded;
            return decoded;
        }
        static QuaternaryStrings()
        {
            // The byte count fixes the key length at 8, which is the modulus Lookup uses.
            byte[] publicKeyToken = new byte[] { 0x80, 0xD6, 0x69, 0xB8, 0xB6, 0x06, 0xA2, 0xDA };
            int length = publicKeyToken.Length;
            key = new char[length];
            for (int index = 0; index < length; ++index)
            {
                char[] chArray = key;
                int num = index;
                int value = publicKeyToken[index] & byte.MaxValue;
                // The mask keeps value in 0..255; XOR with value shifted left four bits yields at
                // most 0xFFF, for example 0x12 gives 0x120 ^ 0x12 = 0x132, which fits a char.
                int int32 = (char)(value ^ value << 4);
                chArray[num] = (char)int32;
            }
            // 52 entries cover the highest case, 51; all start null.
            cache = new string[52];
        }
    }
}
