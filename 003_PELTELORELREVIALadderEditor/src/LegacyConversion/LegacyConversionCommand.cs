/*
 * Converts selected objects through the legacy conversion service as a batch command and then
 * normalizes the results. The objects come from either the navigator's selected nodes or the
 * editor in front. CreateBatchArguments turns that selection into "projectHandle@objectGuid"
 * strings, and ExecuteBatch parses them back. ExecuteBatch then closes any open editors on those
 * objects, converts each one under a progress operation, and reopens the editors it closed. It
 * finishes by showing either one success message or an error summary, and a failure on one object
 * never stops the others.
 */
namespace PELTELOR.ELREVIA.LadderEditor.LegacyConversion
{
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Commands;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Core.OnlineHelp;
    using PELTELOR.ElreVia.Core.Views;
    using PELTELOR.ElreVia.NavigatorControl;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using PELTELOR.ELREVIA.LadderObjectAP;
    using PELTELOR.ELREVIA.LadderObject.Identification;
    using Tuple = System.Tuple;
    [TypeGuid("{39487D94-5276-477D-9866-FC22DAB08063}")]
    [AssociatedOnlineHelpTopic("elrevia_ladder.chm::/_ld_cmd_convert_to_new_ladder.htm")]
    public sealed class LegacyConversionCommand: IStandardCommand2
    { 
        public Guid Category => LadderCommandCategory.TypeGuid;
        public string Name => Resource.CommandName_LegacyConversion;
        public string Description => Name;
        public string ToolTipText => Name;
        public Icon SmallIcon => null;
        public Icon LargeIcon => SmallIcon;
        public bool Enabled => true;
        public string[] BatchCommand { get; } = new[]{"ladder", "legacyconversion"};

        public void AddedToUI()
        {
        }

        public string[] CreateBatchArguments()
        {
            return CreateBatchArguments(false);
        }

        public string[] CreateBatchArguments(bool bInvokedByContextMenu)
        {
            // Each convertible object becomes one argument; for example, handle 3 with a given
            // guid yields "3@" followed by that guid's default string form.
            return EnumerateConvertibleObjects(bInvokedByContextMenu)
                .Select(locus => $"{locus.ProjectHandle}@{locus.ObjectGuid}")
                .ToArray();
        }

        public void ExecuteBatch(string[] arguments)
        {
            var locuses = arguments
                .Select(argument =>
                {
                    // Any parse failure, such as a missing '@', a non-integer handle or a bad
                    // guid, is reported as the same exception for argument position 0. Because
                    // ToArray forces every argument to be parsed first, a bad argument throws
                    // before any editor is closed.
                    try
                    {
                        var splits = argument.Split('@');
                        var projectHandle = int.Parse(splits[0]);
                        var objectGuid = Guid.Parse(splits[1]);
                        return new Locus(projectHandle, objectGuid);
                    }
                    catch
                    {
                        throw new BatchWrongArgumentTypeException(BatchCommand, 0, "<projectHandle>@<objectGuid>");
                    }
                })
                .ToArray();

            // ToArray runs CloseEditors on every object before conversion starts, but only keeps
            // those that actually had open views, so editors that were closed are the only ones
            // reopened afterwards.
            var viewsToBeReopened = locuses.Where(CloseEditors).ToArray();

            var progressCallback = APEnvironment.Engine.StartLengthyOperation();
            // One progress task is sized to the number of objects, and ConvertSingleObject
            // advances it once per object.
            progressCallback.NextTask(string.Empty, locuses.Length, string.Empty);
            // ToArray forces all conversions to finish before the progress operation ends and
            // before editors are reopened.
            var conversionResults = locuses.Select(locus => ConvertSingleObject(locus, progressCallback)).ToArray();
            progressCallback.Finish();

            foreach (var locus in viewsToBeReopened)
            {
                OpenEditor(locus);
            }

            // Item3 holds the caught exception (null on success) and Item2 the object's full name.
            var errorCount = conversionResults.Count(cr => cr.Item3 != null);
            var count = conversionResults.Length;
            var firstError = conversionResults.FirstOrDefault(cr => cr.Item3 != null)?.Item3;
            var errorNames = conversionResults.Where(cr => cr.Item3 != null).Select(cr => cr.Item2);

            if (errorCount == 0)
            {
                var msg = string.Format(Resource.LegacyConversion_Success, count);
                APEnvironment.MessageService.Information(msg, "LegacyConversion_Success");
                return;
            }

            // Only the first error's message is shown, alongside the newline-separated names of
            // all failed objects.
            var message = string.Format(Resource.LegacyConversion_Error, errorCount, count, string.Join(Environment.NewLine, errorNames), firstError?.Message);
            APEnvironment.MessageService.Error(message, "LegacyConversion_Error");
        }

