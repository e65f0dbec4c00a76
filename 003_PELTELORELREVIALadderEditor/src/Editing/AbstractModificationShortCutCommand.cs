/*
 * Supplies the shared parts of the editor's short-cut commands: the display texts fall back to
 * Name, the category is the ladder command category, and both enabling and executing call the
 * front LD editor's ModifyItemByCommand with the subclass's RelevantCommand, Enabled passing true
 * and ExecuteBatch false as the last argument.
 */
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ELREVIA.LadderObject.Modification;

namespace PELTELOR.ELREVIA.LadderEditor.Editing
{
    /// <summary>
    /// The base of the short-cut commands that apply one modification command to the selection of
    /// the LD editor in front. A command that needs more than one modification command overrides
    /// Enabled and ExecuteBatch.
    /// </summary>
    public abstract class AbstractModificationShortCutCommand
    {
        internal const string BatchCmdCategory = "ladder";

        internal const string BatchCmdSubCategory = "modify";

        internal abstract string[] CmdBatchCommand { get; }

        /// <summary>
        /// The base getter throws NotSupportedException, so a subclass that keeps the base Enabled
        /// or ExecuteBatch has to override it.
        /// </summary>
        internal virtual ModificationCommand RelevantCommand
        {
            get { throw new NotSupportedException(); }
        }

        public abstract string Name { get; }

        public Guid Category
        {
            get { return LadderCommandCategory.TypeGuid; }
        }

        public string Description
        {
            get { return Name; }
        }

        public string ToolTipText
        {
            get { return Name; }
        }

        public virtual Icon SmallIcon
        {
            get { return null; }
        }

        /// <summary>
        /// The large icon is always the small one, so overriding SmallIcon sets both.
        /// </summary>
        public Icon LargeIcon
        {
            get { return SmallIcon; }
        }

        public string[] BatchCommand
        {
            get { return CmdBatchCommand; }
        }

        public virtual bool Enabled
        {
            get
            {
                LadderEditor le = Common.LadderEditorInFront;
                // With no LD editor in front the command is disabled and RelevantCommand is never
                // read.
                return le != null && le.ModifyItemByCommand(RelevantCommand, null, true);
            }
        }

        public virtual void ExecuteBatch(string[] arguments)
        {
            // A batch call must pass an array, even an empty one; the command takes no arguments,
            // so any nonzero count throws.
            if (arguments == null)
                throw new ArgumentNullException("arguments");
            if (arguments.Length != 0)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);
            LadderEditor le = Common.LadderEditorInFront;
            // Without an LD editor in front nothing happens, and the result of ModifyItemByCommand
            // is dropped.
            if (le != null)
                le.ModifyItemByCommand(RelevantCommand, null, false);
        }

        public bool IsVisible(bool bContextMenu)
        {
            return true;
        }

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }
    }
}
