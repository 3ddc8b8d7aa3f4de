// Stand-in for the host's API (Autodesk.AutoCAD.DatabaseServices): a drawing is an in-memory
// list of objects reached by ObjectId; a transaction is only a bracket, so changes apply at once
// and nothing is rolled back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1
    }

    public enum DxfCode
    {
        ExtendedDataAsciiString = 1000,
        ExtendedDataRegAppName = 1001
    }

    public struct ObjectId
    {
        private readonly DBObject _object;

        internal ObjectId(DBObject dbObject)
        {
            _object = dbObject;
        }

        public static readonly ObjectId Null = new ObjectId();

        /// <summary>
        /// The mode is ignored and no transaction is needed, so objects opened ForRead can still be
        /// changed. The AutoCAD API instead requires a top transaction and throws when an object
        /// not opened for write is modified.
        /// </summary>
        public DBObject GetObject(OpenMode mode)
        {
            if (_object == null)
            {
                throw new InvalidOperationException("Null object id.");
            }
            return _object;
        }
    }

    public class Database
    {
        private readonly List<DBObject> _objects = new List<DBObject>();

        public Database(string filename)
        {
            Filename = filename;
            var blockTable = new BlockTable();
            var layerTable = new LayerTable();
            BlockTableId = AddDBObject(blockTable);
            LayerTableId = AddDBObject(layerTable);
            RegAppTableId = AddDBObject(new RegAppTable());
            blockTable.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            layerTable.Add(new LayerTableRecord { Name = "0" });
        }

        public string Filename { get; }
        public TransactionManager TransactionManager { get; } = new TransactionManager();
        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId RegAppTableId { get; }

        internal IEnumerable<DBObject> Objects => _objects.Where(o => !o.IsErased);

        /// <summary>Puts the object into the drawing and gives it the next handle.</summary>
        public ObjectId AddDBObject(DBObject dbObject)
        {
            _objects.Add(dbObject);
            dbObject.Handle = _objects.Count;
            dbObject.ObjectId = new ObjectId(dbObject);
            dbObject.Database = this;
            return dbObject.ObjectId;
        }
    }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
    }

    public class TransactionManager
    {
        private readonly List<Transaction> _open = new List<Transaction>();

        public Transaction TopTransaction => _open.Count == 0 ? null : _open[_open.Count - 1];

        public Transaction StartTransaction()
        {
            var transaction = new Transaction(this);
            _open.Add(transaction);
            return transaction;
        }

        internal void End(Transaction transaction)
        {
            if (TopTransaction == transaction)
            {
                _open.RemoveAt(_open.Count - 1);
            }
        }
    }

    /// <summary>A bracket only: it stays usable after Dispose, and Commit keeps what is already applied.</summary>
    public class Transaction : IDisposable
    {
        private readonly TransactionManager _manager;

        internal Transaction(TransactionManager manager)
        {
            _manager = manager;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);

        /// <summary>
        /// openErased is ignored and erased objects open normally, whereas the AutoCAD API throws
        /// for an erased object unless openErased is true.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.GetObject(mode);

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }

        public void Commit()
        {
        }

        public void Dispose() => _manager.End(this);
    }

    public class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        public long Handle { get; internal set; }
        public Database Database { get; internal set; }
        public string Name { get; set; }
        public bool IsErased { get; private set; }
        /// <summary>
        /// Any buffer can be assigned here, while the AutoCAD API throws when the buffer names an
        /// application that is not in the RegAppTable.
        /// </summary>
        public ResultBuffer XData { get; set; }

        /// <summary>The group that starts with the application's name, up to the next application.</summary>
        public ResultBuffer GetXDataForApplication(string appName)
        {
            ResultBuffer found = null;
            foreach (TypedValue value in XData ?? new ResultBuffer())
            {
                if (value.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                {
                    if (found != null) break;
                    if (appName.Equals(value.Value as string, StringComparison.OrdinalIgnoreCase)) found = new ResultBuffer();
                }
                found?.Add(value);
            }
            return found;
        }

        public void Erase(bool erasing) => IsErased = erasing;

        public void UpgradeOpen()
        {
        }

        public void DowngradeOpen()
        {
        }

        public void Dispose()
        {
        }
    }

    public class Entity : DBObject
    {
        public string Layer { get; set; } = "0";
    }

    public enum TextHorizontalMode
    {
        TextMid = 4
    }

    public enum TextVerticalMode
    {
        TextVerticalMid = 2
    }

    public class DBText : Entity
    {
        public string TextString { get; set; }
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
    }

    public class SymbolTableRecord : DBObject
    {
    }

    public class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> _records = new List<ObjectId>();

        /// <summary>
        /// A missing name gives the default id in this stub, unlike the AutoCAD API, whose symbol
        /// table indexer throws when the key is not found; GetObject on that id then throws.
        /// </summary>
        public ObjectId this[string name] => _records.FirstOrDefault(id => Matches(id, name));

        public bool Has(string name) => _records.Any(id => Matches(id, name));

        public ObjectId Add(SymbolTableRecord record)
        {
            var id = Database.AddDBObject(record);
            _records.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => _records.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static bool Matches(ObjectId id, string name) =>
            string.Equals(id.GetObject(OpenMode.ForRead).Name, name, StringComparison.OrdinalIgnoreCase);
    }

    public class BlockTable : SymbolTable
    {
    }

    public class BlockTableRecord : SymbolTableRecord
    {
        public const string ModelSpace = "*Model_Space";

        /// <summary>
        /// The entity is added to the database only; this record keeps no list of its entities and
        /// cannot be enumerated.
        /// </summary>
        public ObjectId AppendEntity(Entity entity) => Database.AddDBObject(entity);
    }

    public class LayerTable : SymbolTable
    {
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Colors.Color Color { get; set; }
        public bool IsFrozen { get; set; }
    }

    public class RegAppTable : SymbolTable
    {
    }

    public class RegAppTableRecord : SymbolTableRecord
    {
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }
    }

    public class ResultBuffer
    {
        private readonly List<TypedValue> _values = new List<TypedValue>();

        public ResultBuffer(params TypedValue[] values)
        {
            _values.AddRange(values);
        }

        public void Add(TypedValue value) => _values.Add(value);

        public ResultBufferEnumerator GetEnumerator() => new ResultBufferEnumerator(_values.GetEnumerator());
    }

    public class ResultBufferEnumerator
    {
        private List<TypedValue>.Enumerator _inner;

        internal ResultBufferEnumerator(List<TypedValue>.Enumerator inner)
        {
            _inner = inner;
        }

        public TypedValue Current => _inner.Current;

        public bool MoveNext() => _inner.MoveNext();
    }
}
