// Stand-in for the SQL Server Compact 4.0 parameter collection
// (System.Data.SqlServerCe.SqlCeParameterCollection): the parameters of one command, handed on
// to its Mono.Data.Sqlite command when it runs.

using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// The parameters of a <see cref="SqlCeCommand"/>.
    /// </summary>
    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> _items = new List<SqlCeParameter>();

        /// <summary>
        /// The number of parameters.
        /// </summary>
        public override int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// An object to lock on.
        /// </summary>
        public override object SyncRoot
        {
            get { return ((ICollection)_items).SyncRoot; }
        }

        /// <summary>
        /// Adds a parameter and returns its index.
        /// </summary>
        public override int Add(object value)
        {
            _items.Add((SqlCeParameter)value);
            return _items.Count - 1;
        }

        /// <summary>
        /// Adds each parameter of the array.
        /// </summary>
        public override void AddRange(Array values)
        {
            foreach (var value in values)
            {
                Add(value);
            }
        }

        /// <summary>
        /// Removes every parameter.
        /// </summary>
        public override void Clear()
        {
            _items.Clear();
        }

        /// <summary>
        /// Whether the parameter is in the collection.
        /// </summary>
        public override bool Contains(object value)
        {
            return IndexOf(value) >= 0;
        }

        /// <summary>
        /// Whether a parameter of that name is in the collection.
        /// </summary>
        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        /// <summary>
        /// Copies the parameters into the array.
        /// </summary>
        public override void CopyTo(Array array, int index)
        {
            ((ICollection)_items).CopyTo(array, index);
        }

        /// <summary>
        /// Enumerates the parameters.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// The index of the parameter, or -1.
        /// </summary>
        public override int IndexOf(object value)
        {
            return _items.IndexOf(value as SqlCeParameter);
        }

        /// <summary>
        /// The index of the parameter of that name (case and leading '@' ignored), or -1.
        /// </summary>
        public override int IndexOf(string parameterName)
        {
            var name = (parameterName ?? string.Empty).TrimStart('@');
            return _items.FindIndex(p => string.Equals(p.ParameterName.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Inserts a parameter at the index.
        /// </summary>
        public override void Insert(int index, object value)
        {
            _items.Insert(index, (SqlCeParameter)value);
        }

        /// <summary>
        /// Removes the parameter.
        /// </summary>
        public override void Remove(object value)
        {
            _items.Remove((SqlCeParameter)value);
        }

        /// <summary>
        /// Removes the parameter at the index.
        /// </summary>
        public override void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        /// <summary>
        /// Removes the parameter of that name.
        /// </summary>
        public override void RemoveAt(string parameterName)
        {
            RemoveAt(IndexOfExisting(parameterName));
        }

        /// <summary>
        /// The parameter at the index.
        /// </summary>
        protected override DbParameter GetParameter(int index)
        {
            return _items[index];
        }

        /// <summary>
        /// The parameter of that name.
        /// </summary>
        protected override DbParameter GetParameter(string parameterName)
        {
            return _items[IndexOfExisting(parameterName)];
        }

        /// <summary>
        /// Replaces the parameter at the index.
        /// </summary>
        protected override void SetParameter(int index, DbParameter value)
        {
            _items[index] = (SqlCeParameter)value;
        }

        /// <summary>
        /// Replaces the parameter of that name.
        /// </summary>
        protected override void SetParameter(string parameterName, DbParameter value)
        {
            _items[IndexOfExisting(parameterName)] = (SqlCeParameter)value;
        }

        /// <summary>
        /// The parameters in order, for the command to hand on.
        /// </summary>
        internal IEnumerable<SqlCeParameter> Items
        {
            get { return _items; }
        }

        private int IndexOfExisting(string parameterName)
        {
            var index = IndexOf(parameterName);
            if (index < 0)
            {
                throw new IndexOutOfRangeException("No parameter named " + parameterName + ".");
            }

            return index;
        }
    }
}
