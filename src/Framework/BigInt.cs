/*
 * Stores a big integer as decimal text so that it serializes as a string, and parses it into a
 * BigInteger lazily on first read.
 */
using System;
using System.Globalization;
using System.Numerics;

namespace Framework
{
    [Serializable]
    public class BigInt
    {
        /// <summary>
        /// Changing this field directly after Value has been read does not refresh the cached
        /// number; assigning Value resets the cache.
        /// </summary>
        public string ValueStr;
        /// <summary>
        /// Marked NonSerialized, so a deserialized object starts unparsed and Value reparses
        /// ValueStr.
        /// </summary>
        [NonSerialized] bool isConvertValue;
        [NonSerialized] BigInteger value;
        public BigInteger Value
        {
            get
            {
                if (!isConvertValue)
                {
                    // NumberStyles.Float accepts exponent text such as "1e5" as 100000; a
                    // fractional value throws, and then the next read tries again.
                    value = BigInteger.Parse(ValueStr, NumberStyles.Float);
                    isConvertValue = true;
                }

                return value;
            }
            set
            {
                ValueStr = value.ToString();
                // Only the text is stored; the next get parses it back, so setting 12345 stores
                // "12345" and a read returns 12345.
                isConvertValue = false;
            }
        }

        public static BigInt Get(string valueStr)
        {
            return new BigInt
            {
                ValueStr = valueStr
            };
        }

        public override string ToString()
        {
            return ValueStr;
        }
    }
}
