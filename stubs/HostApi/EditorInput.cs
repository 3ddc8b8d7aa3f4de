// Stand-in for the host's API (Autodesk.AutoCAD.EditorInput): the command line writes to
// standard output and reads picks, a handle or a name each, from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Cancel,
        Error
    }

    public class Editor
    {
        private readonly Database _database;

        internal Editor(Database database)
        {
            _database = database;
        }

        public void WriteMessage(string message) => Console.Write(message);

        /// <summary>An empty line or the end of input cancels; a miss or a wrong type asks again.</summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                Console.Write(options.Message);
                string pick = Console.In.ReadLine()?.Trim();
                if (string.IsNullOrEmpty(pick))
                {
                    return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null);
                }
                DBObject picked = _database.Objects.FirstOrDefault(o => o is Entity &&
                    (o.Handle.ToString("X").Equals(pick, StringComparison.OrdinalIgnoreCase) || o.Name == pick));
                if (picked != null && options.Allows(picked.GetType()))
                {
                    return new PromptEntityResult(PromptStatus.OK, picked.ObjectId);
                }
                Console.Write(options.RejectMessage);
            }
        }

        /// <summary>Selects every object whose XData holds the application that the filter names.</summary>
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            // Only the first application-name entry of the filter is read, and First throws if
            // there is none. Other entries, which the AutoCAD editor also matches, are ignored in
            // this stub.
            string appName = (string)filter.Values.First(v => v.TypeCode == (short)DxfCode.ExtendedDataRegAppName).Value;
            ObjectId[] ids = _database.Objects.Where(o => o.GetXDataForApplication(appName) != null).Select(o => o.ObjectId).ToArray();
            return new PromptSelectionResult(ids.Length > 0 ? PromptStatus.OK : PromptStatus.Error, new SelectionSet(ids));
        }
    }

    public class PromptEntityOptions
    {
        private readonly List<KeyValuePair<Type, bool>> _allowed = new List<KeyValuePair<Type, bool>>();

        public PromptEntityOptions(string message)
        {
            Message = message;
        }

        internal string Message { get; }
        internal string RejectMessage { get; private set; }

        public void SetRejectMessage(string message) => RejectMessage = message;

        /// <summary>
        /// This stub accepts classes in any order, whereas the AutoCAD API throws if
        /// AddAllowedClass is called before SetRejectMessage.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) => _allowed.Add(new KeyValuePair<Type, bool>(type, exactMatch));

        internal bool Allows(Type type) =>
            _allowed.Count == 0 || _allowed.Any(a => a.Value ? a.Key == type : a.Key.IsAssignableFrom(type));
    }

    public class PromptEntityResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId objectId)
        {
            Status = status;
            ObjectId = objectId;
        }

        public PromptStatus Status { get; }
        public ObjectId ObjectId { get; }
    }

    public class SelectionFilter
    {
        public SelectionFilter(TypedValue[] values)
        {
            Values = values;
        }

        internal TypedValue[] Values { get; }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] _ids;

        internal SelectionSet(ObjectId[] ids)
        {
            _ids = ids;
        }

        public ObjectId[] GetObjectIds() => _ids;
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }
}
