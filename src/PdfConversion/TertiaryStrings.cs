/*
 * Resolves an integer id to a string through Lookup, with the same steps as the other string
 * tables. The id selects a slot, and that slot's literal is decoded against a key derived in the
 * static constructor. The result is kept in a 53-entry cache that later calls for the same id read
 * directly.
 */
namespace PdfConversion
{
    internal sealed class TertiaryStrings
    {
        /// <summary>
        /// Eight characters, one per byte in the static constructor's list, reused cyclically by
        /// Lookup.
        /// </summary>
        private static readonly char[] key;
        /// <summary>
        /// Slots 0 to 52; an entry stays null until Lookup first decodes that slot.
        /// </summary>
        private static readonly string[] cache;
        internal static string Lookup(int id)
        {
            // A slot outside 0 to 52 makes the cache read throw IndexOutOfRangeException before
            // any decoding.
            int slot = id ^ 1958999595;
            string text;
            if ((text = cache[slot]) != null)
                return text;
            switch (slot)
            {
                // Unlisted slots, such as 3 to 5, 11, 23 and 30 to 36, leave text null, so the
                // Length read below throws.
                default: text = null; break;
                case 0: text = "\u0B23\u0BF3K\u0AB3\u0D48\u08B3\u0D82\u06CC\u0B60"; break;
                case 1: text = ""; break;
                case 2: text = "\u0D99"; break;
                case 6: text = "I\u0AC5\u0D29\u08B0\u0D96\u069E\u0B4B\u0BDC"; break;
                case 7: text = "\u0BADV\u0AFF\u0D5A\u08FB\u0D87\u0684\u0B18\u0BADT\u0AFF\u0D5A\u08F2\u0DD1\u06F3"; break;
                case 8: text = "\u0B65\u0BF6V\u0AA2\u0D1E\u088A"; break;
                case 9: text = "\u0682\u0B08\u0BABF\u0AF9\u0D4B\u08FD\u0D96\u0682\u0B0A\u0BABF\u0AF9\u0D49\u08FD\u0D96\u068B\u0B5D\u0BDC"; break;
                case 10: text = "\u0DCD\u06C9\u0B45\u0BF6\u001D\u0AB3\u0D07\u08A0\u0DCD\u06CB\u0B45\u0BF6\u001D\u0AB1\u0D07\u08A0\u0DCD\u06CD\u0B45\u0BF6\u001D\u0AB7\u0D07\u08A0\u0DD5\u06F3"; break;
                case 12: text = "\u0D39\u08C1"; break;
                case 13: text = "\u0AB1\u0D3E"; break;
                case 14: text = "3\u0AB1\u0D3E"; break;
                case 15: text = "\u0B80'"; break;
                case 16: text = "\u0B68\u0B99"; break;
                case 17: text = "\u06B5"; break;
                case 18: text = "\u0DE6\u06BA"; break;
                case 19: text = "\u08D5"; break;
                case 20: text = "\u0D38\u08C7"; break;
                case 21: text = "\u0AD1"; break;
                case 22: text = "1"; break;
                case 24: text = "\u0B4B\u0BA6\u0007\u0AEC"; break;
                case 25: text = "\u06C5\u0B4B\u0BA6\u0007\u0AEC\u0D5A\u08F3\u0DC2\u0680\u0B54\u0BB3[\u0AA0"; break;
                case 26: text = "\u0DD4\u0696\u0B54\u0BB2"; break;
                case 27: text = "\u08EC\u0DDF\u0697\u0B5D\u0BFB\u0012\u0AEA\u0D08\u08EF\u0DC3\u069E\u0B50"; break;
                case 28: text = "\u0D0E\u08E5\u0DCE\u068D\u0B15\u0BB7\u000A\u0AEB\u0D1D\u08EE\u0D8C\u069A\u0B5D\u0BB8\u0012\u0AE7\u0D08\u08BB"; break;
                case 29: text = "\u0AB2\u0D02"; break;
                case 37: text = "\u0AC3\u0D1E\u08EF\u0DD4\u069C\u0B18\u0B865\u0AA2\u0D52\u08C1\u0DD2\u0696\u0B5A\u0BB3F\u0AD2\u0D15\u08F3\u0DC2\u06AA\u0B5B\u0BA4\u000F\u0AF2\u0D0E\u08A9"; break;
                case 38: text = "4\u0AE7\u0D09\u08EF\u0DDA\u068C\u0B4C\u0BBF\u0009\u0AEC\u0D23"; break;
                case 39: text = "\u0B9F\u0008\u0AE6\u0D1F\u08F0\u0DD3\u0697\u0B5C\u0BB3\u0008\u0AF6\u0D2A\u08E1\u0DD1\u069C\u0B4B\u0BBF\u001C\u0AE7"; break;
                case 40: text = "\u0B70\u0BB3\u000F\u0AE5\u0D12\u08F4"; break;
                case 42: text = ""; break;
                case 44: text = "\u0D3B\u08E4\u0DD9\u069B\u0B5D\u0BF66\u0AC6\u0D3C\u08A0\u0D9E\u06A9\u0B57\u0BA4\u0012\u0AE3\u0D18\u08EC\u0DD3\u06D9\u0B7C\u0BB9\u0005\u0AF7\u0D17\u08E5\u0DD8\u068D\u0B18\u0B90\u0009\u0AF0\u0D17\u08E1\u0DC2\u06D0"; break;
                case 45: text = "\u0AD2\u0D08\u08E9\u0DD8\u068D\u0B6A\u0BB3\u0015\u0AED\u0D16\u08F5\u0DC2\u0690\u0B57\u0BB8?"; break;
                case 46: text = "6\u0AF0\u0D13\u08EE\u0DC2\u06BD\u0B5D\u0BA6\u0012\u0AEA"; break;
                case 48: text = "\u0B71\u0BA2\u0003\u0AEF"; break;
                case 49: text = "\u06C9\u0B02\u0B85\u0013\u0AE0\u0D10\u08E5\u0DD5\u068D"; break;
                case 50: text = "\u0D86\u06C3\u0B68\u0BA4\u0009\u0AE6\u0D0F\u08E3\u0DD3\u068B"; break;
                case 51: text = "\u08B1\u0D8C\u06B4\u0B57\u0BB2\u0022\u0AE3\u0D0E\u08E5"; break;
                case 52: text = "\u0D3C\u08EF\u0DD8\u068D\u0B4B"; break;
            }
            string encoded = text;
            int capacity;
            char[] chArray = new char[capacity = encoded.Length];
            char[] keyChars = key;
            int length = keyChars.Length;
            for (int index = 0; index < capacity; ++index)
                chArray[index] = (char)(encoded[index] ^ keyChars[(index + id) % length]);
            string decoded = new string(chArray);
            // Later Lookup calls for this id return this same instance from the cache.
            cache[slot] = decoded;
            return decoded;
        }
        static TertiaryStrings()
        {
            byte[] publicKeyToken = new byte[] { 0x80, 0xD6, 0x69, 0xB8, 0xB6, 0x06, 0xA2, 0xDA };
            int length = publicKeyToken.Length;
            key = new char[length];
            for (int index = 0; index < length; ++index)
            {
                char[] chArray = key;
                int num = index;
                int value = publicKeyToken[index] & byte.MaxValue;
                // For value 0x0F this gives 0x0F ^ 0xF0 = 0xFF; for any byte the result fits in 12
                // bits.
                int int32 = (char)(value ^ value << 4);
                chArray[num] = (char)int32;
            }
            // One more than the highest case, 52, so every listed slot has a cache entry.
            cache = new string[53];
        }
    }
}
