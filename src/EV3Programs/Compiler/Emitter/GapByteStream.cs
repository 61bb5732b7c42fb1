using System;
using System.IO;
using System.Collections.Generic;
using EV3Programs.Common;

namespace EV3Programs.Compiler.Emitter {
    /** Byte stream that supports filling in gaps. */
    public class GapByteStream {

        /// <summary>
        /// Writes always go at the current position, which only Fill32 moves, and it puts it back
        /// afterwards.
        /// </summary>
        protected readonly MemoryStream buffer;

        public GapByteStream() {
            buffer = new MemoryStream();
        }

        /** Get the number of bytes in the stream. */
        public int Size() {
            return (int) buffer.Length;
        }

        /** Get the result as a byte-array. */
        public byte[] Result() {
            return buffer.ToArray();
        }

        public void WriteByte(byte v) {
            buffer.WriteByte(v);
        }

        /** Write a 16-bit integer using little-endian encoding. */
        public void WriteInt16(short v) {
            buffer.WriteByte((byte) (v & 0xFF));
            buffer.WriteByte((byte) ((v >> 8) & 0xFF));
        }

        /** Write a 32-bit integer using little-endian encoding. */
        public void WriteInt32(int v) {
            buffer.WriteByte((byte) (v & 0xFF));
            buffer.WriteByte((byte) ((v >> 8) & 0xFF));
            buffer.WriteByte((byte) ((v >> 16) & 0xFF));
            buffer.WriteByte((byte) ((v >> 24) & 0xFF));
        }

        /** Write a 32-bit floating point number using little-endian encoding. */
        public void WriteFloat(float v) {
            var bytes = BitConverter.GetBytes(v);
            buffer.Write(bytes, 0, bytes.Length);
        }

        /** Write a sequence of bytes to the stream. */
        public void Write(byte[] data, int pos, int len) {
            buffer.Write(data, pos, len);
        }

        /* Create a 32-bit gap in the stream. The gap can later be filled using `Gap32.Fill`. */
        public Gap32 Reserve32() {
            long pos = buffer.Position;
            // Placeholder bytes that Gap32.Fill overwrites in place; the size of the stream does
            // not change.
            WriteInt32(0x7766AABB);
            return new Gap32(this, pos);
        }

        // Write a 32-bit integer into the next 4 bytes reserved by a gap
        internal void Fill32(long pos, int v) {
            long last = buffer.Position;
            // Moves back to the gap, writes the 4 bytes, then returns to the end so later writes
            // append.
            buffer.Position = pos;
            WriteInt32(v);
            buffer.Position = last;
        }
    }

    /** 32-bit gap in a `GapByteStream`. Reserved by `GapByteStream.Reserve32`. */
    public class Gap32 {

        private readonly GapByteStream stream;
        private readonly long position;
        private bool filled = false;

        public Gap32(GapByteStream s, long p) {
            this.stream = s;
            this.position = p;
        }

        /** Fill the value into the gap. May only be done once. */
        public void Fill(int value) {
            if (filled){
                throw new InternalCompilerException("Gap filled twice (@" + position + ")");
            }
            stream.Fill32(position, value);
            filled = true;
        }
    }

    /** `GapByteStream` that supports attaching arbitrary labels to gaps. */
    public class LabeledStream<TLabel> : GapByteStream {

        public readonly List<LabelGap> labelGaps = new List<LabelGap>();

        public LabeledStream() : base() {}

        /** Attach a label to the current position in the stream. */
        public void WriteLabelGap(TLabel label) {
            // Records a position only; no bytes are written for the label.
            int pos = (int) buffer.Position;
            labelGaps.Add(new LabelGap(pos, label));
        }

        /** Copy this stream to another `GapByteStream`. */
        public void WriteTo(GapByteStream dest, LabelGapAction action) {
            // Copies the bytes between labels in order and calls the action at each label
            // position; the labels must be in ascending position, as WriteLabelGap adds them.
            int destPos = 0;
            foreach (var lg in labelGaps) {
                int pos = lg.position;

                // GetBuffer exposes the raw array, which can be longer than Length; only bytes up
                // to Length are copied.
                dest.Write(buffer.GetBuffer(), destPos, pos - destPos);

                // Let the action act on the current label
                action.ActOnLabel(lg, dest);

                destPos = pos;
            }

            int len = (int) buffer.Length;
            dest.Write(buffer.GetBuffer(), destPos, len - destPos);
        }

        /** A position and a label. */
        public struct LabelGap {
            internal readonly int position;
            internal readonly TLabel label;

            public LabelGap(int position, TLabel label) {
                this.position = position;
                this.label = label;
            }
        }

        /** An action that can (but does not have to) act on `LabelGap`s. */
        public interface LabelGapAction {
            void ActOnLabel(LabelGap lg, GapByteStream dest);
        }
    }
}
