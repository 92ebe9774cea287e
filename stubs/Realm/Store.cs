// Stand-in for the Realm database package (not served here): the shared store of one database path, its write lock and its file.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Realms.Weaving;

namespace Realms
{
    internal enum Kind { Scalar, Link, List, Backlink }

    internal sealed class Prop
    {
        public string Name;
        public Type Type;
        public Kind Kind;
        public Type Element;
        public FieldInfo Field;
    }

    /// <summary>What is stored of a class: its properties (auto-properties of a plain class,
    /// [WovenProperty] ones of a hand-woven class), its primary key and its helper.</summary>
    internal sealed class ClassInfo
    {
        private static readonly ConcurrentDictionary<Type, ClassInfo> Cache = new ConcurrentDictionary<Type, ClassInfo>();
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public Type Type;
        public IRealmObjectHelper Helper;
        public Prop[] Props;
        public Prop Key;
        public FieldInfo[] Fields;

        public static ClassInfo Get(Type type) => Cache.GetOrAdd(type, Build);

        private static ClassInfo Build(Type type)
        {
            var info = new ClassInfo { Type = type };
            var woven = type.GetCustomAttribute<WovenAttribute>(false);
            if (woven != null)
                info.Helper = (IRealmObjectHelper)Activator.CreateInstance(woven.HelperType, true);
            var props = new List<Prop>();
            var fields = new List<FieldInfo>();
            for (var c = type; c != null && c != typeof(RealmObject); c = c.BaseType)
            {
                fields.AddRange(c.GetFields(Declared));
                foreach (var p in c.GetProperties(Declared))
                {
                    var field = c.GetField($"<{p.Name}>k__BackingField", Declared);
                    if (p.GetIndexParameters().Length > 0 || p.IsDefined(typeof(IgnoredAttribute))
                        || (woven != null ? !p.IsDefined(typeof(WovenPropertyAttribute)) : field == null))
                        continue;
                    // For a plain class the object's own fields are the row, so setting a managed
                    // property outside a write goes through without the
                    // RealmInvalidTransactionException Realm throws; a later Dispose without
                    // Commit still resets it from the snapshot.
                    var prop = new Prop { Name = p.Name, Type = p.PropertyType, Field = woven == null ? field : null };
                    var generic = p.PropertyType.IsGenericType ? p.PropertyType.GetGenericTypeDefinition() : null;
                    if (p.IsDefined(typeof(BacklinkAttribute)))
                        prop.Kind = Kind.Backlink;
                    else if (generic == typeof(IList<>))
                        prop.Kind = Kind.List;
                    else if (typeof(RealmObject).IsAssignableFrom(p.PropertyType))
                        prop.Kind = Kind.Link;
                    prop.Element = generic != null ? p.PropertyType.GetGenericArguments()[0] : null;
                    if (p.IsDefined(typeof(PrimaryKeyAttribute)))
                        info.Key = prop;
                    props.Add(prop);
                }
            }
            info.Props = props.ToArray();
            info.Fields = fields.ToArray();
            return info;
        }
    }

    /// <summary>One stored object: Obj is its current instance; a hand-woven row keeps its values in Values.</summary>
    internal sealed class Row
    {
        public long Id;
        public ClassInfo Info;
        public RealmObject Obj;
        public object Key;
        public bool Removed;
        public Dictionary<string, object> Values;
    }

    internal sealed class Store
    {
        private static readonly object NullKey = new object();

        internal readonly object Sync = new object();
        private readonly string _path;
        private readonly Realm _handle;
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
        private readonly AsyncLocal<Transaction> _current = new AsyncLocal<Transaction>();
        private Transaction _active;
        private Dictionary<Type, List<Row>> _tables = new Dictionary<Type, List<Row>>();
        private readonly Dictionary<Type, Dictionary<object, Row>> _keys = new Dictionary<Type, Dictionary<object, Row>>();
        private readonly Dictionary<string, JToken> _unknown = new Dictionary<string, JToken>();
        private readonly List<RealmObject> _attached = new List<RealmObject>();
        private long _nextId = 1;

        internal Store(string path, RealmConfiguration config)
        {
            _path = path;
            _handle = new Realm(this, config);
            // The file is read only when the path is first opened in this process, so commits by
            // another process are not seen afterwards and this process's next commit overwrites
            // them; Realm shares one file between processes.
            if (File.Exists(path))
                Load();
        }

