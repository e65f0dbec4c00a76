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
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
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
			// The IDE's standard library: the IEC standard function blocks, each with its inputs => its outputs.
			foreach (var fb in new[]
			{
				"TON IN:BOOL PT:TIME => Q:BOOL ET:TIME", "TOF IN:BOOL PT:TIME => Q:BOOL ET:TIME", "TP IN:BOOL PT:TIME => Q:BOOL ET:TIME",
				"CTU CU:BOOL RESET:BOOL PV:INT => Q:BOOL CV:INT", "CTD CD:BOOL LOAD:BOOL PV:INT => Q:BOOL CV:INT",
				"CTUD CU:BOOL CD:BOOL RESET:BOOL LOAD:BOOL PV:INT => QU:BOOL QD:BOOL CV:INT",
				"R_TRIG CLK:BOOL => Q:BOOL", "F_TRIG CLK:BOOL => Q:BOOL", "SR SET1:BOOL RESET:BOOL => Q1:BOOL", "RS SET:BOOL RESET1:BOOL => Q1:BOOL",
			})
			{
				var sides = fb.Split(new[] { " => " }, StringSplitOptions.None);
				IVariable[] Pins(string pins, VarFlag flag) => pins.Split(' ').Where(pin => pin.Contains(':'))
					.Select(pin => new Variable(pin.Split(':')[0], pin.Split(':')[1], flag | VarFlag.VarLocal)).ToArray();
				LanguageModelManager.Instance.Declare(ProjectHandle, new Signature(sides[0].Split(' ')[0], SignatureKind.FunctionBlock,
					Pins(sides[0], VarFlag.VarInput).Concat(Pins(sides[1], VarFlag.VarOutput)).ToArray()));
			}
		}

		/// <summary>The model of a JSON file as the JSON service saves it, or an empty model without a file.</summary>
		public static LadderDataModel LoadModel(string jsonFile)
		{
			return jsonFile == null
				? new LadderDataModel(new Network[0])
				: LadderServices.Serialization.Deserialize<LadderDataModel>(File.ReadAllText(jsonFile));
		}

		/// <summary>The IDE's object manager, in which the host registers the POU it opens.</summary>
		public static readonly ObjectManager Objects = new ObjectManager();

		/// <summary>The IDE's legacy LD objects and their conversion.</summary>
		public static readonly LegacyConversionService Legacy = new LegacyConversionService();

		/// <summary>
		/// Creates the LD object of a POU and an offline LD editor on it, in front in the IDE's frame. With a legacy content,
		/// the POU is a legacy LD object that holds that content.
		/// </summary>
		public static LadderEditor.LadderEditor OpenEditor(LadderDataModel model, string pouName, LadderDataModel legacyContent = null)
		{
			LadderEditor.APEnvironment.ObjectMgr = Objects;
			LadderEditor.APEnvironment.LegacyConversionService = Legacy;
			var implementation = new LadderImplementationObject(model);
			var pou = new POUObject(pouName, implementation);
			implementation.OwnerObject = pou;
			var objectGuid = Guid.NewGuid();
			Objects.Register(ProjectHandle, objectGuid, pouName);
			if (legacyContent != null)
				Legacy.Hold(ProjectHandle, objectGuid, implementation, legacyContent);
			var editor = new LadderEditor.LadderEditor();
			editor.Initialize(new ObjectEditor(ProjectHandle, objectGuid, pou), new LadderImplementationObjectProvider());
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

		/// <summary>
		/// The IDE's build of the LD object: its language model (the library makes it through the registered builder) is compiled, and the
		/// errors it reports become the object's compiler messages in the message storage.
		/// </summary>
		public static void Build(LadderEditor.LadderEditor editor)
		{
			var implementation = editor.GetImplementationObject(false);
			var parameters = new LanguageModelServiceParams
			{
				OwnerObjectName = editor.GetObjectToRead().Name,
				Locus = new Locus(ProjectHandle, editor.ObjectGuid),
			};
			var model = new LanguageModelService().GetImplementationLanguageModel(implementation.DataModel, implementation.IdentificationModel, parameters);
			Engine.Instance.MessageStorage.Clear();
			foreach (var message in LanguageModelBuilder.Compile(model))
				Engine.Instance.MessageStorage.Add(ProjectHandle, editor.ObjectGuid, message);
			editor.Invalidate(true);
		}
	}
}
