/*
 * Defines four shortcut commands that act on the ladder editor currently in front, each with a
 * batch command path and no batch arguments. The edge and storage commands probe three modifier
 * settings with ModifyItemByCommand in check-only mode. They are enabled when any probe succeeds,
 * and their ExecuteBatch applies one setting chosen by which probes succeeded. The parameter
 * commands only supply a RelevantCommand, a display name and an icon, and inherit Enabled and
 * ExecuteBatch.
 */
using System;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ELREVIA.LadderEditor.Editing
{
    [TypeGuid("{E42EE942-525E-4FF0-B2DD-2242E68D41EF}")]
    [AssociatedOnlineHelpTopic("elrevia_ladder.chm::/_ld_cmd_edge_rising.htm")] // Switch Edge detection
    public class SwitchEdgeDetectionCommand : AbstractModificationShortCutCommand, IStandardCommand
    {
        /// <summary>
        /// The batch path is the base category, the base subcategory and the command keyword.
        /// </summary>
        internal override string[] CmdBatchCommand
        {
            get { return new string[] { BatchCmdCategory, BatchCmdSubCategory, "switchedgedetection" }; }
        }

        /// <summary>
        /// The command takes no arguments, so its batch form is empty and ExecuteBatch rejects any.
        /// </summary>
        public string[] CreateBatchArguments()
        {
            return new string[0];
        }

        public override string Name
        {
            get { return Resource.CommandName_SwitchEdgeDetection; }
        }



        /// <summary>
        /// Enabled when an editor is in front and accepts at least one edge setting in check-only
        /// mode (last argument true); with no editor in front it is false.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                LadderEditor le = Common.LadderEditorInFront;
                return le != null && (le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetEdgeRising, null, true) || le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetEdgeNone, null, true) || le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetEdgeFalling, null, true));
            }
        }

        /// <summary>
        /// Throws on null or non-empty arguments, with an expected count of 0, and does nothing
        /// when no editor is in front.
        /// </summary>
        public override void ExecuteBatch(string[] arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");
            if (arguments.Length != 0)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);
            LadderEditor le = Common.LadderEditorInFront;
            if (le != null)
            {
                // These calls only probe which settings are possible and change nothing. The
                // branches below apply at most one setting, and their order settles overlaps: when
                // all three probes succeed, SetEdgeNone is applied.
                bool rising = le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetEdgeRising, null, true);
                bool falling = le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetEdgeFalling, null, true);
                bool disable = le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetEdgeNone, null, true);

                // Worked case: if rising is rejected and falling and none are accepted, the first
                // two branches fail and SetEdgeFalling is applied; if only rising is accepted, the
                // last branch applies it; if none are accepted, nothing changes.
                if (rising && disable)
                    le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetEdgeNone, null, false);
                else if (rising && falling)
                    le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetEdgeRising, null, false);
                else if (falling && disable)
                    le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetEdgeFalling, null, false);
                else if (rising)
                    le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetEdgeRising, null, false);
            }
        }
    }

    [TypeGuid("{6F4F8870-625E-4CC2-8869-99F178E660A9}")]
    [AssociatedOnlineHelpTopic("elrevia_ladder.chm::/_ld_cmd_set_reset_set.htm")] // Switch Storage Modifier
    public class SwitchStorageCommand : AbstractModificationShortCutCommand, IStandardCommand
    {
        internal override string[] CmdBatchCommand
        {
            get { return new string[] { BatchCmdCategory, BatchCmdSubCategory, "switchstorage" }; }
        }

        public string[] CreateBatchArguments()
        {
            return new string[0];
        }

        public override string Name
        {
            get { return Resource.CommandName_SwitchStorageModifier; }
        }

        /// <summary>
        /// Follows the same scheme as edge detection, with the set, reset and none storage
        /// settings.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                LadderEditor le = Common.LadderEditorInFront;
                return le != null && (le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetStorageSet, null, true) || le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetStorageReset, null, true) || le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetStorageNone, null, true));
            }
        }

        public override void ExecuteBatch(string[] arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");
            if (arguments.Length != 0)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);
            LadderEditor le = Common.LadderEditorInFront;
            if (le != null)
            {
                // These are check-only probes, and the first matching pair decides: with all three
                // accepted SetStorageNone is applied, and with only reset and none accepted
                // SetStorageReset is applied.
                bool set = le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetStorageSet, null, true);
                bool reset = le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetStorageReset, null, true);
                bool none = le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetStorageNone, null, true);

                // On bools, & gives the same result as && here, since all probes have already run.
                if (set & none)
                    le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetStorageNone, null, false);
                else if (set & reset)
                    le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetStorageSet, null, false);
                else if (reset & none)
                    le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetStorageReset, null, false);
                else if (set)
                    le.ModifyItemByCommand(LadderObject.Modification.ModificationCommand.SetStorageSet, null, false);

            }
        }
    }

    [TypeGuid("{992FC6F5-ECC1-4FBE-910F-6DDD3E7999C8}")]
    [AssociatedOnlineHelpTopic("elrevia_ladder.chm::/_ld_cmd_update_parameters.htm")] // Update Parameters
    public class UpdateParametersCommand : AbstractModificationShortCutCommand, IStandardCommand
    {
        internal override string[] CmdBatchCommand
        {
            get { return new string[] { BatchCmdCategory, BatchCmdSubCategory, "updateparameters" }; }
        }

        public string[] CreateBatchArguments()
        {
            return new string[0];
        }

        /// <summary>
        /// Names the modification this shortcut performs; Enabled and ExecuteBatch are not
        /// overridden here, so they come from AbstractModificationShortCutCommand.
        /// </summary>
        internal override LadderObject.Modification.ModificationCommand RelevantCommand
        {
            get { return LadderObject.Modification.ModificationCommand.UpdateParameters; }
        }

        public override string Name
        {
            get { return Resource.CommandName_UpdateParameters; }
        }


        public override System.Drawing.Icon SmallIcon
        {
            get { return Resource.LDUpdateParamSmall; }
        }


    }

    [TypeGuid("{0E7BF2B1-7831-4D3B-87BC-66E1C8DBAA49}")]
    [AssociatedOnlineHelpTopic("elrevia_ladder.chm::/_ld_cmd_remove_unused_fb_call_parameters.htm")] // Remove unused FB call parameters
    public class RemoveUnusedFBCallParametersCommand : AbstractModificationShortCutCommand, IStandardCommand
    {
        internal override string[] CmdBatchCommand
        {
            get { return new string[] { BatchCmdCategory, BatchCmdSubCategory, "Removeunusedfbcallparameters" }; }
        }

        public string[] CreateBatchArguments()
        {
            return new string[0];
        }

        /// <summary>
        /// Follows the same pattern as UpdateParametersCommand, using
        /// ModificationCommand.RemoveUnusedFBCallParameters.
        /// </summary>
        internal override LadderObject.Modification.ModificationCommand RelevantCommand
        {
            get { return LadderObject.Modification.ModificationCommand.RemoveUnusedFBCallParameters; }
        }

        public override string Name
        {
            get { return Resource.CommandName_RemoveUnusedPins; }
        }


        public override System.Drawing.Icon SmallIcon
        {
            get { return Resource.LDRemoveUnusedParamSmall; }
        }

    }
}
