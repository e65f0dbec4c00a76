/*
 * Lists the edits that can be requested on a ladder element. Most come as set/unset pairs or as
 * three-way choices for edge and storage. The rest open or close branches, change parameters or
 * change connections.
 */
using PELTELOR.ElreVia.Core.Components;
namespace PELTELOR.ELREVIA.LadderObject.Modification
{
    /// <summary>
    /// Every member carries an explicit number, so moving members around keeps their values. A new
    /// command needs a number not yet used; the highest now is 19.
    /// </summary>
    public enum ModificationCommand
    {
        [ReleasedEnumMember]
        SetOutCommented = 0,
        [ReleasedEnumMember]
        UnsetOutCommented = 1,
        [ReleasedEnumMember]
        SetNegation = 2,
        [ReleasedEnumMember]
        UnsetNegation = 3,
        /// <summary>
        /// Values 4 to 6 form one group of three edge settings, and 7 to 9 form a like group for
        /// storage.
        /// </summary>
        [ReleasedEnumMember]
        SetEdgeNone = 4,
        [ReleasedEnumMember]
        SetEdgeRising = 5,
        [ReleasedEnumMember]
        SetEdgeFalling = 6,
        [ReleasedEnumMember]
        SetStorageNone = 7,
        [ReleasedEnumMember]
        SetStorageSet = 8,
        [ReleasedEnumMember]
        SetStorageReset = 9,
        [ReleasedEnumMember]
        OpenBranch = 10,
        [ReleasedEnumMember]
        CloseBranch = 11,
        [ReleasedEnumMember]
        SetEn = 12,
        [ReleasedEnumMember]
        UnsetEn = 13,
        [ReleasedEnumMember]
        SetEno = 14,
        [ReleasedEnumMember]
        UnsetEno = 15,
        [ReleasedEnumMember]
        UpdateParameters = 16,
        [ReleasedEnumMember]
        RemoveUnusedFBCallParameters = 17,
        [ReleasedEnumMember]
        LinkViaVariable = 18,
        [ReleasedEnumMember]
        SetOutputConnection = 19,
    }
}
