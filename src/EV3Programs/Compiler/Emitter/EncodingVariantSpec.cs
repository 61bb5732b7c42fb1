using EV3Programs.Common;

namespace EV3Programs.Compiler.Emitter {
    public struct EncodingVariantSpec {
        /** The size in bytes. */
        public readonly byte encoded_size;

        /** Number of bits that can be encoded. */
        public readonly int max_bits;

        public EncodingVariantSpec(byte encoded_size, int max_bits) {
            this.encoded_size = encoded_size;
            this.max_bits = max_bits;
        }

        /** Determine if a value can be encoded, when all remaining bits are not stored.
              That is, when every byte can contain 7 bits of value instead of
              8 bits, due to removal of remainder bits. */
        public bool canEncodeValueAllIncluded(int value) {
            // A negative value is shifted down by encoded_size before the check. Example: with
            // size 2, -5 is checked as -7.
            return canEncodeValue(value >= 0 ? value : value - encoded_size);
        }

        public bool canEncodeValue(int value) {
            return F.fitsInBits(value, max_bits);
        }
    }
}
