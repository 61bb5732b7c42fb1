/*
 * Instruction block view that initializes from the instruction's Id and sizes its drag ghost to
 * the whole canvas view.
 */
using BlockDefs;
using Model;
using UI;
using UnityEngine;

namespace Views
{
    public class StartBlockView : InstructionBlockView {
      public override void Initialize(BlockViewContainer blockViewContainer, Instruction instruction) {
	Initialize(instruction.Id, instruction, blockViewContainer);
      }
      
      protected override void ConfigureGhostSize () {
	ghostRectTransform.sizeDelta = CanvasViewRectTransform.sizeDelta;
      }
    }
}
