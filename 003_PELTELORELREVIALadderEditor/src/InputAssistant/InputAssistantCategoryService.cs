using System;
using System.Linq;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObjectAP;

namespace PELTELOR.ELREVIA.LadderEditor.InputAssistant
{
    /// <summary>
    /// The input assistant categories that a text of the LD object offers: an operand takes the
    /// variables declared for the object; other texts take no symbols.
    /// </summary>
    internal sealed class InputAssistantCategoryService
    {
        internal IInputAssistantCategory[] GetCategoriesForObject(ILadderImplementationObject implObject, ILocus locus, ILadderPath path)
        {
            if (path?.Part == LadderPathPart.OperandExpression)
                return new IInputAssistantCategory[] { new VariablesCategory(locus) };
            return Array.Empty<IInputAssistantCategory>();
        }
    }

    /// <summary>
    /// The variables of the signature that the language model manager holds for an object.
    /// </summary>
    internal sealed class VariablesCategory : IInputAssistantCategory
    {
        private readonly ILocus _locus;

        internal VariablesCategory(ILocus locus)
        {
            _locus = locus;
        }

        internal string[] GetItems()
        {
            var signature = APEnvironment.LanguageModelMgr.FindSignature(_locus.ProjectHandle, _locus.ObjectGuid);
            return signature?.Variables.Select(variable => variable.OrgName).ToArray() ?? Array.Empty<string>();
        }
    }
}
