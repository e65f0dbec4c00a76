using System;
using System.Windows.Forms;
using PELTELOR.ELREVIA.LadderObject;

namespace PELTELOR.ELREVIA.LadderEditor.Editing
{
    /// <summary>
    /// Puts LD elements or networks into a data object for the clipboard or a drag, and takes them
    /// out again. The data is the JSON of the model pieces together with the guid of the object they
    /// come from, under the format's name.
    /// </summary>
    internal static class CommonDataObjectHelper
    {
        private const char Separator = '\n';

        internal static IDataObject CreateDataObject(ILadderElement[] elements, string format, Guid sourceObjectGuid)
        {
            return Create(LadderServices.Serialization.Serialize(new Sequence(elements)), format, sourceObjectGuid);
        }

        internal static IDataObject CreateDataObject(Network[] networks, string format, Guid sourceObjectGuid)
        {
            return Create(LadderServices.Serialization.Serialize(new LadderDataModel(networks)), format, sourceObjectGuid);
        }

        /// <summary>
        /// The elements under the format and the networks under the format's "_NW" variant; what is
        /// missing comes out empty.
        /// </summary>
        internal static ILadderElement[] ExtractFromDataObject(IDataObject data, string format, out Network[] networks)
        {
            networks = ExtractNWFromDataObject(data, format + "_NW", out Guid _);
            return ExtractElemFromDataObject(data, format, out Guid _);
        }

        internal static ILadderElement[] ExtractElemFromDataObject(IDataObject data, string format, out Guid sourceObjectGuid)
        {
            var json = Read(data, format, out sourceObjectGuid);
            return json == null ? new ILadderElement[0] : LadderServices.Serialization.Deserialize<Sequence>(json).Elements;
        }

        internal static Network[] ExtractNWFromDataObject(IDataObject data, string format, out Guid sourceObjectGuid)
        {
            var json = Read(data, format, out sourceObjectGuid);
            return json == null ? new Network[0] : LadderServices.Serialization.Deserialize<LadderDataModel>(json).Networks;
        }

        private static IDataObject Create(string json, string format, Guid sourceObjectGuid)
        {
            var data = new DataObject();
            data.SetData(format, sourceObjectGuid.ToString("B") + Separator + json);
            return data;
        }

        private static string Read(IDataObject data, string format, out Guid sourceObjectGuid)
        {
            sourceObjectGuid = Guid.Empty;
            var text = data != null && data.GetDataPresent(format) ? data.GetData(format) as string : null;
            var split = text?.IndexOf(Separator) ?? -1;
            if (split < 0)
                return null;
            sourceObjectGuid = Guid.Parse(text.Substring(0, split));
            return text.Substring(split + 1);
        }
    }
}
