// Stand-in for the Realm database package (not served here): configuration, the Realm handle and its write transaction.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Realms
{
    public class RealmConfiguration
    {
        private static string _defaultDirectory;
        private readonly string _path;

        /// <summary>Folder that relative database paths live in: set by the start program and tests;
        /// otherwise DALNOLIA_DATA_DIR, else the current directory.</summary>
        public static string DefaultDirectory
        {
            get
            {
                if (_defaultDirectory != null)
                    return _defaultDirectory;
                var dir = Environment.GetEnvironmentVariable("DALNOLIA_DATA_DIR");
                return string.IsNullOrEmpty(dir) ? Directory.GetCurrentDirectory() : dir;
            }
            set { _defaultDirectory = value; }
        }

        public static RealmConfiguration DefaultConfiguration { get; set; } = new RealmConfiguration();

        public RealmConfiguration(string optionalPath = null)
        {
            _path = optionalPath ?? "default.realm";
        }

        public string DatabasePath => Path.GetFullPath(Path.Combine(DefaultDirectory, _path));

        public ulong SchemaVersion { get; set; }

        /// <summary>When set, the only classes this database accepts.</summary>
        public Type[] ObjectClasses { get; set; }
    }

    /// <summary>A handle on the store of one database path; every handle of that path shares it.</summary>
    public class Realm : IDisposable
    {
        private static readonly Dictionary<string, Store> Stores = new Dictionary<string, Store>();
        internal readonly Store _store;

        public RealmConfiguration Config { get; }

        internal Realm(Store store, RealmConfiguration config)
        {
            _store = store;
            Config = config;
        }

        public static Realm GetInstance(RealmConfiguration config = null)
        {
            config = config ?? RealmConfiguration.DefaultConfiguration;
            var path = config.DatabasePath;
            Store store;
            lock (Stores)
            {
                if (!Stores.TryGetValue(path, out store))
                    Stores[path] = store = new Store(path, config);
            }
            return new Realm(store, config);
        }

        /// <summary>Forgets the store of the path and deletes its file.</summary>
        public static void DeleteRealm(RealmConfiguration config)
        {
            var path = config.DatabasePath;
            lock (Stores)
            {
                Stores.Remove(path);
                if (File.Exists(path))
                    File.Delete(path);
            }
        }

        public IQueryable<T> All<T>() where T : RealmObject
        {
            CheckClass(typeof(T));
            return _store.All<T>();
        }

        public T Find<T>(string primaryKey) where T : RealmObject
        {
            CheckClass(typeof(T));
            return (T)_store.Find(typeof(T), primaryKey);
        }

        public T Find<T>(long? primaryKey) where T : RealmObject
        {
            CheckClass(typeof(T));
            return (T)_store.Find(typeof(T), primaryKey);
        }

        /// <summary>Adds the object and, with it, the unmanaged objects it links to. With update, an
        /// object whose primary key is already stored replaces that row; without, it throws.</summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject
        {
            _store.Add(this, obj, update);
            return obj;
        }

        public void Remove(RealmObject obj) => _store.Remove(new[] { obj });

        public void RemoveRange<T>(IQueryable<T> range) where T : RealmObject => _store.Remove(range.ToList());

        public void RemoveAll<T>() where T : RealmObject => _store.Remove(All<T>().ToList());

        public Transaction BeginWrite() => _store.BeginWrite();

        public void Write(Action action)
        {
            using (var transaction = BeginWrite())
            {
                action();
                transaction.Commit();
            }
        }

        public void Dispose()
        {
        }

        internal void CheckClass(Type type)
        {
            if (Config.ObjectClasses != null && Array.IndexOf(Config.ObjectClasses, type) < 0)
                throw new ArgumentException($"The class {type.Name} is not in the limited set of classes for this realm");
        }
    }

    /// <summary>A write transaction: Commit keeps its changes (and writes the file); Dispose without
    /// Commit undoes them.</summary>
    public class Transaction : IDisposable
    {
        private readonly Store _store;
        internal bool Active = true;
        internal Store.Snapshot Before;
        internal System.Threading.SynchronizationContext Context;

        internal Transaction(Store store)
        {
            _store = store;
        }

        public void Commit()
        {
            Check();
            _store.Persist();
            _store.EndWrite(this);
        }

        public void Rollback()
        {
            Check();
            _store.Restore(Before);
            _store.EndWrite(this);
        }

        public void Dispose()
        {
            if (Active)
                Rollback();
        }

        private void Check()
        {
            if (!Active)
                throw new RealmInvalidTransactionException("The transaction has already been committed or rolled back");
        }
    }
}
