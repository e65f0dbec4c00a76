using System.Linq;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Modification;
using PELTELOR.ELREVIA.LadderObjectAP;

namespace PELTELOR.ELREVIA.LadderEditor.Editing
{
    /// <summary>
    /// Turns the selected layout elements into the model's elements or networks they stand for.
    /// </summary>
    internal static class CommonLayoutSelectionHelper
    {
        /// <summary>
        /// Selected networks come out in networks (and no elements); otherwise the selected elements
        /// of the primary element's network come out as one coherent, ordered piece of LD.
        /// </summary>
        internal static ILadderElement[] GetLadderElementsForLayoutElements(ILayoutElementBase[] layoutElements, ILadderImplementationObject impl,
            ILayoutElementBase primaryElement, out Network[] networks)
        {
            var identificationModel = impl.IdentificationModel;
            var objects = layoutElements.Where(e => e.Path != null)
                .Select(e => identificationModel.GetObject(e.Path.WithoutPart()))
                .Where(o => o != null)
                .Distinct()
                .ToArray();
            networks = objects.OfType<Network>().ToArray();
            if (networks.Length > 0)
            {
                return new ILadderElement[0];
            }
            var elements = objects.OfType<ILadderElement>().ToArray();
            var networkId = primaryElement?.Path?.NetworkId ?? layoutElements.FirstOrDefault()?.Path?.NetworkId ?? string.Empty;
            return new CompoundSelectionDataService().CreateOrderedCompoundElements(elements, identificationModel, networkId);
        }
    }
}
