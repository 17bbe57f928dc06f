using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using EvroNo.Common.Model;

namespace EvroNo.Data.EF
{
    /// <summary>
    /// One unit of work, the span between CreateContext and DestroyContext: the objects read from
    /// the tables (one object per row, handed to every reader), the objects added and deleted, and
    /// the UserGroup links. SaveChanges writes every change of the unit of work in one transaction.
    /// </summary>
    internal sealed class UnitOfWork
    {
        private static readonly PropertyInfo UserGroups = typeof(User).GetProperty("Groups");
        private static readonly PropertyInfo GroupUsers = typeof(Group).GetProperty("Users");

        private readonly DataStore _dataStore;
        private readonly Dictionary<Type, Table> _tables;

        /// <summary>
        /// The UserGroup rows as stored, as (UserId, GroupId) pairs; null until read. They are read
        /// with the User and Group tables, which are always read together.
        /// </summary>
        private HashSet<Tuple<Guid, Guid>> _links;

        /// <summary>
        /// For each user and group whose Groups or Users list is tracked, the ids that list held
        /// when it was filled (empty for an added object). SaveChanges compares the lists with them.
        /// </summary>
        private readonly Dictionary<object, HashSet<Guid>> _memberships = new Dictionary<object, HashSet<Guid>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitOfWork"/> class.
        /// </summary>
        public UnitOfWork(DataStore dataStore)
        {
            _dataStore = dataStore;
            _tables = TableMap.All.ToDictionary(m => m.Type, m => new Table(m));
        }

        #region Reading

        /// <summary>
        /// Gets a new list of the stored objects of a class, reading its table first if this unit
        /// of work has not yet. Objects added but not saved, and objects deleted, are left out.
        /// </summary>
        public List<T> Entities<T>()
        {
            EnsureLoaded(typeof(T));
            return _tables[typeof(T)].Entries.Where(e => e.State == EntryState.Stored).Select(e => (T) e.Entity).ToList();
        }

        /// <summary>
        /// Fills a navigation property path (e.g. "Metadata", or "Metadata.MetadataField") of
        /// every object of a class, reading the tables it leads to.
        /// </summary>
        public void Include(Type type, string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            EnsureLoaded(type);
            foreach (var name in path.Split('.'))
            {
                if (type == typeof(User) && name == "Groups")
                    type = typeof(Group);
                else if (type == typeof(Group) && name == "Users")
                    type = typeof(User);
                else
                {
                    var relation = Relation.Find(type, name);
                    if (relation == null)
                        throw new ArgumentException(string.Format("{0} has no navigation property {1}.", type.Name, name));
                    type = relation.Target;
                }

                EnsureLoaded(type);
            }

            Wire();
        }

        private void EnsureLoaded(Type type)
        {
            var table = _tables[type];
            if (table.IsLoaded)
                return;

            Load(table);
            if (type == typeof(User) || type == typeof(Group))
            {
                EnsureLoaded(typeof(User));
                EnsureLoaded(typeof(Group));
                LoadLinks();
            }
            foreach (var relation in Relation.All.Where(r => r.IsEager && r.Owner == type))
                EnsureLoaded(relation.Target);

            Wire();
        }

        private void Load(Table table)
        {
            var map = table.Map;
            using (var connection = _dataStore.OpenConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = map.SelectSql();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var values = new object[map.Columns.Length];
                        for (var i = 0; i < values.Length; i++)
                            values[i] = TableMap.FromColumn(reader.GetValue(i), map.Columns[i].PropertyType);

                        // A row already tracked (saved earlier in this unit of work) keeps its object.
                        if (!table.ByKey.ContainsKey(map.KeyOf(values)))
                            table.Attach(new Entry(map.Create(values), EntryState.Stored, values), map.KeyOf(values));
                    }
                }
            }

