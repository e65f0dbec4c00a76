using PELTELOR.ElreVia.AutoDeclare;
using PELTELOR.ElreVia.Bookmarks;
using PELTELOR.ElreVia.Breakpoints;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.IECTextEditor;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.STObject;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ELREVIA.LadderObject;
using PELTELOR.ELREVIA.LadderObject.Identification;
using PELTELOR.ELREVIA.LadderObject.LanguageModel;
using PELTELOR.ELREVIA.LadderObject.Layout;
using PELTELOR.ELREVIA.LadderObject.LegacyConversion;
using PELTELOR.ELREVIA.LadderObject.Modification;

namespace PELTELOR.ELREVIA.LadderEditor
{
    /// <summary>
    /// The services the editor uses: the LD services of the library, and the IDE's services. The IDE's services
    /// are settable, so a host can put in its own; each starts as one instance of the IDE framework's stand-in.
    /// </summary>
    public static class APEnvironment
    {
        public static IUndoManager CreateUndoMgr()
        {
            return new UndoManager();
        }

        #region Library services

        public static IIdentificationService IdentificationService => LadderServices.Identification;

        public static ILayoutService LayoutService { get; } = new LayoutService();

        public static IModificationService3 Modification { get; } = new ModificationService();

        /// <summary>The symbol information service registered in the library, or null when none is.</summary>
        public static ISymbolInformationService2 SymbolInformationService => (ISymbolInformationService2)LadderServices.SymbolInformation;

        public static IMonitoringExpressionService MonitoringExpressionService { get; } = new MonitoringExpressionService();

        public static INormalizationService NormalizationService => LadderServices.Normalization;

        /// <summary>No library class converts legacy LD objects yet, so this stays null until a host sets it.</summary>
        public static ILegacyConversionService LegacyConversionService { get; set; }

        #endregion

        #region IDE services

        public static IEngine Engine { get; set; } = PELTELOR.ElreVia.Core.Engine.Instance;

        /// <summary>Starts as the engine's message service, so both report into the same place.</summary>
        public static IMessageService MessageService { get; set; } = Engine.MessageService;

        public static IBPManager7 BPMgr { get; set; } = BPManager.Instance;

        public static IBookmarkManager BookmarkMgr { get; set; } = BookmarkManager.Instance;

        public static IOptionStorage OptionStorage { get; set; } = new OptionStorage();

        public static IObjectManager ObjectMgr { get; set; } = new ObjectManager();

        public static IOnlineManager OnlineMgr { get; set; } = OnlineManager.Instance;

        public static LanguageModelManager LanguageModelMgr => LanguageModelManager.Instance;

        public static ISTImplementationObject CreateSTImplementationObject()
        {
            return new STImplementationObject();
        }

        public static ISingleLineIECTextEditor9 CreateSingleLineIECTextEditor()
        {
            return new SingleLineIECTextEditor();
        }

        public static IInputAssistantService CreateInputAssistantService()
        {
            return new InputAssistantService();
        }

        public static IAutoDeclareService CreateAutoDeclareService()
        {
            return new AutoDeclareService();
        }

        public static IChangeForceValueService CreateChangeForceValueService()
        {
            return new ChangeForceValueService();
        }

        #endregion
    }
}
