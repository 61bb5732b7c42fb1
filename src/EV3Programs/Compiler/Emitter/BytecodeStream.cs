using System;
using System.Collections.Generic;
using System.Linq;

using EV3Programs.Common;
using EV3Programs.Compiler.SymbolicBytecode;

namespace EV3Programs.Compiler.Emitter
{
    /// <summary>
    /// Implements label resolution and size minimization as specified by the short label format.
    /// In this algorithms, it is sufficient to iterate over the instruction sequence, as label
    /// references are not presumed to be nested deeply.
    /// </summary>
    public static class LabelCalculator
    {
        /// <summary>
        /// References are resolved to their markers before any sizing happens, because
        /// AdaptToOffsets reads the marker's offsets.
        /// </summary>
        public static void CalculateLabels(BytecodeStream str)
        {
            // resolve the markers of all label references
            foreach (var gap in str.labelGaps)
            {
                var lblInfo = gap.label;
                LabelReferenceInfo refInfo = lblInfo as LabelReferenceInfo;
                if (refInfo != null)
                {
                    refInfo.ResolveMarker(str.labelTable);
                }
            }

            // perform label adaptation algorithm
            LabelRound(str.labelGaps, adjustBefore: false);
            LabelRound(str.labelGaps, adjustBefore: true);
            // Three rounds is a fixed count, not a check for convergence. Whatever encodings are
            // left after the last round get emitted, because WriteTo uses maxEnc.
            LabelRound(str.labelGaps, adjustBefore: true); // do 3 rounds to let everything converge

            AssignAddresses(str.labelGaps);
        }

        /// <summary>
        /// Each gap's offset range comes from the sum of min and max emit sizes of every gap up to
        /// and including it. For example, two references each sized 1 to 5 bytes give the second
        /// gap offsets of position+2 and position+10.
        /// </summary>
        private static void LabelRound(List<BytecodeStream.LabelGap> labelGaps, bool adjustBefore)
        {
            int minNonFixed = 0;
            int maxNonFixed = 0;
            foreach (var gap in labelGaps)
            {
                var lblInfo = gap.label;

                // update min and max sizes with the emit sizes of this instruction
                minNonFixed += lblInfo.MinEmitSize();
                maxNonFixed += lblInfo.MaxEmitSize();

                if (adjustBefore)
                {
                    lblInfo.AdaptToOffsets();
                }

                // assign offsets to the whole block of instructions after this one
                lblInfo.SetOffsets(gap.position + minNonFixed, gap.position + maxNonFixed);
                // note that maxNonFixedOff - minNonFixedOff = maxNonFixed - minNonFixed
            }
        }

        /// <summary>
        /// Addresses use the maximum size because that is the size WriteTo actually emits. With the
        /// minimum, later addresses would fall behind the real bytes.
        /// </summary>
        private static void AssignAddresses(List<BytecodeStream.LabelGap> labelGaps)
        {
            int maxNonFixed = 0;
            foreach (var gap in labelGaps)
            {
                var lblInfo = gap.label;

                // update addresses with length of instruction, asserting that instructions can no
                // longer grow and that their minimum length predicts their actual size
                maxNonFixed += lblInfo.MaxEmitSize(); // use Max as a precaution, to avoid wrong absolute addresses

                // assign address to this instruction
                lblInfo.AssignAddress(gap.position + maxNonFixed);
            }
        }
    }

    public class BytecodeStream : LabeledStream<LabelInfo>
    {
        internal readonly List<LabelMarkerInfo> labelTable = new List<LabelMarkerInfo>();

        public BytecodeStream()
            : base()
        { }

        /// <summary>
        /// A label's address is its index in labelTable. ResolveMarker relies on this when it looks
        /// the marker up again.
        /// </summary>
        internal void RegisterLabel(Label label, LabelMarkerInfo marker)
        {
            label.address.AssignAddress(labelTable.Count);
            labelTable.Add(marker);
        }
    }

