/*
 * Describes an operator block: its operator, whether it compares values, and how many input pins
 * it allows. A conversion operator also records the text of the source and target operators parsed
 * from its name.
 */
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ELREVIA.LadderObjectAP.LanguageModel;

namespace PELTELOR.ELREVIA.LadderObjectAP.LanguageModel
{
    public sealed class OperatorInformation : IOperatorInformation
    {
        public Operator Operator { get; }

        public bool IsComparisonOperator { get; }

        public int MinInputPinCount { get; }

        public int MaxInputPinCount { get; }

        public string From { get; }

        public string To { get; }

        public OperatorInformation(Operator op, int minInputPinCount, int maxInputPinCount)
        {
            Operator = op;
            // Relies on Lt through Ne being one contiguous range in the Operator enum; any value
            // declared between them counts as a comparison.
            if (op >= Operator.Lt && op <= Operator.Ne)
                IsComparisonOperator = true;
            else
                IsComparisonOperator = false;
            MinInputPinCount = minInputPinCount;
            MaxInputPinCount = maxInputPinCount;
        }

        public OperatorInformation(string conversion) : this(Operator.Conversion, 1, 1)
        {
            IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(conversion, false, false, false, false);

            IToken token;
            // The first token of the text is taken as the conversion, split into source and target
            // operators whose texts become From and To.
            scanner.GetNext(out token);

            scanner.GetConversion(token, out Operator fromOp, out Operator toOp);

            From = scanner.GetOperatorText(fromOp);
            To = scanner.GetOperatorText(toOp);
        }
    }
}
