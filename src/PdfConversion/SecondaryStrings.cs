/*
 * Turns an integer id into a text through a fixed table of literals and a shared key. The static
 * constructor, run before the first Lookup, derives an eight-char key and allocates a 61-slot
 * cache. Lookup maps the id to a slot, serves a cached string if present, and otherwise XORs each
 * char of the slot's literal with a key char selected by char position plus id, caching the
 * result.
 */
namespace PdfConversion
{
    internal sealed class SecondaryStrings
    {
        /// <summary>
        /// Set once in the static constructor; each char is at most 0xFFF, so the XOR touches only
        /// the low twelve bits of a literal char.
        /// </summary>
        private static readonly char[] key;
        /// <summary>
        /// One entry for each slot from 0 to 60; null marks a slot not yet decoded.
        /// </summary>
        private static readonly string[] cache;
        internal static string Lookup(int id)
        {
            // The id must XOR with this constant to a value in 0..60, or indexing the cache throws
            // IndexOutOfRangeException; for example id 1958999591 yields slot 12.
            int slot = id ^ 1958999595;
            string text;
            // On a hit the cached string is returned at once, skipping the switch and the key.
            if ((text = cache[slot]) != null)
                return text;
            // Slots with no case, such as 3 to 7, 14, 15 or 56, leave text null, and taking its
            // Length below throws NullReferenceException.
            switch (slot)
            {
                default: text = null; break;
                case 0: text = "\u0B23\u0BF3K\u0AB3\u0D48\u08B3\u0D82\u06CC\u0B60\u0BF36\u0AC6\u0D3C\u08AD\u0D87"; break;
                case 1: text = "\u06DC\u0B19"; break;
                case 2: text = "\u0DF8\u0696\u0B4C\u0BB3"; break;
                case 8: text = "\u0B71\u0BB8\u0015\u0AE7\u0D08\u08F4"; break;
                case 9: text = "\u06B8\u0B71\u0B85"; break;
                case 10: text = "\u0DCD\u06C9\u0B45\u0BF6\u001D\u0AB3\u0D07\u08A0\u0DDB\u06F3"; break;
                case 11: text = "\u08D3\u0DBC"; break;
                case 12: text = "\u0D34\u08EF\u0DD8\u069C"; break;
                case 13: text = "\u0AD1\u0D70"; break;
                case 16: text = "\u0B60\u0B98"; break;
                case 17: text = "\u06D5"; break;
                case 18: text = "\u0DF4\u06BE"; break;
                case 19: text = "\u08C3"; break;
                case 20: text = "\u0D2E\u08F9\u0DC6\u069C"; break;
                case 21: text = "\u0AD1\u0D0F\u08E2\u0DC2\u0680\u0B48\u0BB3"; break;
                case 22: text = "'"; break;
                case 23: text = "\u0B92"; break;
                case 24: text = "\u0B7C\u0B9F5"; break;
                case 25: text = "\u06CA\u0B7C\u0B97"; break;
                case 26: text = "\u0DF0\u0695\u0B59\u0BA2\u0003\u0AC6\u0D1F\u08E3\u0DD9\u069D\u0B5D"; break;
                case 27: text = "\u08C2\u0DE5"; break;
                case 28: text = "\u0D39\u08CC"; break;
                case 30: text = "*\u0AC7"; break;
                case 31: text = "\u0BB4\u0009\u0AE6\u0D03"; break;
                case 32: text = "\u0B51"; break;
                case 33: text = "\u06D9\u0B40\u0BB0\u0007\u0AB8\u0D3B\u08D0\u0DFF\u06AF\u0B5D\u0BA4\u0015\u0AEB\u0D15\u08EE\u0D8B\u06DB\u0B79\u0BB5\u0014\u0AED\u0D18\u08E1\u0DC2\u06C3\u0B0F\u0BF8V\u0AAC\u0D4A\u08A2"; break;
                case 34: text = "\u0D8A\u0689\u0B18\u0BB2\u000F\u0AF0\u0D47\u08A2\u0DDA\u068D\u0B4A\u0BF4X"; break;
                case 35: text = "\u08A2\u0D88"; break;
                case 36: text = "\u0D70"; break;
                case 37: text = "\u0ABE\u0D55\u08E2\u0DD9\u069D\u0B41\u0BE8"; break;
                case 38: text = "4\u0AC1"; break;
                case 39: text = "\u0BA4\u000F\u0AE5\u0D12\u08F4"; break;
                case 40: text = "\u0B5B\u0BB9\u000A\u0AED\u0D08\u08BA\u0D95\u0682\u0B08\u0BEC>\u0AB0\u0D07\u08FB\u0D87\u06C3\u0B60\u0BE4\u001B\u0AF9\u0D48\u08BA\u0DEE\u06CB\u0B45\u0BED"; break;
                case 41: text = "\u068D\u0B5D\u0BAE\u0012\u0AAF\u0D1B\u08EC\u0DDF\u069E\u0B56\u0BEC\u0014\u0AEB\u0D1D\u08E8\u0DC2\u06C2"; break;
                case 42: text = "\u0DD0\u0696\u0B56\u0BA2K\u0AE4\u0D1B\u08ED\u0DDF\u0695\u0B41\u0BEC\u001D\u0AB2\u0D07\u08BB"; break;
                case 45: text = "\u0AD2\u0D29"; break;
                case 46: text = "'\u0AF7\u0D0E\u08EF\u0DE6\u0696\u0B4B\u0BBF\u0012\u0AEB\u0D15\u08EE"; break;
                case 48: text = "\u0B7B\u0B9B\u0007\u0AF2"; break;
                case 49: text = "\u06AA\u0B59\u0BA0\u0003\u0ACF\u0D1B\u08EA\u0DD9\u068B"; break;
                case 52: text = "\u0D2A\u08C4\u0DF0"; break;
                case 53: text = "\u0AC6\u0D08\u08E1\u0DC1\u06B4\u0B57\u0BB2\u0003"; break;
                case 54: text = "5\u0AE3\u0D0C\u08E5\u0DF0\u0695\u0B59\u0BB1\u0015"; break;
                case 55: text = "\u0B82\u000E\u0AE7\u0D5A\u08F3\u0DDF\u0683\u0B5D\u0BF6\u000B\u0AF7\u0D09\u08F4\u0D96\u069B\u0B5D\u0BF6\u0001\u0AF0\u0D1F\u08E1\u0DC2\u069C\u0B4A\u0BF6\u0012\u0AEA\u0D1B\u08EE\u0D96\u0683\u0B5D\u0BA4\u0009\u0AAC"; break;
                case 57: text = "\u06A8\u0B4D\u0BB7\u000A\u0AEB\u0D1C\u08E9\u0DD3\u068B\u0B4B"; break;
                case 58: text = "\u0DE5\u068D\u0B4A\u0BA3\u0005\u0AF6\u0D0F\u08F2\u0DD3"; break;
                case 59: text = "\u08A7\u0D98"; break;
                case 60: text = "\u0D29\u08F4\u0DD7\u068B\u0B4C\u0BA3\u0016\u0AAC\u0D0A\u08F3"; break;
            }
            string encoded = text;
            int capacity;
            char[] chArray = new char[capacity = encoded.Length];
            char[] keyChars = key;
            int length = keyChars.Length;
            for (int index = 0; index < capacity; ++index)
                chArray[index] = (char)(encoded[index] ^ keyChars[(index + id) % length]);
            string decoded = new string(chArray);
            // Caching before the return lets later calls with this id skip decoding; simultaneous
            // misses on one slot each store an equal string.
            cache[slot] = decoded;
            return decoded;
        }
        static SecondaryStrings()
        {
            // Eight bytes yield eight key chars, matching the modulus in Lookup.
            byte[] publicKeyToken = new byte[] { 0x80, 0xD6, 0x69, 0xB8, 0xB6, 0x06, 0xA2, 0xDA };
            int length = publicKeyToken.Length;
            key = new char[length];
            for (int index = 0; index < length; ++index)
            {
                char[] chArray = key;
                int num = index;
                int value = publicKeyToken[index] & byte.MaxValue;
                // The mask limits value to 0..255, and XOR with value shifted left four bits stays
                // within 0xFFF; for example 0x12 becomes 0x120 ^ 0x12 = 0x132.
                int int32 = (char)(value ^ value << 4);
                chArray[num] = (char)int32;
            }
            // 61 entries reach the highest case, 60; each starts null.
            cache = new string[61];
        }
    }
}
