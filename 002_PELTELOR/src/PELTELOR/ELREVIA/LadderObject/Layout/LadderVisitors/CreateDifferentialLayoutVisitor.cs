/*
 * Builds a model layout in which networks whose index is in the supplied map get a clone of their
 * earlier element and keep their earlier path navigation entries. All other networks are visited
 * again, and every element is appended to a model builder in network order.
 */
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Builder;
using PELTELOR.ELREVIA.LadderObject.Layout.Elements;
using PELTELOR.ELREVIA.LadderObject.Layout.ModelNavigation;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Layout.LadderVisitors
{
	public sealed class CreateDifferentialLayoutVisitor : CreateLayoutVisitorBase
	{
		/// <summary>
		/// Keyed by a network's index in model.Networks, not by its id.
		/// </summary>
		private readonly IReadOnlyDictionary<int, LayoutElementBase> _existingNetworkElements;

		public CreateDifferentialLayoutVisitor(LayoutOptions options, IIdentificationModel identModel, IReadOnlyDictionary<int, LayoutElementBase> existingNetworkElements, ILadderVisitorService lvs, ILocus locus)
			: base(options, identModel, lvs, null, locus, null)
		{
			_existingNetworkElements = existingNetworkElements;
		}

		public override Traversal Visit(LadderDataModel model)
		{
			ILadderPath pathOrThrow = GetPathOrThrow(model);
			ModelLayoutBuilder modelLayoutBuilder = new ModelLayoutBuilder(_options, pathOrThrow);

			// Takes a snapshot of the current path navigation entries and empties the live map, so
			// only networks that are reused or rebuilt in this pass register entries again.
			Dictionary<ILadderPath, PathNavigationItem> dictionary = null;
			if (_pathNavDict != null)
			{
				dictionary = new Dictionary<ILadderPath, PathNavigationItem>(_pathNavDict);
				_pathNavDict.Clear();
			}

			Network[] networks = model.Networks;
			for (int i = 0; i < networks.Length; i++)
			{
				Network network = networks[i];

				if (_existingNetworkElements.TryGetValue(i, out LayoutElementBase existingNetworkElement))
				{
					ReusePathNav(network.Id, dictionary);

					LayoutElementBase existingNetworkElementCopy = existingNetworkElement.CreateFullyLayoutedClone();
					modelLayoutBuilder = modelLayoutBuilder.Setup(n =>
					{
						n.AddPrebuiltElement(existingNetworkElementCopy);
					});
				}
				else
				{
					// The element appended next is read from _lastBuiltElement after this visit.
					_lvs.AcceptVisitor(this, network);

					modelLayoutBuilder = modelLayoutBuilder.Setup(n =>
					{
						n.AddPrebuiltElement(_lastBuiltElement);
					});
				}
			}

			modelLayoutBuilder._registeredPathNavs = _pathNavDict;

			_lastBuiltElement = modelLayoutBuilder.Build();
			Result = _lastBuiltElement;

			return Traversal.Specific;
		}

		private void ReusePathNav(string networkId, Dictionary<ILadderPath, PathNavigationItem> previousPathNavDict)
		{
			// With no live map, Visit made no snapshot either, so the query below would have
			// nothing to read.
			if (_pathNavDict == null)
			{
				return;
			}

			// Copies every snapshot entry whose path belongs to networkId back into the live map,
			// overwriting any entry already there for the same path.
			foreach (ILadderPath item in (from entry in previousPathNavDict
										  where entry.Key.NetworkId == networkId
										  select entry.Key).ToList())
			{
				_pathNavDict[item] = previousPathNavDict[item];
			}
		}
	}
}
