/*
 * Pairs a block ID with a sequence of the generic type Seq.
 */
using System;

using BlockDefs;
using Persistence;

namespace ProgramConversion {
    public class BlockToSeqMapping<Seq> {
      public String blockID;
      public Seq sequence;
    }
}
