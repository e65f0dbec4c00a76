// Stand-in for the IDE's legacy conversion service: the IDE holds the legacy LD objects. The host that plays it
// holds each legacy object as the data models of its networks, beside the LD implementation object they go into.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.LegacyConversion;
using PELTELOR.ELREVIA.LadderObjectAP;

namespace PELTELOR.ELREVIA.Example
{
	public sealed class LegacyConversionService : ILegacyConversionService
	{
		private readonly Dictionary<Tuple<int, Guid>, Tuple<LadderImplementationObject, LadderDataModel[]>> _legacy =
			new Dictionary<Tuple<int, Guid>, Tuple<LadderImplementationObject, LadderDataModel[]>>();

		/// <summary>Holds an object as legacy: its content, a data model for each network, and its LD implementation object.</summary>
		public void Hold(int projectHandle, Guid objectGuid, LadderImplementationObject implementation, LadderDataModel content)
		{
			_legacy[Tuple.Create(projectHandle, objectGuid)] =
				Tuple.Create(implementation, content.Networks.Select(network => new LadderDataModel(new[] { network })).ToArray());
		}

		public bool CanConvert(int projectHandle, Guid objectGuid)
		{
			return _legacy.ContainsKey(Tuple.Create(projectHandle, objectGuid));
		}

		public LadderDataModel[] Convert(int projectHandle, Guid objectGuid)
		{
			return Find(projectHandle, objectGuid).Item2.ToArray();
		}

		/// <summary>The networks of the models become the LD implementation object's, and the object is legacy no longer.</summary>
		public void Inject(int projectHandle, Guid objectGuid, LadderDataModel[] dataModels)
		{
			Find(projectHandle, objectGuid).Item1.DataModel = new LadderDataModel(dataModels.SelectMany(model => model.Networks).ToArray());
			_legacy.Remove(Tuple.Create(projectHandle, objectGuid));
		}

		private Tuple<LadderImplementationObject, LadderDataModel[]> Find(int projectHandle, Guid objectGuid)
		{
			if (!_legacy.TryGetValue(Tuple.Create(projectHandle, objectGuid), out var legacy))
				throw new InvalidOperationException("The object is no legacy LD object.");
			return legacy;
		}
	}
}
