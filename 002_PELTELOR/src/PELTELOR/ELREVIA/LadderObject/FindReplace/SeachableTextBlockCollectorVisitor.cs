/*
 * Collects the non-empty text fields of a ladder diagram into Blocks by walking it through the
 * visitor service, for example network title, comment and label, operand expression and comment,
 * block type, structured-text code and jump target. Init must run before any Visit, because every
 * Visit that touches the service or the identification model dereferences them with the
 * null-forgiving operator. Visit(LadderDataModel) sends each network back through the service, and
 * Visit(Network) records the network's own texts and then dispatches its sequence. Each text
 * becomes a SearchableTextBlock, cut to a fixed maximum length and tagged with two position ids.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Visitor;

using static PELTELOR.ELREVIA.LadderObject.Identification.LadderPathPart;

namespace PELTELOR.ELREVIA.LadderObject.FindReplace
{
    [TypeGuid("{330BE2A7-46C4-4E0E-912B-8631487521FE}")]
    public sealed class SeachableTextBlockCollectorVisitor : ILadderVisitor
    {
        private ILadderVisitorService? _lvs;
        private IIdentificationModel? _identificationModel;
        /// <summary>
        /// Blocks keeps growing across every Visit on this instance and nothing here clears it, so
        /// a reused collector would mix results.
        /// </summary>
        public List<SearchableTextBlock> Blocks { get; private set; } = new List<SearchableTextBlock>();

        private const int MAX_TEXT_LENGTH = 4096;   // Some arbitrary number to potentially avoid lag on very long text blocks.

        public void Init(ILadderVisitorService lvs, IIdentificationModel identificationModel)
        {
            // Stores what the Visit methods dereference with the null-forgiving operator; a Visit
            // that needs them before this call throws a NullReferenceException.
            _lvs = lvs;
            _identificationModel = identificationModel;
        }

        public Traversal Visit(LadderDataModel model)
        {
            foreach (Network network in model.Networks)
            {
                // Going back through the service, rather than calling Visit(Network) directly,
                // lets the service drive the per-network traversal.
                _lvs!.AcceptVisitor(this, network);
            }

            return Traversal.Specific;
        }

        public Traversal Visit(Network network)
        {
            // The network's title, comment and label are added before its sequence is dispatched,
            // so in Blocks they come ahead of the texts of its elements.
            ILadderPath path = _identificationModel!.GetPath(network);
            AddSearchableTextBlock(path, NetworkTitle, network.Title);
            AddSearchableTextBlock(path, NetworkComment, network.Comment);
            AddSearchableTextBlock(path, NetworkLabel, network.Label);
            _lvs!.AcceptVisitor(this, network.Sequence);
            return Traversal.Specific;
        }

        public Traversal Visit(Sequence seq)
        {
            return Traversal.Default;  // visit elements of the sequence individually
        }

        public Traversal Visit(Operand	operand)
        {
            ILadderPath path = _identificationModel!.GetPath(operand);
            // An operand gives up to two blocks under the same path, expression first and then
            // comment.
            AddSearchableTextBlock(path, OperandExpression, operand.Expression);
            AddSearchableTextBlock(path, OperandComment, operand.Comment);
            return Traversal.Default;
        }

        public Traversal Visit(Contact	contact)
        {
            // Debug.Fail only acts in debug builds, and a release build just returns Default.
            Debug.Fail("not used here");
            return Traversal.Default;
        }

        public Traversal Visit(Coil	coil)
        {
            Debug.Fail("not used here");
            return Traversal.Default;
        }

        public Traversal Visit(Block block)
        {
            ILadderPath path = _identificationModel!.GetPath(block);
            AddSearchableTextBlock(path, BlockType, block.BlockType);
            return Traversal.Default;
        }

        public Traversal Visit(StructuredTextBlock structuredTextBlock)
        {
            ILadderPath path = _identificationModel!.GetPath(structuredTextBlock);
            AddSearchableTextBlock(path, BlockSTCode, structuredTextBlock.Code);
            return Traversal.Default;
        }



        public Traversal Visit(Jump	jump)
        {
            ILadderPath path = _identificationModel!.GetPath(jump);
            AddSearchableTextBlock(path, JumpTarget, jump.Target);
            return Traversal.Default;
        }

        public Traversal Visit(Return ret)
        {
            Debug.Fail("not used here");
            return Traversal.Default;
        }

        public Traversal Visit(InVariable	inVariable)
        {
            Debug.Fail("not used here");
            return Traversal.Default;
        }

        public Traversal Visit(OutVariable	outVariable)
        {
            Debug.Fail("not used here");
            return Traversal.Default;
        }

        public Traversal Visit(ParallelOpen	parallelOpen)
        {
            Debug.Fail("not used here");
            return Traversal.Default;
        }

        public Traversal Visit(ParallelClosed	parallelClosed)
        {
            Debug.Fail("not used here");
            return Traversal.Default;
        }

        public Traversal Visit(Input	input)
        {
            // Input has no text of its own here, and returning Default lets the traversal go on as
            // it normally would.
            return Traversal.Default;
        }

        public Traversal Visit(Output	output)
        {
            return Traversal.Default;
        }

        private void AddSearchableTextBlock(ILadderPath path, LadderPathPart part, string txt)
        {
            // Empty text is skipped, so a network with no comment adds no comment block.
            if (txt != string.Empty)
            { 
                // Extra for presentation. Lets us know where the text came from.
                var longPos = _identificationModel!.Convert(path.WithPart(part), 0);
                // The short id names the element alone and the long id names the text field within
                // it, both converted at offset 0; for a network comment, PositionIds become
                // {network id, comment field id} and PositionOffsets become {(int)NetworkComment,
                // 0}.
                var shortPos = _identificationModel!.Convert(path.WithoutPart(), 0);

                Blocks.Add(new SearchableTextBlock()
                {
                    Text = TruncateText(txt),
                    PositionIds = new long[] { shortPos, longPos },
                    PositionOffsets = new int[] { (int)part, 0 }
                });
            }
        }

        private static string TruncateText(string text)
        {
            // Only the prefix is kept, so character offsets into the stored text still match the
            // original; a 5000-character code gives its first 4096 characters, while exactly 4096
            // is returned unchanged.
            if (text.Length > MAX_TEXT_LENGTH)
            {
                return text.Substring(0, MAX_TEXT_LENGTH);
            }
            return text;
        }
    }
}