    /// <summary>
    /// Language-level representation of either a label marker or label reference.
    /// </summary>
    public abstract class LabelInfo : AddressableResource
    {
        /// <summary>
        /// The lower and upper bounds of this item's final byte position while label sizes are
        /// still undecided.
        /// </summary>
        public int minOffset;
        public int maxOffset;

        public abstract int MinEmitSize();
        public abstract int MaxEmitSize();

        public abstract void WriteTo(GapByteStream dest);

        public abstract void AdaptToOffsets();

        protected LabelInfo()
        {
        }

        public void SetOffsets(int minOffset, int maxOffset)
        {
            this.minOffset = minOffset;
            this.maxOffset = maxOffset;
        }
    }

    internal class LabelMarkerInfo : LabelInfo
    {
        public readonly Label label;

        // invariants:    marker.address.GetAddress() == markerIdx
        //             <=> markerTable[markerIdx] == marker
        public LabelMarkerInfo(Label label, BytecodeStream str)
        {
            this.label = label;
            str.RegisterLabel(label, this);
        }

        public override void AdaptToOffsets()
        {
            // nothing to do
        }

        public override int MinEmitSize()
        {
            return 0;
        }

        public override int MaxEmitSize()
        {
            return 0;
        }

        public override void WriteTo(GapByteStream dest)
        {
            // no data emitted for marker
        }
    }

    /// <summary>
    /// minEnc only ever grows and maxEnc only ever shrinks, so the range of possible encodings
    /// narrows toward a single size.
    /// </summary>
    internal class LabelReferenceInfo : LabelInfo
    {
        //invariant: minEnc <= maxEnc

        public readonly Label label;
        private LabelMarkerInfo marker;
        public EncodingVariant minEnc, maxEnc;

        public LabelReferenceInfo(Label label)
        {
            this.label = label;
            // Starts from the widest range, SHORT through LONG4, so no distance is ruled out
            // before any offsets are known.
            this.minEnc = EncodingVariant.SHORT;
            this.maxEnc = EncodingVariant.LONG4;
        }

        public void ResolveMarker(List<LabelMarkerInfo> labelTable)
        {
            this.marker = labelTable[label.address.GetAddress()];
            if (marker == null)
                throw new InternalCompilerException("LabelReferenceInfo: resolving failed.");
        }

        public override void AdaptToOffsets()
        {
            // The smallest possible distance decides the lower encoding and the largest possible
            // distance decides the upper one.
            AdaptToValue(marker.minOffset - minOffset, marker.maxOffset - maxOffset);
        }

        private void AdaptToValue(int smallValue, int largeValue)
        {
            // This loop assumes some encoding can hold the value. A value too large for the last
            // variant would index past the table.
            while (!C.encodingSizes[(int)minEnc].canEncodeValue(smallValue))
                minEnc++;
            // Narrows maxEnc to the smallest variant that still holds the largest possible
            // distance. The check maxEnc > 0 keeps it from going below the first variant.
            while (maxEnc > 0 && C.encodingSizes[(int)maxEnc - 1].canEncodeValue(largeValue))
                maxEnc--;
        }

        public override int MinEmitSize()
        {
            return C.encodingSizes[(int)minEnc].encoded_size;
        }
        public override int MaxEmitSize()
        {
            return C.encodingSizes[(int)maxEnc].encoded_size;
        }

        public override void WriteTo(GapByteStream dest)
        {
            EncodingVariant enc = maxEnc;

            // The distance is measured from this reference's own address, which is the end of its
            // bytes as AssignAddresses sets it, to the marker.
            int realDist = marker.GetAddress() - GetAddress();

            switch (enc)
            {
                case EncodingVariant.SHORT: F.WriteShortConstantParam(dest, 0, realDist); break;
                case EncodingVariant.LONG1: F.WriteLong1Param(dest, 0, realDist); break;
                case EncodingVariant.LONG2: F.WriteLong2Param(dest, 0, realDist); break;
                case EncodingVariant.LONG4: F.WriteLong4Param(dest, 0, realDist); break;
                default: throw new InternalCompilerException("Invalid label type: " + enc);
            }
        }
    }
}