        private static Tuple<Locus, string, Exception> ConvertSingleObject(Locus locus, IProgressCallback progressCallback)
        {
            // Starts empty so that a failure inside GetFullName still produces a result tuple,
            // just with an empty name.
            var objectName = "";
            try
            {
                objectName = APEnvironment.ObjectMgr.GetFullName(locus.ProjectHandle, locus.ObjectGuid);
                progressCallback.TaskProgress(objectName);
                var dataModels = APEnvironment.LegacyConversionService.Convert(locus.ProjectHandle, locus.ObjectGuid);
                // Each converted data model is normalized in place before injection, and the extra
                // outputs of Normalize are discarded.
                for (var i = 0; i < dataModels.Length; i++)
                {
                    dataModels[i] = APEnvironment.NormalizationService.Normalize(dataModels[i], out _, out _);
                }
                APEnvironment.LegacyConversionService.Inject(locus.ProjectHandle, locus.ObjectGuid, dataModels);
                return Tuple.Create(locus, objectName, (Exception)null);
            }
            catch (Exception ex)
            {                
                // The exception is returned instead of rethrown, which lets ExecuteBatch count
                // failures and continue with the remaining objects.
                return Tuple.Create(locus, objectName, ex);
            }
        }
        private static bool CloseEditors(Locus locus)
        {
            var editorViews = APEnvironment.Engine.Frame.GetEditorViews(locus.ProjectHandle, locus.ObjectGuid);
            foreach (var view in editorViews)
            {
                APEnvironment.Engine.Frame.CloseView(view);
            }
            // Reports whether this object had any editor views, which decides if ExecuteBatch
            // reopens an editor for it afterwards.
            return editorViews.Any();
        }

        private static void OpenEditor(Locus locus)
        {
            var metaObjectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(locus.ProjectHandle, locus.ObjectGuid);
            APEnvironment.Engine.Frame.OpenEditorView(metaObjectStub);
        }

        public bool IsVisible(bool bContextMenu)
        {
            return EnumerateConvertibleObjects(bContextMenu).Any();
        }

        public void RemovedFromUI()
        {
        }

        /// <summary>
        /// In context-menu mode the navigator's selected nodes are used, falling back to an empty
        /// set when the active view is not a navigator or nothing is selected. Otherwise only the
        /// editor in front is used, if there is one. The CanConvert filter is applied lazily, so
        /// IsVisible's Any stops at the first convertible object.
        /// </summary>
        private static IEnumerable<Locus> EnumerateConvertibleObjects(bool contextMenu)
        {
            IEnumerable<Locus> selection;
            if (contextMenu)
            {
                selection = (APEnvironment.Engine.Frame.ActiveView as INavigatorControl)
                 ?.SelectedSVNodes?.Select(svNode => new Locus(svNode.ProjectHandle, svNode.ObjectGuid)) ?? Enumerable.Empty<Locus>();
            }
            else if (APEnvironment.Engine.Frame.EditorViewInFront != null)
            {
                var editor = APEnvironment.Engine.Frame.EditorViewInFront.Editor;
                selection = new[]{ new Locus(editor.ProjectHandle, editor.ObjectGuid)};
            }
            else
            {
                selection = Enumerable.Empty<Locus>();
            }

            return selection.Where(locus => APEnvironment.LegacyConversionService.CanConvert(locus.ProjectHandle, locus.ObjectGuid));
        }
    }
}
