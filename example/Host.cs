using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.FindReplace;
using PELTELOR.ELREVIA.LadderObjectAP;
using PELTELOR.ELREVIA.LadderObjectAP.LanguageModel;

namespace PELTELOR.ELREVIA.Example
{
	/// <summary>
	/// What the IDE does to show an LD object: it loads the AP layer, which registers its services, and opens
	/// an LD editor on the object's implementation.
	/// </summary>
	public static class Host
	{
		public const int ProjectHandle = 1;

		/// <summary>Registers the AP layer's external services, as the IDE does when it loads the layer.</summary>
		public static void LoadApLayer()
		{
			var registry = new LadderObjectExternalServiceRegistry();
			registry.RegisterExternalService(new SymbolInformationService());
			registry.RegisterExternalService(new BreakpointInformationService());
			registry.RegisterExternalService(new LanguageModelBuilderFactory());
		}

		/// <summary>The model of a JSON file as the JSON service saves it, or an empty model without a file.</summary>
		public static LadderDataModel LoadModel(string jsonFile)
		{
			return jsonFile == null
				? new LadderDataModel(new Network[0])
				: LadderServices.Serialization.Deserialize<LadderDataModel>(File.ReadAllText(jsonFile));
		}

		/// <summary>Creates the LD object of a POU and an offline LD editor on it, in front in the IDE's frame.</summary>
		public static LadderEditor.LadderEditor OpenEditor(LadderDataModel model, string pouName)
		{
			var implementation = new LadderImplementationObject(model);
			var pou = new POUObject(pouName, implementation);
			implementation.OwnerObject = pou;
			var editor = new LadderEditor.LadderEditor();
			editor.Initialize(new ObjectEditor(ProjectHandle, Guid.NewGuid(), pou), new LadderImplementationObjectProvider());
			editor.OnlineState = new OnlineState();
			// The IDE's frame shows the view in front, where the IDE's commands find it.
			Engine.Instance.Frame.RegisterView(editor);
			Engine.Instance.Frame.ActiveView = Engine.Instance.Frame.EditorViewInFront = editor;
			return editor;
		}

		/// <summary>
		/// Logs in to an application: the IDE's compiler knows the variables the LD object uses (the operands of
		/// contacts and coils as BOOL, the others as INT), and the editor goes online with it.
		/// </summary>
		public static Guid GoOnline(LadderEditor.LadderEditor editor)
		{
			var application = Guid.NewGuid();
			var implementation = editor.GetImplementationObject(false);
			var identification = implementation.IdentificationModel;
			var operands = new FindReplaceService().CollectSearchableTextBlocks(implementation.DataModel, identification)
				.Select(block => identification.GetObject(block.PositionIds[0]) as Operand)
				.Where(operand => operand != null && Regex.IsMatch(operand.Expression, "^[A-Za-z_][A-Za-z0-9_.]*$"));
			foreach (var operand in operands)
			{
				var owner = identification.GetObject(identification.GetPath(operand).GetParent());
				var type = owner is Contact || owner is Coil ? new CompiledType(TypeClass.Bool, "BOOL") : new CompiledType(TypeClass.Int, "INT");
				LanguageModelManager.Instance.DeclareVarReference("Application." + editor.GetObjectToRead().Name, new VarRef(application, new WatchExpression(operand.Expression, type)));
			}
			editor.OnlineState = new OnlineState { OnlineApplication = application, InstancePath = "Application." + editor.GetObjectToRead().Name };
			return application;
		}
	}
}