        private List<Row> Table(Type type)
        {
            if (!_tables.TryGetValue(type, out var table))
                _tables[type] = table = new List<Row>();
            return table;
        }

        private Dictionary<object, Row> Keys(Type type)
        {
            if (!_keys.TryGetValue(type, out var keys))
                _keys[type] = keys = new Dictionary<object, Row>();
            return keys;
        }

        private static object Norm(object key) => key == null ? NullKey : key is string ? key : Convert.ToInt64(key);

        private IEnumerable<Row> AllRows() => _tables.Values.SelectMany(t => t);

        private static object Raw(Row row, Prop p)
        {
            if (row.Values == null)
                return p.Field.GetValue(row.Obj);
            return row.Values.TryGetValue(p.Name, out var value) ? value : null;
        }

        private static void SetRaw(Row row, Prop p, object value)
        {
            if (row.Values == null)
                p.Field.SetValue(row.Obj, value);
            else
                row.Values[p.Name] = value;
        }

        private static Row LinkOf(Row row, Prop p)
        {
            var value = Raw(row, p);
            return value as Row ?? (value as RealmObject)?._row;
        }

        internal void CheckWrite()
        {
            var current = _current.Value;
            // A write counts only in the async flow that began the transaction; Realm ties the
            // write to the Realm instance and its thread instead.
            if (current == null || !current.Active || current != _active)
                throw new RealmInvalidTransactionException("Cannot modify managed objects outside of a write transaction.");
        }

        // ---- reads

        private IEnumerable<Row> Rows(Type type)
        {
            Row[] rows;
            lock (Sync) rows = _tables.TryGetValue(type, out var table) ? table.ToArray() : new Row[0];
            return rows.Where(r => !r.Removed);
        }

        internal IQueryable<T> All<T>() where T : RealmObject
        {
            // Any LINQ operator works on this query, run in memory over the rows; Realm's query
            // provider throws NotSupportedException for many operators, such as GroupBy.
            return new Live<T>(() => Rows(typeof(T)).Select(r => (T)r.Obj)).AsQueryable();
        }

        /// <summary>The T objects whose property <paramref name="source"/> links to (or lists) the row.</summary>
        internal IQueryable<T> Backlinks<T>(Row target, string source) where T : RealmObject
        {
            var p = ClassInfo.Get(typeof(T)).Props.First(x => x.Name == source);
            return new Live<T>(() => Rows(typeof(T))
                .Where(r => p.Kind == Kind.List ? (Raw(r, p) as RealmListBase)?.Items.Contains(target) == true : LinkOf(r, p) == target)
                .Select(r => (T)r.Obj)).AsQueryable();
        }

