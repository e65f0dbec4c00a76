/*
 * Builds fresh ladder elements and networks for toolbox items, and supplies the single toolbox
 * category that holds them. GetNewLadderElementForTBItem maps each ItemType to a one-element array
 * holding a new element whose operands are named "???". The block's pin layout depends on
 * OptionsHelper.InsertBlocksWithEnEno, and a type without a case yields an empty array.
 */
using System;
using PELTELOR.ELREVIA.LadderEditor.Editing.Toolbox;
using PELTELOR.ELREVIA.LadderEditor.Editing;
using PELTELOR.ELREVIA.LadderObject;

namespace PELTELOR.ELREVIA.LadderEditor.Editing.Toolbox
{
    internal static class DefaultToolboxElements
    {
        /// <summary>
        /// Each call builds new element objects, so an inserted element shares no element instance
        /// with earlier inserts.
        /// </summary>
        internal static ILadderElement[] GetNewLadderElementForTBItem(Toolbox.ItemType tbi)
        {
            switch (tbi)
            {
                case Toolbox.ItemType.Contact:
                    return new ILadderElement[] { new Contact(new Operand("???", null, Modifier.None)) };
                case Toolbox.ItemType.Coil:
                    return new ILadderElement[] { new Coil(new Operand("???", null, Modifier.None)) };
                case Toolbox.ItemType.Block:
                    {
                        // With the option on, the block gets an EN input with an empty sequence,
                        // two operand inputs, an ENO output with no target and one output bound to
                        // Operand.Void, with both flags true. With the option off, it gets one
                        // unnamed empty input, one operand input and one unnamed output, with both
                        // flags false.
                        if (OptionsHelper.InsertBlocksWithEnEno)
                        {
                            Block ret =
                              new Block(
                                "???",
                                null,
                                new Input[]
                                {
              new Input(new Pin("EN", Modifier.None), Sequence.Void),
              new Input(new Pin(string.Empty, Modifier.None), Sequence.Single( new InVariable(new Operand("???", null, Modifier.None)))),
              new Input(new Pin(string.Empty, Modifier.None), Sequence.Single( new InVariable(new Operand("???", null, Modifier.None))))
                                },
                                new Output[]
                                {
                                new Output(new Pin("ENO", Modifier.None), null),
                                new Output(new Pin(string.Empty, Modifier.None), new OutVariable(Operand.Void) )
                                },
                                true, true);
                            return new ILadderElement[] { ret };
                        }
                        else
                        {
                            Block ret =
                              new Block("???",
                                null,
                                new Input[]
                                {
              new Input(new Pin(string.Empty, Modifier.None), Sequence.Void),
              new Input(new Pin(string.Empty, Modifier.None), Sequence.Single(new InVariable(new Operand("???", null, Modifier.None)))),
                                },
                                new Output[]
                                {
                                new Output(new Pin(string.Empty, Modifier.None), null)
                                },
                                false, false);
                            return new ILadderElement[] { ret };
                        }
                    }
                case Toolbox.ItemType.Jump:
                    {
                        Jump ret =
                          new Jump("???", false);
                        return new ILadderElement[] { ret };
                    }
                case Toolbox.ItemType.Return:
                    {
                        Return ret =
                          new Return(false);

                        return new ILadderElement[] { ret };
                    }
                case Toolbox.ItemType.InVariable:
                    return new ILadderElement[] { new InVariable(new Operand("???", null, Modifier.None)) };
                case Toolbox.ItemType.OutVariable:
                    return new ILadderElement[] { new OutVariable(new Operand("???", null, Modifier.None)) };
                // The structured text block starts with empty text and only EN and ENO pins.
                case Toolbox.ItemType.StructuredTextBlock:
                    return new ILadderElement[] { new StructuredTextBlock(string.Empty, new Input(new Pin("EN", Modifier.None), Sequence.Void), new Output(new Pin("ENO", Modifier.None), null)) };
                // ItemTypes without a case, such as ItemType.None, give an empty array, so the
                // caller gets no element rather than an exception.
                default:
                    return Array.Empty<ILadderElement>();
            }
        }

        /// <summary>
        /// Returns a new network built with null for its first four arguments, false and an empty
        /// sequence, wrapped in an array like the element factory's results.
        /// </summary>
        internal static Network[] GetNewNetworkElementFromToolbox()
        {
            Network ret = new Network(null, null, null, null, false, Sequence.Void);
            return new Network[] { ret };
        }
    }

    /// <summary>
    /// Category with LD ToolBoxItems
    /// </summary>
    class LadderToolBoxCategory : PELTELOR.ElreVia.ToolBox.IToolBoxCategory
    {
        /// <summary>
        /// One shared instance serves as the ladder category, and its Description and Text come
        /// from resource strings.
        /// </summary>
        internal static readonly LadderToolBoxCategory Singleton = new LadderToolBoxCategory();

        #region IToolBoxCategory Members

        public string Description
        {
            get { return Resource.ToolBoxCategory_Description; }
        }

        public string Text
        {
            get { return Resource.ToolBoxCategory_Name; }
        }
        #endregion
    }

}
