/*
 * Setup contract for filling a list of layout elements. Each Add method takes an action that
 * configures the matching builder's setup and returns TSetup, so calls can be chained. Contacts
 * and coils share one generic contact-like builder, the two parallel kinds share a parallel-like
 * builder, and power rails use a power-rail-like builder.
 */
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using System;
using System.Diagnostics.CodeAnalysis;

namespace PELTELOR.ELREVIA.LadderObject.Layout.Builder.Setup
{
    public interface IAnyElementListSetup<TSetup>
    {
        TSetup AddBlock(Action<BlockLayoutBuilder.ISetup> setup);

        TSetup AddBlockTree(Action<BlockTreeLayoutBuilder.ISetup> setup);

        TSetup AddCoil(
            Action<ContactLikeLayoutBuilder<CoilLayoutBuilder>.ISetup> setup);

        TSetup AddContact(
            Action<ContactLikeLayoutBuilder<ContactLayoutBuilder>.ISetup> setup);

        TSetup AddSequence(
            Action<SequenceLayoutBuilder.ISetup> setup);

        TSetup AddParallelOpen(
            Action<ParallelLikeLayoutBuilder<ParallelOpenLayoutBuilder>.ISetup> setup);

        TSetup AddParallelClosed(
            Action<ParallelLikeLayoutBuilder<ParallelClosedLayoutBuilder>.ISetup> setup);

        /// <summary>
        /// Adds an element that is already built instead of configuring a new builder.
        /// </summary>
        TSetup AddPrebuiltElement(LayoutElementBase preBuiltElement);

        TSetup AddJump(
            Action<JumpLayoutBuilder.ISetup> setup
        );

        TSetup AddReturn(
            Action<ReturnLayoutBuilder.ISetup> setup
        );

        TSetup AddNetwork(
            Action<NetworkLayoutBuilder.ISetup> setup);

        TSetup AddPowerRail(
            Action<PowerRailLikeLayoutBuilder<PowerRailLayoutBuilder>.ISetup> setup);
    }
}