        private static readonly MethodInfo BacklinksMethod = typeof(Store).GetMethod(nameof(Backlinks), BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>The live backlink query of a plain class's [Backlink] property.</summary>
        private object BacklinkQuery(Row target, Prop p)
        {
            var source = target.Info.Type.GetProperty(p.Name).GetCustomAttribute<BacklinkAttribute>().Property;
            return BacklinksMethod.MakeGenericMethod(p.Element).Invoke(this, new object[] { target, source });
        }

        internal RealmObject Find(Type type, object key)
        {
            if (ClassInfo.Get(type).Key == null)
                throw new RealmException($"The class {type.Name} has no primary key");
            lock (Sync)
                return Keys(type).TryGetValue(Norm(key), out var row) ? row.Obj : null;
        }

        internal object GetValue(Row row, string name)
        {
            lock (Sync)
            {
                row.Values.TryGetValue(name, out var value);
                return value is Row target ? (target.Removed ? null : target.Obj) : value;
            }
        }

        internal object GetList(Realm realm, Row row, string name, Type element)
        {
            lock (Sync)
            {
                if (!row.Values.TryGetValue(name, out var list) || list == null)
                    row.Values[name] = list = RealmListBase.Create(element, realm);
                return list;
            }
        }

        // ---- writes

        internal void SetValue(Row row, string name, object value)
        {
            CheckWrite();
            // The value is seen at once by every handle and thread; Realm keeps uncommitted
            // changes hidden from other threads until Commit.
            lock (Sync) row.Values[name] = value;
        }

        internal void Add(Realm realm, RealmObject obj, bool update)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            if (obj._row != null && obj._realm._store != this)
                throw new RealmException("The object is already managed by another realm");
            // A managed object is left alone, unless it is a plain instance that an upsert replaced:
            // adding it again makes its values the row's again.
            if (obj._row != null && (obj._row.Values != null || obj._row.Obj == obj))
                return;
            CheckWrite();
            realm.CheckClass(obj.GetType());
            var info = ClassInfo.Get(obj.GetType());
            object key = null;
            var hasKey = info.Helper != null ? info.Helper.TryGetPrimaryKeyValue(obj, out key) : info.Key != null;
            if (info.Helper == null && hasKey)
                key = info.Key.Field.GetValue(obj);
            Row row = obj._row;
            RealmObject old;
            lock (Sync)
            {
                var again = row != null;
                if (!again && hasKey && Keys(info.Type).TryGetValue(Norm(key), out row))
                {
                    if (!update)
                        throw new RealmDuplicatePrimaryKeyValueException($"A {info.Type.Name} with primary key '{key}' already exists");
                }
                else if (!again)
                {
                    row = new Row { Id = _nextId++, Info = info, Key = hasKey ? Norm(key) : null };
                    if (info.Helper != null)
                    {
                        row.Values = new Dictionary<string, object>();
                        if (info.Key != null)
                            row.Values[info.Key.Name] = key;
                    }
                    Table(info.Type).Add(row);
                    if (hasKey)
                        Keys(info.Type)[row.Key] = row;
                }
                old = row.Obj;
                row.Obj = obj;
                obj._row = row;
                obj._realm = realm;
                if (!again)
                    _attached.Add(obj);
            }
            if (info.Helper != null)
            {
                info.Helper.CopyToRealm(obj, update, old == null);
                return;
            }
            foreach (var p in info.Props)
            {
                var value = p.Field.GetValue(obj);
                if (p.Kind == Kind.Link && value is RealmObject target)
                {
                    realm.Add(target, update);
                    p.Field.SetValue(obj, target._row.Obj);
                }
                else if (p.Kind == Kind.List)
                {
                    var list = RealmListBase.Create(p.Element, realm);
                    foreach (var item in ((System.Collections.IEnumerable)value)?.Cast<object>().ToList() ?? new List<object>())
                        list.Items.Add(list.In(item, update));
                    p.Field.SetValue(obj, list);
                }
                else if (p.Kind == Kind.Backlink)
                    p.Field.SetValue(obj, BacklinkQuery(row, p));
            }
            if (old != null)
            {
                // The replaced instance reads the new values too, and links to it now point at the new one.
                lock (Sync)
                {
                    foreach (var f in info.Fields)
                        f.SetValue(old, f.GetValue(obj));
                    foreach (var table in _tables)
                        foreach (var p in ClassInfo.Get(table.Key).Props.Where(x => x.Field != null && x.Kind == Kind.Link && x.Type == info.Type))
                            foreach (var r in table.Value.Where(r => ReferenceEquals(p.Field.GetValue(r.Obj), old)))
                                p.Field.SetValue(r.Obj, obj);
                }
            }
        }

        /// <summary>Removes the objects; links to them become null and lists drop them.</summary>
        internal void Remove(IEnumerable<RealmObject> objects)
        {
            CheckWrite();
            lock (Sync)
            {
                var gone = new HashSet<Row>();
                foreach (var obj in objects)
                {
                    if (obj?._row == null || obj._realm._store != this)
                        throw new ArgumentException("The object is not managed by this realm");
                    if (!obj._row.Removed)
                        gone.Add(obj._row);
                }
                if (gone.Count == 0)
                    return;
                foreach (var row in gone)
                {
                    row.Removed = true;
                    if (row.Key != null)
                        Keys(row.Info.Type).Remove(row.Key);
                }
                var types = gone.Select(r => r.Info.Type).Distinct().ToList();
                foreach (var type in types)
                    Table(type).RemoveAll(r => r.Removed);
                foreach (var table in _tables)
                    foreach (var p in ClassInfo.Get(table.Key).Props.Where(x => types.Contains(x.Kind == Kind.Link ? x.Type : x.Kind == Kind.List ? x.Element : null)))
                        foreach (var row in table.Value)
                        {
                            if (p.Kind == Kind.Link && gone.Contains(LinkOf(row, p)))
                                SetRaw(row, p, null);
                            else if (p.Kind == Kind.List && Raw(row, p) is RealmListBase list)
                                list.Items.RemoveAll(i => i is Row r && gone.Contains(r));
                        }
            }
        }

