/*
 * Immutable holder that pairs a declaration statement sequence and an implementation statement
 * sequence with one expression. The constructor takes implementation first and declaration second,
 * the reverse of the property order.
 */
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ELREVIA.LadderObject.Util;

namespace PELTELOR.ELREVIA.LadderObject.LanguageModel
{
    internal class LadderLanguageModel : ILadderLanguageModel
    {
        public LadderLanguageModel(ISequenceStatement implStatement, ISequenceStatement declStatement, IExpression expression)
        {
            Implementation = implStatement;
            Declaration = declStatement;
            Expression = expression;
        }

        public ISequenceStatement Declaration { get; }

        public ISequenceStatement Implementation { get; }

        public IExpression Expression { get; }
    }
}
