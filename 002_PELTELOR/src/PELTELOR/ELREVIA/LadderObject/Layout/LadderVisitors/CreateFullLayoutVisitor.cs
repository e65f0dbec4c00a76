/*
 * Lays out a whole ladder model from scratch: each network is visited in order, the element it
 * produces is appended to a model builder, and the builder is then given the registered path
 * navigation entries and built into the result.
 */
using PELTELOR.ELREVIA.LadderObject.Diff;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.Layout.Builder;
using PELTELOR.ELREVIA.LadderObject.Layout.Options;
using PELTELOR.ELREVIA.LadderObject.Visitor;

namespace PELTELOR.ELREVIA.LadderObject.Layout.LadderVisitors
{
	public sealed class CreateFullLayoutVisitor : CreateLayoutVisitorBase
	{
		public CreateFullLayoutVisitor(LayoutOptions options, IIdentificationModel identModel, ILadderVisitorService lvs, IMods mods, ILocus locus, ILocus onlineAppLocus)
			: base(options, identModel, lvs, mods, locus, onlineAppLocus)
		{
		}

		public override Traversal Visit(LadderDataModel model)
		{
			ILadderPath pathOrThrow = GetPathOrThrow(model);
			ModelLayoutBuilder modelLayoutBuilder = new ModelLayoutBuilder(_options, pathOrThrow);
			foreach (Network network in model.Networks)
			{
				_lvs.AcceptVisitor(this, network);

				modelLayoutBuilder = modelLayoutBuilder.Setup(n =>
				{
					n.AddPrebuiltElement(_lastBuiltElement);
				});
			}

			// The builder receives the entries registered while the networks were visited before
			// Build runs.
			modelLayoutBuilder._registeredPathNavs = _pathNavDict;

			_lastBuiltElement = modelLayoutBuilder.Build();
			Result = _lastBuiltElement;

			return Traversal.Specific;
		}
	}
}