        // ---- transactions

        internal Transaction BeginWrite()
        {
            var current = _current.Value;
            var context = SynchronizationContext.Current;
            var open = _active;
            // Realm refuses a second write in the flow that holds one. A writer on the holder's
            // SynchronizationContext (one UI thread) could wait forever, so it waits 5 s at most.
            var sameContext = context != null && open != null && open.Context == context;
            if ((current != null && current.Active) || !_writeLock.Wait(sameContext ? 5000 : Timeout.Infinite))
                throw new RealmInvalidTransactionException("The Realm is already in a write transaction");
            var transaction = new Transaction(this) { Context = context };
            lock (Sync)
            {
                transaction.Before = TakeSnapshot();
                _active = transaction;
                _attached.Clear();
            }
            _current.Value = transaction;
            return transaction;
        }

        internal void EndWrite(Transaction transaction)
        {
            lock (Sync)
            {
                transaction.Active = false;
                _active = null;
                _attached.Clear();
            }
            if (_current.Value == transaction)
                _current.Value = null;
            _writeLock.Release();
        }

        internal sealed class Snapshot
        {
            public long NextId;
            public Dictionary<Type, Row[]> Tables;
            public List<(Row Row, RealmObject Obj, Dictionary<string, object> Values, object[] Fields)> Rows = new List<(Row, RealmObject, Dictionary<string, object>, object[])>();
            public List<(RealmListBase List, object[] Items)> Lists = new List<(RealmListBase, object[])>();
        }

        private Snapshot TakeSnapshot()
        {
            var snapshot = new Snapshot { NextId = _nextId, Tables = _tables.ToDictionary(t => t.Key, t => t.Value.ToArray()) };
            foreach (var row in AllRows())
            {
                snapshot.Rows.Add((row, row.Obj, row.Values == null ? null : new Dictionary<string, object>(row.Values),
                    row.Values == null ? row.Info.Fields.Select(f => f.GetValue(row.Obj)).ToArray() : null));
                foreach (var p in row.Info.Props)
                    if (p.Kind == Kind.List && Raw(row, p) is RealmListBase list)
                        snapshot.Lists.Add((list, list.Items.ToArray()));
            }
            return snapshot;
        }

        internal void Restore(Snapshot snapshot)
        {
            lock (Sync)
            {
                _nextId = snapshot.NextId;
                _tables = snapshot.Tables.ToDictionary(t => t.Key, t => t.Value.ToList());
                _keys.Clear();
                foreach (var (row, obj, values, fields) in snapshot.Rows)
                {
                    row.Obj = obj;
                    row.Removed = false;
                    row.Values = values;
                    for (var i = 0; fields != null && i < fields.Length; i++)
                        row.Info.Fields[i].SetValue(obj, fields[i]);
                    if (row.Key != null)
                        Keys(row.Info.Type)[row.Key] = row;
                }
                foreach (var (list, items) in snapshot.Lists)
                {
                    list.Items.Clear();
                    list.Items.AddRange(items);
                }
                // Objects added in the undone transaction are unmanaged again.
                foreach (var obj in _attached)
                {
                    // Here the objects turn unmanaged and keep their values; Realm leaves them
                    // managed but invalid after a rollback, so reading them throws.
                    obj._row = null;
                    obj._realm = null;
                }
            }
        }

        // ---- file

        private static string TypeName(Type type) => type.FullName + ", " + type.Assembly.GetName().Name;

        private static void Write(JsonWriter writer, object value) => writer.WriteValue(value is Row row ? row.Id : value);

