// Stand-in for the Realm database package (not served here): the base of stored classes and its woven accessors.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Realms
{
    /// <summary>
    /// Base of stored classes. A plain class keeps its values in its own auto-property fields (the
    /// object is the row); a hand-woven class keeps them, once managed, in the row's value table
    /// behind the protected accessors.
    /// </summary>
    public class RealmObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Any thread may read a managed object here, under the store's lock; Realm ties a managed
        /// object to the thread of its Realm and throws when another thread touches it.
        /// </summary>
        internal Row _row;
        internal Realm _realm;

        /// <summary>Gives get-only lists an empty list and backlinks an empty query, as the weaver did.</summary>
        protected RealmObject()
        {
            var info = ClassInfo.Get(GetType());
            if (info.Helper != null)
                return;
            foreach (var p in info.Props)
            {
                if ((p.Kind == Kind.List || p.Kind == Kind.Backlink) && p.Field.GetValue(this) == null)
                    p.Field.SetValue(this, p.Kind == Kind.List
                        ? Activator.CreateInstance(typeof(List<>).MakeGenericType(p.Element))
                        : (object)Queryable.AsQueryable(Array.CreateInstance(p.Element, 0)));
            }
        }

        public bool IsManaged => _row != null;

        public bool IsValid => _row == null || !_row.Removed;

        public Realm Realm => _realm;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(propertyName);

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private object Get(string name) => _realm._store.GetValue(_row, name);

        private T Get<T>(string name)
        {
            var value = Get(name);
            return value == null ? default(T) : value is T t ? t : (T)Convert.ChangeType(value, typeof(T));
        }

        private void Set(string name, object value)
        {
            _realm._store.SetValue(_row, name, value);
            // PropertyChanged fires at once, inside the open write; Realm raises it on a managed
            // object only after the change is committed and its Realm refreshes.
            RaisePropertyChanged(name);
        }

        /// <summary>A primary key keeps its value once the object is stored.</summary>
        private void SetUnique(string name, object value)
        {
            if (!Equals(Get(name), value))
                throw new InvalidOperationException("Once set, the primary key cannot be changed");
        }

        protected string GetStringValue(string propertyName) => Get<string>(propertyName);

        protected void SetStringValue(string propertyName, string value) => Set(propertyName, value);

        protected void SetStringValueUnique(string propertyName, string value) => SetUnique(propertyName, value);

        protected bool GetBooleanValue(string propertyName) => Get<bool>(propertyName);

        protected void SetBooleanValue(string propertyName, bool value) => Set(propertyName, value);

        protected double GetDoubleValue(string propertyName) => Get<double>(propertyName);

        protected void SetDoubleValue(string propertyName, double value) => Set(propertyName, value);

        protected DateTimeOffset GetDateTimeOffsetValue(string propertyName) => Get<DateTimeOffset>(propertyName);

        protected void SetDateTimeOffsetValue(string propertyName, DateTimeOffset value) => Set(propertyName, value);

        protected T GetRealmIntegerValue<T>(string propertyName) where T : struct => Get<T>(propertyName);

        protected void SetRealmIntegerValue<T>(string propertyName, T value) where T : struct => Set(propertyName, value);

        protected void SetRealmIntegerValueUnique<T>(string propertyName, T value) where T : struct => SetUnique(propertyName, value);

        protected T? GetNullableRealmIntegerValue<T>(string propertyName) where T : struct
        {
            return Get(propertyName) == null ? (T?)null : Get<T>(propertyName);
        }

        protected void SetNullableRealmIntegerValueUnique<T>(string propertyName, T? value) where T : struct
        {
            SetUnique(propertyName, value);
        }

        protected T GetObjectValue<T>(string propertyName) where T : RealmObject => (T)Get(propertyName);

        /// <summary>An unmanaged object set as link is added first, as Realm does.</summary>
        protected void SetObjectValue<T>(string propertyName, T value) where T : RealmObject
        {
            if (value != null && !value.IsManaged)
                _realm.Add(value);
            Set(propertyName, value?._row);
        }

        protected IList<T> GetListValue<T>(string propertyName) => (IList<T>)_realm._store.GetList(_realm, _row, propertyName, typeof(T));

        protected IQueryable<T> GetBacklinks<T>(string propertyName) where T : RealmObject
        {
            var source = GetType().GetProperty(propertyName).GetCustomAttribute<BacklinkAttribute>().Property;
            return _realm._store.Backlinks<T>(_row, source);
        }
    }

    /// <summary>A stored list: items are values or rows; reads go over a copy, so the list may be
    /// changed while it is walked.</summary>
    internal abstract class RealmListBase
    {
        internal readonly List<object> Items = new List<object>();
        internal Realm Realm;

        internal Store Store => Realm._store;

        internal static RealmListBase Create(Type element, Realm realm)
        {
            var list = (RealmListBase)Activator.CreateInstance(typeof(RealmList<>).MakeGenericType(element));
            list.Realm = realm;
            return list;
        }

        internal object In(object item, bool update)
        {
            if (!(item is RealmObject obj))
                return item;
            Realm.Add(obj, update);
            return obj._row;
        }

        internal static object Out(object item) => item is Row row ? row.Obj : item;
    }

    internal sealed class RealmList<T> : RealmListBase, IList<T>
    {
        public T this[int index]
        {
            get { lock (Store.Sync) return (T)Out(Items[index]); }
            set
            {
                Store.CheckWrite();
                var item = In(value, false);
                lock (Store.Sync) Items[index] = item;
            }
        }

        public int Count { get { lock (Store.Sync) return Items.Count; } }

        public bool IsReadOnly => false;

        public void Add(T item)
        {
            Store.CheckWrite();
            var value = In(item, false);
            lock (Store.Sync) Items.Add(value);
        }

        public void Insert(int index, T item)
        {
            Store.CheckWrite();
            var value = In(item, false);
            lock (Store.Sync) Items.Insert(index, value);
        }

        public void Clear()
        {
            Store.CheckWrite();
            lock (Store.Sync) Items.Clear();
        }

        public int IndexOf(T item)
        {
            var key = item is RealmObject obj ? obj._row : (object)item;
            if (item is RealmObject && key == null)
                return -1;
            lock (Store.Sync) return Items.IndexOf(key);
        }

        public bool Contains(T item) => IndexOf(item) >= 0;

        public bool Remove(T item)
        {
            var index = IndexOf(item);
            if (index >= 0)
                RemoveAt(index);
            return index >= 0;
        }

        public void RemoveAt(int index)
        {
            Store.CheckWrite();
            lock (Store.Sync) Items.RemoveAt(index);
        }

        public void CopyTo(T[] array, int arrayIndex) => Copy().CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Copy()).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        private T[] Copy()
        {
            lock (Store.Sync) return Items.Select(i => (T)Out(i)).ToArray();
        }
    }

    /// <summary>A query source that reads the store anew each time it is enumerated.</summary>
    internal sealed class Live<T> : IEnumerable<T>
    {
        private readonly Func<IEnumerable<T>> _read;

        internal Live(Func<IEnumerable<T>> read)
        {
            _read = read;
        }

        public IEnumerator<T> GetEnumerator() => _read().GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
