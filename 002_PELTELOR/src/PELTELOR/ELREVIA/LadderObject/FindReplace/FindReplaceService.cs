using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Visitor;
using PELTELOR.ELREVIA.LadderObject.Modification;

namespace PELTELOR.ELREVIA.LadderObject.FindReplace
{
    [TypeGuid("{3B114737-2871-4D55-B01F-7AC043E8A564}")]
    public class FindReplaceService : IFindReplaceService
    {
        /// <summary>
        /// Sammel alle veränderlichen Textfelder im gesamten Ladder-Diagramm
        /// </summary>
        /// <param name="dataModel">Ladder-Diagramm</param>
        /// <param name="identificationModel">Bezeichnungsmodell</param>
        /// <returns>Array aller Textfelder</returns>
        public SearchableTextBlock[] CollectSearchableTextBlocks(LadderDataModel dataModel, IIdentificationModel identificationModel)
        {
            ILadderVisitorService visitor = LadderServices.Visitor;
            SeachableTextBlockCollectorVisitor collector = new SeachableTextBlockCollectorVisitor();
            collector.Init(visitor, identificationModel);
            collector.Visit(dataModel);
            return collector.Blocks.ToArray();
        }

        /// <summary>
        /// Sammel alle veränderlichen Textfelder für einen gegebenen Ladder-Ausdruck
        /// </summary>
        /// <param name="position">Id eines Ladder-Ausdruckes abhängig vom Identification-Model. Entspricht eine Operand, Block ein Netzwerk, ...</param>
        /// <param name="identificationModel">Bezeichnungsmodell</param>
        /// <returns>Array aller Textfelder</returns>
        public SearchableTextBlock[] CollectSearchableTextBlocks(long position, IIdentificationModel identificationModel)
        {
            // An id that maps to no object, or to an element type not listed below, falls through
            // the switch and yields an empty array.
            object? obj = identificationModel.GetObject(position);
            ILadderVisitorService visitor = LadderServices.Visitor;
            SeachableTextBlockCollectorVisitor collector = new SeachableTextBlockCollectorVisitor();
            collector.Init(visitor, identificationModel);
            // Only text-bearing element types are dispatched directly; each Visit call then walks
            // children through the visitor service.
            switch (obj)
            {
                case Network network:
                    collector.Visit(network);
                    break;
                case Operand operand:
                    collector.Visit(operand);
                    break;
                case Block block:
                    collector.Visit(block);
                    break;
                case StructuredTextBlock stb:
                    collector.Visit(stb);
                    break;
                case Jump jump:
                    collector.Visit(jump);
                    break;
                case Input input:
                    collector.Visit(input);
                    break;
                case Output output:
                    collector.Visit(output);
                    break;
            }
            return collector.Blocks.ToArray();
        }

        /// <summary>
        /// Ersetzt ein Textfeld eines Ladder-Ausdrucks
        /// </summary>
        /// <param name="position">Position des Textfeldes (zu ersetzenden Stelle im Text eines Netzwerk, Block, Operanden, ...)</param>
        /// <param name="length">Länge der zu ersetzenden Textes</param>
        /// <param name="replacement">neue Text</param>
        /// <param name="locus">Zugriff auf das Ladder-Diagramm</param>
        /// <param name="identificationModel">Bezeichnungsmodell</param>
        /// <param name="dataModel">aktuelles Ladder-Diagramm</param>
        /// <returns>neues Ladder-Diagramm nach der Ersetzung</returns>
        public LadderDataModel Replace(long position, int length, string replacement, ILocus locus, IIdentificationModel identificationModel, LadderDataModel dataModel)
        {
            // The id is split into an element path and a part; the part selects which text field
            // is edited and is passed on as the offset.
            ILadderPath? path = identificationModel.Convert(position, out var part);
            if (path != null)
            {
                // The edit state is scoped to this single path, so only that element is modified.
                EditorState editorState = new EditorState(dataModel, identificationModel, locus, new ILadderPath[] { path }, EditorState.NoDropPath);
                ModificationService modifier = new ModificationService();
                // A null promise means the change could not be applied; then the model is returned
                // unchanged, as it is when the id does not convert.
                ModificationPromise? promise = modifier.ChangeText(part, length, replacement, editorState);
                if (promise != null)
                {
                    // The replacement produces a new data model rather than mutating the one
                    // passed in.
                    return promise.Invoke().DataModel;
                }
            }
            return dataModel;
        }

    }
}