        /// <summary>Writes the whole store to its file (on each commit).</summary>
        internal void Persist()
        {
            // The whole store is written as JSON on each commit, not in Realm's file format, so a
            // database file made by Realm cannot be opened here, nor this file by Realm.
            var text = new StringWriter();
            lock (Sync)
            {
                // Managed plain objects may have been given unmanaged links: those are added, as Realm's setter would.
                var loose = AllRows().Where(r => r.Values == null)
                    .SelectMany(r => r.Info.Props.Where(p => p.Kind == Kind.Link).Select(p => p.Field.GetValue(r.Obj) as RealmObject))
                    .Where(o => o != null && o._row == null).Distinct().ToList();
                foreach (var obj in loose)
                    _handle.Add(obj);
                using (var w = new JsonTextWriter(text))
                {
                    w.WriteStartObject();
                    w.WritePropertyName("nextId");
                    w.WriteValue(_nextId);
                    w.WritePropertyName("tables");
                    w.WriteStartObject();
                    foreach (var unknown in _unknown)
                    {
                        w.WritePropertyName(unknown.Key);
                        unknown.Value.WriteTo(w);
                    }
                    foreach (var table in _tables)
                    {
                        w.WritePropertyName(TypeName(table.Key));
                        w.WriteStartArray();
                        foreach (var row in table.Value)
                        {
                            w.WriteStartObject();
                            w.WritePropertyName("$id");
                            w.WriteValue(row.Id);
                            foreach (var p in row.Info.Props.Where(p => p.Kind != Kind.Backlink))
                            {
                                w.WritePropertyName(p.Name);
                                if (p.Kind != Kind.List)
                                {
                                    Write(w, p.Kind == Kind.Link ? LinkOf(row, p) : Raw(row, p));
                                    continue;
                                }
                                w.WriteStartArray();
                                foreach (var item in (Raw(row, p) as RealmListBase)?.Items ?? new List<object>())
                                    Write(w, item);
                                w.WriteEndArray();
                            }
                            w.WriteEndObject();
                        }
                        w.WriteEndArray();
                    }
                    w.WriteEndObject();
                    w.WriteEndObject();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path + ".tmp", text.ToString());
            File.Move(_path + ".tmp", _path, true);
        }

        /// <summary>Reads the file back when the path is first opened in this process.</summary>
        private void Load()
        {
            var root = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(_path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            _nextId = (long)root["nextId"];
            var rows = new Dictionary<long, Row>();
            var read = new List<(Row Row, JObject Json)>();
            foreach (var table in (JObject)root["tables"])
            {
                var type = Type.GetType(table.Key);
                if (type == null || !typeof(RealmObject).IsAssignableFrom(type))
                {
                    _unknown[table.Key] = table.Value;
                    continue;
                }
                var info = ClassInfo.Get(type);
                foreach (JObject json in table.Value)
                {
                    var obj = info.Helper != null ? info.Helper.CreateInstance() : (RealmObject)Activator.CreateInstance(type, true);
                    var row = new Row { Id = (long)json["$id"], Info = info, Obj = obj, Values = info.Helper != null ? new Dictionary<string, object>() : null };
                    obj._row = row;
                    obj._realm = _handle;
                    Table(type).Add(row);
                    rows[row.Id] = row;
                    read.Add((row, json));
                }
            }
            foreach (var (row, json) in read)
            {
                foreach (var p in row.Info.Props)
                {
                    // A stored property the class no longer has is dropped, and a new property
                    // keeps its default; SchemaVersion is never looked at, whereas Realm throws
                    // for such a change unless the schema version and a migration cover it.
                    var token = json[p.Name];
                    if (p.Kind == Kind.Backlink)
                    {
                        if (row.Values == null)
                            p.Field.SetValue(row.Obj, BacklinkQuery(row, p));
                    }
                    else if (p.Kind == Kind.List)
                    {
                        var list = RealmListBase.Create(p.Element, _handle);
                        var isLink = typeof(RealmObject).IsAssignableFrom(p.Element);
                        foreach (var item in token as JArray ?? new JArray())
                            list.Items.Add(isLink ? rows[(long)item] : item.ToObject(p.Element));
                        SetRaw(row, p, list);
                    }
                    else if (p.Kind == Kind.Link)
                    {
                        var target = token != null && token.Type == JTokenType.Integer && rows.TryGetValue((long)token, out var t) ? t : null;
                        SetRaw(row, p, row.Values != null ? target : (object)target?.Obj);
                    }
                    else if (token != null)
                        SetRaw(row, p, token.Type == JTokenType.Null ? null : token.ToObject(p.Type));
                }
                if (row.Info.Key != null)
                {
                    row.Key = Norm(Raw(row, row.Info.Key));
                    Keys(row.Info.Type)[row.Key] = row;
                }
            }
        }
    }
}
