using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ELREVIA.LadderObject.Identification;

namespace PELTELOR.ELREVIA.LadderEditor.Controls {
    /// <summary>
    /// A message of the compiler that belongs to one item of the LD object, identified by its position id.
    /// </summary>
    public sealed class MessageIndication {
        public MessageIndication(long itemId, IMessage message, string text, bool isError) {
            ItemId = itemId;
            Message = message;
            Text = text;
            IsError = isError;
        }

        public long ItemId { get; }

        public IMessage Message { get; }

        public string Text { get; }

        public bool IsError { get; }
    }

    /// <summary>
    /// Gives the messages that the IDE holds for the editor's object as indications on its items. The
    /// messages of a model go stale when the model changes; the IDE's compiler renews them once the
    /// language model has been updated.
    /// </summary>
    public sealed class MessageIndicationController {
        private readonly LadderEditor _editor;

        internal MessageIndicationController(LadderEditor editor) {
            _editor = editor;
        }

        internal bool UpdateLanguageModelRequired { get; private set; }

        internal void Initialize() {
            UpdateLanguageModelRequired = true;
        }

        internal void Uninitialize() {
            UpdateLanguageModelRequired = false;
        }

        internal void SetUpdateLanguageModelRequired() {
            UpdateLanguageModelRequired = true;
            _editor.Invalidate(true);
        }

        internal IEnumerable<MessageIndication> GetMessageIndications(Func<MessageIndication, bool> predicate) {
            return APEnvironment.Engine.MessageStorage.GetMessages(_editor.ProjectHandle, _editor.ObjectGuid)
                .Select(message => {
                    PositionHelper.SplitPosition(message.Position, out long itemId, out short _);
                    return new MessageIndication(itemId, message, message.Text, message.IsError);
                })
                .Where(predicate)
                .ToArray();
        }

        /// <summary>
        /// The path of the object whose messages a layout element indicates: the element's path without
        /// its part. Elements without an object of their own (insert positions, monitoring, power rail)
        /// indicate nothing. isJumpLabel tells that the element is the label of a jump.
        /// </summary>
        internal static ILadderPath SanitizePathForMessageIndication(ILadderPath path, out bool ignoreIndication, out bool isJumpLabel) {
            isJumpLabel = path?.Part == LadderPathPart.JumpTarget;
            switch (path?.Part) {
                case null:
                case LadderPathPart.NetworkPowerRail:
                case LadderPathPart.Before:
                case LadderPathPart.Above:
                case LadderPathPart.Below:
                case LadderPathPart.Last:
                case LadderPathPart.LeftGap:
                case LadderPathPart.InputPosition:
                case LadderPathPart.OutputPosition:
                case LadderPathPart.EnablePosition:
                case LadderPathPart.MonitoringText:
                case LadderPathPart.MonitoringBreakpoint:
                    ignoreIndication = true;
                    return null;
            }
            ignoreIndication = false;
            return path.WithoutPart();
        }
    }

    internal static class MessageIndicationPaintHelper {
        /// <summary>
        /// The messages to indicate: the errors when there are any, else all messages; with the number
        /// of errors and of other messages, and whether errors or only other messages are indicated.
        /// </summary>
        internal static void GetMessagesToIndicate(IEnumerable<MessageIndication> messageIndications, out IEnumerable<MessageIndication> indications,
            out int errorCount, out int otherCount, out bool indicatesErrors, out bool indicatesOthers) {
            var all = messageIndications.ToArray();
            var errors = all.Where(mi => mi.IsError).ToArray();
            errorCount = errors.Length;
            otherCount = all.Length - errors.Length;
            indicatesErrors = errorCount > 0;
            indicatesOthers = !indicatesErrors && otherCount > 0;
            indications = indicatesErrors ? errors : all;
        }
    }
}