            table.IsLoaded = true;
        }

        private void LoadLinks()
        {
            if (_links != null)
                return;

            var links = new HashSet<Tuple<Guid, Guid>>();
            using (var connection = _dataStore.OpenConnection())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT [UserId], [GroupId] FROM [UserGroup]";
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        links.Add(Tuple.Create((Guid) TableMap.FromColumn(reader.GetValue(0), typeof(Guid)),
                            (Guid) TableMap.FromColumn(reader.GetValue(1), typeof(Guid))));
                    }
                }
            }

            _links = links;
        }

        #endregion

        #region Tracking

        /// <summary>
        /// Starts tracking a new object, to be inserted by SaveChanges.
        /// </summary>
        public void Add(object entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");

            var table = TableOf(entity);
            if (table.ByEntity.ContainsKey(entity))
                return;

            table.Attach(new Entry(entity, EntryState.Added, null), null);
            if (entity is User || entity is Group)
                _memberships[entity] = new HashSet<Guid>();
        }

        /// <summary>
        /// Marks a stored object to be deleted by SaveChanges; an added object is just forgotten.
        /// </summary>
        public void Delete(object entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");

            var table = TableOf(entity);
            EnsureLoaded(table.Map.Type);
            Entry entry;
            if (!table.ByEntity.TryGetValue(entity, out entry))
                throw new InvalidOperationException(string.Format("The {0} cannot be deleted because this unit of work does not track it.", table.Map.Name));

            if (entry.State == EntryState.Added)
            {
                table.Detach(entry);
                _memberships.Remove(entity);
            }
            else
                entry.State = EntryState.Deleted;
        }

        private Table TableOf(object entity)
        {
            Table table;
            if (!_tables.TryGetValue(entity.GetType(), out table))
                throw new ArgumentException(string.Format("{0} is not a stored model.", entity.GetType().Name));
            return table;
        }

        #endregion

        #region Saving

        /// <summary>
        /// Writes every change of this unit of work in one transaction: deletes (children first),
        /// then inserts (parents first), then updates of the changed columns only.
        /// </summary>
        /// <returns>The number of rows written.</returns>
        public int SaveChanges()
        {
            var statements = new List<Statement>();
            var tables = TableMap.All.Select(m => _tables[m.Type]).ToList();
            HashSet<Tuple<Guid, Guid>> linksAdded, linksRemoved;
            CompareMemberships(out linksAdded, out linksRemoved);

            foreach (var link in linksRemoved)
                statements.Add(new Statement("DELETE FROM [UserGroup] WHERE [UserId] = @p0 AND [GroupId] = @p1", link.Item1, link.Item2));

            foreach (var table in Enumerable.Reverse(tables))
            {
                foreach (var entry in table.Entries.Where(e => e.State == EntryState.Deleted))
                    statements.Add(new Statement(string.Format("DELETE FROM [{0}] WHERE {1}", table.Map.Name, table.Map.KeyCondition())).BindKey(table.Map, entry.Original));
            }

            var inserted = new Dictionary<Entry, object[]>();
            foreach (var table in tables)
            {
                var map = table.Map;
                foreach (var entry in table.Entries.Where(e => e.State == EntryState.Added))
                {
                    var values = map.ValuesOf(entry.Entity);
                    inserted[entry] = values;
                    statements.Add(new Statement(string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", map.Name,
                        string.Join(", ", map.Columns.Select(c => "[" + c.Name + "]").ToArray()),
                        string.Join(", ", map.Columns.Select((c, i) => "@p" + i).ToArray())), values));
                }
            }

            foreach (var link in linksAdded)
                statements.Add(new Statement("INSERT INTO [UserGroup] ([UserId], [GroupId]) VALUES (@p0, @p1)", link.Item1, link.Item2));

            var updated = new Dictionary<Entry, object[]>();
            foreach (var table in tables)
            {
                var map = table.Map;
                foreach (var entry in table.Entries.Where(e => e.State == EntryState.Stored))
                {
                    var values = map.ValuesOf(entry.Entity);
                    var changed = Enumerable.Range(0, values.Length).Where(i => !Equals(values[i], entry.Original[i])).ToList();
                    if (changed.Count == 0)
                        continue;

                    updated[entry] = values;
                    var update = new Statement(string.Format("UPDATE [{0}] SET {1} WHERE {2}", map.Name,
                        string.Join(", ", changed.Select(i => string.Format("[{0}] = @p{1}", map.Columns[i].Name, i)).ToArray()), map.KeyCondition()));
                    foreach (var i in changed)
                        update.Bind("@p" + i, values[i]);
                    statements.Add(update.BindKey(map, entry.Original));
                }
            }

            if (statements.Count == 0)
                return 0;

            using (var connection = _dataStore.OpenConnection())
            using (var transaction = connection.BeginTransaction())
            {
                foreach (var statement in statements)
                    Execute(connection, transaction, statement);
                transaction.Commit();
            }

            AcceptChanges(inserted, updated, linksAdded, linksRemoved);
            return statements.Count;
        }

        /// <summary>
        /// Increments a sequence in the database in one transaction and returns its new number.
        /// </summary>
        public int NextSequenceNumber(Guid sequenceId)
        {
            int number;
            using (var connection = _dataStore.OpenConnection())
            using (var transaction = connection.BeginTransaction())
            {
                if (Execute(connection, transaction, new Statement("UPDATE [Sequence] SET [SequenceNumber] = [SequenceNumber] + 1 WHERE [SequenceId] = @p0", sequenceId)) == 0)
                    throw new InvalidOperationException(string.Format("The sequence {0} does not exist.", sequenceId));

                using (var command = Command(connection, transaction, new Statement("SELECT [SequenceNumber] FROM [Sequence] WHERE [SequenceId] = @p0", sequenceId)))
                    number = Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture);
                transaction.Commit();
            }

            // A tracked, unchanged Sequence follows, so that a later SaveChanges does not write the old number back.
            var table = _tables[typeof(Sequence)];
            Entry entry;
            if (table.ByKey.TryGetValue(table.Map.KeyOf(new object[] { sequenceId }), out entry) && entry.State == EntryState.Stored
                && Equals(((Sequence) entry.Entity).SequenceNumber, entry.Original[1]))
            {
                ((Sequence) entry.Entity).SequenceNumber = number;
                entry.Original[1] = number;
            }

            return number;
        }

        private static int Execute(DbConnection connection, DbTransaction transaction, Statement statement)
        {
            using (var command = Command(connection, transaction, statement))
                return command.ExecuteNonQuery();
        }

        private static DbCommand Command(DbConnection connection, DbTransaction transaction, Statement statement)
        {
            var command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = statement.Sql;
            foreach (var argument in statement.Arguments)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = argument.Key;
                parameter.Value = argument.Value ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }

            return command;
        }

        private void AcceptChanges(Dictionary<Entry, object[]> inserted, Dictionary<Entry, object[]> updated,
            HashSet<Tuple<Guid, Guid>> linksAdded, HashSet<Tuple<Guid, Guid>> linksRemoved)
        {
            foreach (var table in _tables.Values)
            {
                foreach (var entry in table.Entries.Where(e => e.State == EntryState.Deleted).ToList())
                    table.Detach(entry);
                foreach (var entry in table.Entries.Where(e => inserted.ContainsKey(e) || updated.ContainsKey(e)))
                {
                    entry.Original = inserted.ContainsKey(entry) ? inserted[entry] : updated[entry];
                    entry.State = EntryState.Stored;
                }
                table.Rekey();
            }

            if (_links != null)
            {
                _links.ExceptWith(linksRemoved);
                _links.UnionWith(linksAdded);
                _memberships.Clear();
            }
            else
            {
                foreach (var user in _tables[typeof(User)].Entries.Select(e => e.Entity).OfType<User>())
                    _memberships[user] = Ids(user.Groups, g => g.GroupId);
                foreach (var group in _tables[typeof(Group)].Entries.Select(e => e.Entity).OfType<Group>())
                    _memberships[group] = Ids(group.Users, u => u.UserId);
            }

            Wire();
        }

        /// <summary>
        /// Finds the UserGroup rows to insert and delete: the changes made to the tracked Groups and
        /// Users lists, and every link of a deleted user or group.
        /// </summary>
        private void CompareMemberships(out HashSet<Tuple<Guid, Guid>> added, out HashSet<Tuple<Guid, Guid>> removed)
        {
            added = new HashSet<Tuple<Guid, Guid>>();
            removed = new HashSet<Tuple<Guid, Guid>>();

            foreach (var entry in _tables[typeof(User)].Entries)
            {
                var user = (User) entry.Entity;
                HashSet<Guid> before;
                if (entry.State == EntryState.Deleted)
                    removed.UnionWith((_links ?? Enumerable.Empty<Tuple<Guid, Guid>>()).Where(l => l.Item1 == (Guid) entry.Original[0]));
                else if (_memberships.TryGetValue(user, out before))
                {
                    var now = Ids(user.Groups, g => g.GroupId);
                    added.UnionWith(now.Except(before).Select(g => Tuple.Create(user.UserId, g)));
                    removed.UnionWith(before.Except(now).Select(g => Tuple.Create(user.UserId, g)));
                }
            }

            foreach (var entry in _tables[typeof(Group)].Entries)
            {
                var group = (Group) entry.Entity;
                HashSet<Guid> before;
                if (entry.State == EntryState.Deleted)
                    removed.UnionWith((_links ?? Enumerable.Empty<Tuple<Guid, Guid>>()).Where(l => l.Item2 == (Guid) entry.Original[0]));
                else if (_memberships.TryGetValue(group, out before))
                {
                    var now = Ids(group.Users, u => u.UserId);
                    added.UnionWith(now.Except(before).Select(u => Tuple.Create(u, group.GroupId)));
                    removed.UnionWith(before.Except(now).Select(u => Tuple.Create(u, group.GroupId)));
                }
            }

            added.ExceptWith(removed);
            if (_links != null)
            {
                added.ExceptWith(_links);
                removed.IntersectWith(_links);
            }
        }

        private static HashSet<Guid> Ids<T>(IEnumerable<T> items, Func<T, Guid> id)
        {
            return new HashSet<Guid>((items ?? Enumerable.Empty<T>()).Where(i => i != null).Select(id));
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Fills the navigation properties of the tracked objects from their keys, for every
        /// relation whose two tables have been read, and the Groups and Users lists of the users
        /// and groups not filled yet (lists already filled may hold unsaved changes).
        /// </summary>
        private void Wire()
        {
            foreach (var relation in Relation.All)
            {
                var owners = _tables[relation.Owner];
                var targets = _tables[relation.Target];
                if (!owners.IsLoaded || !targets.IsLoaded)
                    continue;

                if (relation.IsCollection)
                {
                    var lookup = targets.Live().ToLookup(t => relation.ForeignKey.GetValue(t, null));
                    foreach (var owner in owners.Live())
                        SetList(owner, relation.Property, lookup[owners.Map.Columns[0].GetValue(owner, null)].ToList());
                }
                else
                {
                    var byKey = targets.Live().GroupBy(t => targets.Map.Columns[0].GetValue(t, null)).ToDictionary(g => g.Key, g => g.First());
                    foreach (var owner in owners.Live())
                    {
                        object target;
                        var key = relation.ForeignKey.GetValue(owner, null);
                        relation.Property.SetValue(owner, key != null && byKey.TryGetValue(key, out target) ? target : null, null);
                    }
                }
            }

            var users = _tables[typeof(User)];
            var groups = _tables[typeof(Group)];
            if (_links == null || !users.IsLoaded || !groups.IsLoaded)
                return;

            // Lists already filled are left alone: they may hold changes not saved yet.
            var userList = users.Live().Cast<User>().ToList();
            var groupList = groups.Live().Cast<Group>().ToList();
            foreach (var user in userList.Where(u => !_memberships.ContainsKey(u)))
            {
                SetList(user, UserGroups, groupList.Where(g => _links.Contains(Tuple.Create(user.UserId, g.GroupId))).ToList<object>());
                _memberships[user] = Ids(user.Groups, g => g.GroupId);
            }
            foreach (var group in groupList.Where(g => !_memberships.ContainsKey(g)))
            {
                SetList(group, GroupUsers, userList.Where(u => _links.Contains(Tuple.Create(u.UserId, group.GroupId))).ToList<object>());
                _memberships[group] = Ids(group.Users, u => u.UserId);
            }
        }

        /// <summary>
        /// Makes a list property hold the items, changing the list in place when it exists.
        /// </summary>
        private static void SetList(object owner, PropertyInfo property, IList<object> items)
        {
            var list = (IList) property.GetValue(owner, null);
            if (list == null)
            {
                list = (IList) Activator.CreateInstance(property.PropertyType);
                property.SetValue(owner, list, null);
            }
            else if (list.Count == items.Count && items.Select((item, i) => ReferenceEquals(list[i], item)).All(same => same))
                return;

            list.Clear();
            foreach (var item in items)
                list.Add(item);
        }

        #endregion

        #region Nested types

        private enum EntryState
        {
            Added,
            Stored,
            Deleted
        }

        /// <summary>
        /// One tracked object, with the column values it had when read or last saved.
        /// </summary>
        private sealed class Entry
        {
            public Entry(object entity, EntryState state, object[] original)
            {
                Entity = entity;
                State = state;
                Original = original;
            }

            public object Entity { get; private set; }

            public EntryState State { get; set; }

            public object[] Original { get; set; }
        }

        /// <summary>
        /// The tracked objects of one table: in order, by object and, once stored, by key.
        /// </summary>
        private sealed class Table
        {
            public Table(TableMap map)
            {
                Map = map;
                Entries = new List<Entry>();
                ByEntity = new Dictionary<object, Entry>();
                ByKey = new Dictionary<string, Entry>();
            }

            public TableMap Map { get; private set; }

            public bool IsLoaded { get; set; }

            public List<Entry> Entries { get; private set; }

            public Dictionary<object, Entry> ByEntity { get; private set; }

            public Dictionary<string, Entry> ByKey { get; private set; }

            public void Attach(Entry entry, string key)
            {
                Entries.Add(entry);
                ByEntity[entry.Entity] = entry;
                if (key != null)
                    ByKey[key] = entry;
            }

            public void Detach(Entry entry)
            {
                Entries.Remove(entry);
                ByEntity.Remove(entry.Entity);
                if (entry.Original != null)
                    ByKey.Remove(Map.KeyOf(entry.Original));
            }

            public void Rekey()
            {
                ByKey.Clear();
                foreach (var entry in Entries.Where(e => e.State != EntryState.Added))
                    ByKey[Map.KeyOf(entry.Original)] = entry;
            }

            public IEnumerable<object> Live()
            {
                return Entries.Where(e => e.State != EntryState.Deleted).Select(e => e.Entity);
            }
        }

        /// <summary>
        /// One SQL statement and the values of its @names.
        /// </summary>
        private sealed class Statement
        {
            /// <summary>
            /// Creates a statement whose values are bound to @p0, @p1, ... in order.
            /// </summary>
            public Statement(string sql, params object[] values)
            {
                Sql = sql;
                Arguments = new List<KeyValuePair<string, object>>();
                for (var i = 0; i < values.Length; i++)
                    Bind("@p" + i, values[i]);
            }

            public string Sql { get; private set; }

            public List<KeyValuePair<string, object>> Arguments { get; private set; }

            public Statement Bind(string name, object value)
            {
                Arguments.Add(new KeyValuePair<string, object>(name, value));
                return this;
            }

            /// <summary>
            /// Binds the key values of a row to @k0, @k1, ..., as <see cref="TableMap.KeyCondition"/> names them.
            /// </summary>
            public Statement BindKey(TableMap map, object[] values)
            {
                for (var i = 0; i < map.KeyCount; i++)
                    Bind("@k" + i, values[i]);
                return this;
            }
        }

        #endregion
    }
}
