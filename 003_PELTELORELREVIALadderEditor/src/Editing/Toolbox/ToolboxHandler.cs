using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.ToolBox;

namespace PELTELOR.ELREVIA.LadderEditor.Editing.Toolbox
{
    /// <summary>
    /// The items the editor offers in the IDE's tool box, one for each item type, and the item type a
    /// dragged data object carries.
    /// </summary>
    public sealed class ToolboxHandler
    {
        internal const string DataFormat = "LD_ToolboxItem";

        internal IToolBoxItem[] ToolBoxItems { get; private set; } = new IToolBoxItem[0];

        internal void InitToolboxItems()
        {
            ToolBoxItems = Enum.GetValues(typeof(ItemType)).Cast<ItemType>()
                .Where(itemType => itemType != ItemType.None)
                .Select(itemType => (IToolBoxItem)new LadderToolBoxItem(itemType))
                .ToArray();
        }

        /// <summary>
        /// The item type a tool box item's data object carries, or None for any other data.
        /// </summary>
        internal ItemType ToolBoxItemFromDataObject(IDataObject data)
        {
            return data.GetDataPresent(DataFormat) && data.GetData(DataFormat) is ItemType itemType ? itemType : ItemType.None;
        }

        private sealed class LadderToolBoxItem : IToolBoxItem
        {
            private readonly ItemType _itemType;

            internal LadderToolBoxItem(ItemType itemType)
            {
                _itemType = itemType;
            }

            public IToolBoxCategory Category
            {
                get { return LadderToolBoxCategory.Singleton; }
            }

            public string Text
            {
                get { return _itemType.ToString(); }
            }

            public IDataObject CreateDataObject()
            {
                var data = new DataObject();
                data.SetData(DataFormat, _itemType);
                return data;
            }
        }
    }
}
