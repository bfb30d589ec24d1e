/*
 * Maps an integer id to a table slot, decodes that slot's encoded literal against a short key, and
 * caches the result. The static constructor builds the key and an empty cache before any call to
 * GetString, so both are ready on the first lookup. A repeated id returns the cached string
 * without decoding again. The raw id, not only the slot, sets where in the key decoding starts.
 */
namespace PdfConversion
{
    internal sealed class StringTableThree
    {
        /// <summary>
        /// Eight characters, built once in the static constructor from the byte list; decoding
        /// cycles through them by position.
        /// </summary>
        private static readonly char[] key;
        /// <summary>
        /// One entry per slot, null until that slot is first decoded; its length of 57 gives valid
        /// slots 0 to 56, matching the highest case.
        /// </summary>
        private static readonly string[] cache;
        internal static string GetString(int id)
        {
            // XOR with the constant is its own inverse, so the id for slot s is s ^ 1958999595,
            // and passing exactly 1958999595 gives slot 0. A slot below 0 or above 56 throws
            // IndexOutOfRangeException on the cache read that follows.
            int slot = id ^ 1958999595;
            string text;
            // A non-null entry means the slot was decoded earlier, so the switch and the loop are
            // skipped.
            if ((text = cache[slot]) != null)
                return text;
            switch (slot)
            {
                // Slots with no case, such as 3, 5 or 6, leave text null, and the Length read
                // below then throws a NullReferenceException instead of returning null.
                default: text = null; break;
                case 0: text = "\u0B7D\u0B982\u0AC7\u0D28\u08CC\u0DF7\u06B7\u0B7F\u0B83'\u0AC5\u0D3F"; break;
                case 1: text = "\u06AD\u0B50\u0BB3F\u0AD2\u0D15\u08F3\u0DC2\u06AA\u0B5B\u0BA4\u000F\u0AF2\u0D0E\u08A0\u0DD0\u0696\u0B4A\u0BBB\u0007\u0AF6\u0D5A\u08E9\u0DC5\u06D9\u0B56\u0BB9\u0012\u0AA2\u0D16\u08E9\u0DD5\u069C\u0B56\u0BA5\u0003\u0AE6\u0D54"; break;
                case 2: text = ""; break;
                case 4: text = "\u0D49\u08C4\u0DF2"; break;
                case 7: text = "\u0B93\u001E\u0AF6\u0D3D\u08D3\u0DC2\u0698\u0B4C\u0BB3"; break;
                case 8: text = "\u0B08\u0BF6\u0011\u0A88"; break;
                case 9: text = "\u069F\u0B32"; break;
                case 10: text = "\u0DD4\u06F3"; break;
                case 11: text = "\u08D6\u0DF7"; break;
                case 12: text = "\u0D49\u08C4\u0DE0"; break;
                case 13: text = "\u0ADA\u0D34"; break;
                case 14: text = "/\u0ACC"; break;
                case 15: text = "\u0B92\u0003\u0AF4\u0D13\u08E3\u0DD3\u06AB\u0B7F\u0B94"; break;
                case 16: text = "\u0B6A\u0BB9\u0012\u0AE3\u0D0E\u08E5"; break;
                case 17: text = "\u06BD"; break;
                case 18: text = "\u0DBB"; break;
                case 19: text = "\u08CC\u0DF3"; break;
                case 20: text = "\u0D35\u08F0\u0DD3\u0697\u0B79\u0BA4\u0014\u0AED\u0D0D"; break;
                case 21: text = "\u0AD1\u0D0B\u08F5\u0DD7\u068B\u0B5D"; break;
                case 22: text = "\u0004"; break;
                case 23: text = "\u0BA5\u0012\u0AFB\u0D16\u08E5"; break;
                case 24: text = "\u0B04\u0BF9\u0015\u0AF2\u0D1B\u08EE\u0D88"; break;
                case 25: text = "\u069F\u0B57\u0BB8\u0012\u0AAF\u0D0D\u08E5\u0DDF\u069E\u0B50\u0BA2"; break;
                case 26: text = "\u0DD5\u0696\u0B54\u0BB9\u0014"; break;
                case 27: text = "\u08F3\u0DC3\u0689\u0B5D\u0BA4"; break;
                case 28: text = "\u0D0E\u08E5\u0DCE\u068D\u0B15\u0BB2\u0003\u0AE1\u0D15\u08F2\u0DD7\u068D\u0B51\u0BB9\u0008\u0AB8\u0D0F\u08EE\u0DD2\u069C\u0B4A\u0BBA\u000F\u0AEC\u0D1F\u08BB"; break;
                case 29: text = "\u0AD5\u0D13\u08E4\u0DC2\u0691"; break;
                case 35: text = "\u08C8\u0DD3\u0690\u0B5F\u0BBE\u0012"; break;
                case 36: text = "\u0D29\u08ED\u0DD9\u0696\u0B4C\u0BBE \u0AEE\u0D1B\u08E7\u0DC5"; break;
                case 37: text = "\u0AC8\u0D15\u08E2\u0DF9\u0689\u0B4C\u0BBF\u0009\u0AEC\u0D09\u08C6\u0DDF\u0695\u0B5D"; break;
                case 38: text = "\u0022\u0AE7\u0D0A\u08F4\u0DDE"; break;
                case 39: text = "\u0B83\u0008\u0AEB\u0D19\u08EF\u0DD2\u069C"; break;
                case 42: text = "\u0DE6\u068B\u0B51\u0BB8\u0012\u0AC6\u0D1F\u08F0\u0DC2\u0691"; break;
                case 43: text = "\u08D0\u0DC4\u0690\u0B56\u0BA24\u0AE7\u0D09\u08EF\u0DDA\u068C\u0B4C\u0BBF\u0009\u0AEC\u0D23"; break;
                case 44: text = "\u0D28\u08E5\u0DC5\u0696\u0B54\u0BA3\u0012\u0AEB\u0D15\u08EE\u0D85\u06BD"; break;
                case 45: text = "\u0AD6\u0D12\u08E5\u0D96\u068B\u0B5D\u0BA5\u0009\u0AEE\u0D0F\u08F4\u0DDF\u0696\u0B56\u0BF6\u000B\u0AF7\u0D09\u08F4\u0D96\u069B\u0B5D\u0BF6\u0001\u0AF0\u0D1F\u08E1\u0DC2\u069C\u0B4A\u0BF6\u0012\u0AEA\u0D1B\u08EE\u0D96\u0683\u0B5D\u0BA4\u0009\u0AAC"; break;
                case 46: text = "%\u0AF0\u0D1F\u08E1\u0DC2\u0690\u0B57\u0BB8\u0022\u0AE3\u0D0E\u08E5"; break;
                case 47: text = "\u0B9B\u0009\u0AE6\u0D3E\u08E1\u0DC2\u069C"; break;
                case 48: text = "\u0B68\u0BA4\u0009\u0AE6\u0D0F\u08E3\u0DD3\u068B"; break;
                case 49: text = "\u06BA\u0B4A\u0BB3\u0007\u0AF6\u0D15\u08F2"; break;
                case 50: text = "\u0D8C"; break;
                case 51: text = "\u08E8\u0DC2\u068D\u0B48\u0BECI\u0AAD\u0D0A\u08F5\u0DC4\u0695\u0B16\u0BB9\u0014\u0AE5\u0D55\u08E4\u0DD5\u06D6\u0B5D\u0BBA\u0003\u0AEF\u0D1F\u08EE\u0DC2\u068A\u0B17\u0BE7H\u0AB3\u0D55\u08DC\u0DC2\u0690\u0B4C\u0BBA\u0003\u0ADE\u0D3B\u08EC\u0DC2\u06A5\u0B71\u0BA2\u0003\u0AEF\u0D26\u08D6\u0DD7\u0695\u0B4D\u0BB3"; break;
                case 52: text = "\u0D12\u08F4\u0DC2\u0689\u0B02\u0BF9I\u0AEC\u0D09\u08AE\u0DD7\u069D\u0B57\u0BB4\u0003\u0AAC\u0D19\u08EF\u0DDB\u06D6\u0B48\u0BB2\u0000\u0AAD\u0D4B\u08AE\u0D85\u06D6\u0B64\u0B9D\u0003\u0AFB\u0D0D\u08EF\u0DC4\u069D\u0B4B\u0B8A0\u0AE3\u0D16\u08F5\u0DD3"; break;
                case 53: text = "\u0AEA\u0D0E\u08F4\u0DC6\u06C3\u0B17\u0BF9\u0008\u0AF1\u0D54\u08E1\u0DD2\u0696\u0B5A\u0BB3H\u0AE1\u0D15\u08ED\u0D99\u0681\u0B59\u0BA6I\u0AB3\u0D54\u08B0\u0D99\u06A5\u0B7B\u0BA4\u0003\u0AE3\u0D0E\u08E5\u0DF2\u0698\u0B4C\u0BB3:\u0AD4\u0D1B\u08EC\u0DC3\u069C"; break;
                case 54: text = "\u000E\u0AF6\u0D0E\u08F0\u0D8C\u06D6\u0B17\u0BB8\u0015\u0AAC\u0D1B\u08E4\u0DD9\u069B\u0B5D\u0BF8\u0005\u0AED\u0D17\u08AF\u0DC6\u069D\u0B5E\u0BF9W\u0AAC\u0D49\u08AF\u0DEA\u06AD\u0B4A\u0BB7\u0016\u0AF2\u0D1F\u08E4\u0DEA\u06AF\u0B59\u0BBA\u0013\u0AE7"; break;
                case 55: text = "\u0BF9"; break;
                case 56: text = "\u0B68\u0B85#\u0AEC\u0D1D\u08E9\u0DD8\u069C\u0B16\u0BA0\u000B"; break;
            }
            string encoded = text;
            int capacity;
            char[] chArray = new char[capacity = encoded.Length];
            char[] keyChars = key;
            int length = keyChars.Length;
            for (int index = 0; index < capacity; ++index)
                chArray[index] = (char)(encoded[index] ^ keyChars[(index + id) % length]);
            string decoded = new string(chArray);
            // No lock guards this store, so concurrent first calls for one slot each decode and
            // write an equal string.
            cache[slot] = decoded;
            return decoded;
        }
        static StringTableThree()
        {
            // Each byte becomes one key character below; the other two string classes use the same
            // bytes and the same id constant.
            byte[] publicKeyToken = new byte[] { 0x80, 0xD6, 0x69, 0xB8, 0xB6, 0x06, 0xA2, 0xDA };
            int length = publicKeyToken.Length;
            key = new char[length];
            for (int index = 0; index < length; ++index)
            {
                char[] chArray = key;
                int num = index;
                // Masking with 255 keeps the value in 0 to 255, so the shift below reaches at most
                // bit 11.
                int value = publicKeyToken[index] & byte.MaxValue;
                // Shift binds tighter than XOR, so this is value ^ (value << 4): a value of 1
                // gives 1 ^ 16 = 17, and 0x10 gives 0x10 ^ 0x100 = 0x110.
                int int32 = (char)(value ^ value << 4);
                chArray[num] = (char)int32;
            }
            // Sized so that every slot from 0 to 56 has an entry; a case above 56 would need this
            // raised.
            cache = new string[57];
        }
    }
}
