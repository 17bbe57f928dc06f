using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using EvroNo.Common.Model;

namespace EvroNo.Data.EF
{
    /// <summary>
    /// How one model class is stored: a table named as the class, whose columns are named as the
    /// model properties they hold, the key columns first.
    /// </summary>
    internal sealed class TableMap
    {
        /// <summary>
        /// Every stored model, parents before the children that hold their keys: inserts run in
        /// this order and deletes in the reverse one.
        /// </summary>
        public static readonly TableMap[] All =
        {
            new TableMap(typeof(User), 1, "UserId", "LoginId", "LoginPasswordHash", "IsActive", "FirstNames", "LastName",
                "DocumentColumns", "EnableAutomaticLogin", "MinimizeToSystemTray", "MinimizeOnOpen", "AnimateScreenChanges", "PdfPrinter"),
            new TableMap(typeof(Group), 1, "GroupId", "GroupName"),
            new TableMap(typeof(Cabinet), 1, "CabinetId", "CabinetName", "CanSearch", "CanAddDocuments", "RootPath", "MaximumSize",
                "ConditionValueA", "ConditionOperator", "ConditionValueB", "SubPathPattern"),
            new TableMap(typeof(MetadataField), 1, "MetadataFieldId", "MetadataFieldName", "IsActive", "FieldType", "EmptyValue",
                "RestrictToChoices", "ParentMetadataFieldId", "MultipleChoice", "DecimalPlaces", "Minimum", "Maximum", "DefaultValue",
                "MaximumLength", "IsRequired"),
            new TableMap(typeof(Document), 1, "DocumentId", "OwnerId", "Title", "Size", "SizeOnDisk", "ClientName", "OriginalFileName",
                "DateCreated", "DateModified", "DateAccessed", "DateUploaded", "CabinetId", "CabinetSubPath", "ServerFileName"),
            new TableMap(typeof(Session), 1, "SessionId", "UserId", "SessionStart", "LastActivity", "IsUploading", "IsDownloading",
                "DataSetChanges"),
            new TableMap(typeof(Task), 1, "TaskId", "TaskType", "TaskDescription", "InitiatorId", "ObjectId", "DateStarted",
                "DateFinished", "PercentageComplete", "Outcome", "OutcomeDescription", "TotalItems", "ItemsProcessed",
                "IsProgressIndeterminate"),
            new TableMap(typeof(Sequence), 1, "SequenceId", "SequenceNumber"),
            new TableMap(typeof(CabinetStatistic), 1, "CabinetStatisticId", "CabinetId", "MaximumSize", "DocumentCount", "CurrentSize",
                "PercentageFull", "DateCalculated", "PhysicalSpaceRemaining"),
            new TableMap(typeof(MetadataFieldChoice), 2, "MetadataFieldId", "Sequence", "Choice"),
            new TableMap(typeof(DocumentMetadata), 1, "DocumentMetadataId", "DocumentId", "MetadataFieldId", "StringValue",
                "IntegerValue", "DateTimeValue", "BooleanValue", "FloatValue"),
            new TableMap(typeof(DocumentPermission), 3, "DocumentId", "UserId", "GroupId", "Read", "Write", "Delete")
        };

        private TableMap(Type type, int keyCount, params string[] columns)
        {
            Type = type;
            KeyCount = keyCount;
            Columns = columns.Select(c => type.GetProperty(c)).ToArray();
        }

        /// <summary>
        /// Gets the model class.
        /// </summary>
        public Type Type { get; private set; }

        /// <summary>
        /// Gets the table name: the class name.
        /// </summary>
        public string Name
        {
            get { return Type.Name; }
        }

        /// <summary>
        /// Gets the columns, as the properties they hold; the first <see cref="KeyCount"/> are the key.
        /// </summary>
        public PropertyInfo[] Columns { get; private set; }

        /// <summary>
        /// Gets the number of key columns.
        /// </summary>
        public int KeyCount { get; private set; }

        /// <summary>
        /// Gets the map of a model class.
        /// </summary>
        public static TableMap For(Type type)
        {
            var map = All.FirstOrDefault(m => m.Type == type);
            if (map == null)
                throw new ArgumentException(string.Format("{0} is not a stored model.", type.Name));
            return map;
        }

        /// <summary>
        /// Gets the column values of an object, in column order.
        /// </summary>
        public object[] ValuesOf(object entity)
        {
            return Columns.Select(c => c.GetValue(entity, null)).ToArray();
        }

        /// <summary>
        /// Creates an object holding the column values read from a row.
        /// </summary>
        public object Create(object[] values)
        {
            var entity = Activator.CreateInstance(Type);
            for (var i = 0; i < Columns.Length; i++)
                Columns[i].SetValue(entity, values[i], null);
            return entity;
        }

        /// <summary>
        /// Gets the identity of a row from its column values (only the key columns are read).
        /// </summary>
        public string KeyOf(object[] values)
        {
            return string.Join("|", values.Take(KeyCount).Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).ToArray());
        }

        /// <summary>
        /// Gets the SELECT that reads the whole table.
        /// </summary>
        public string SelectSql()
        {
            return string.Format("SELECT {0} FROM [{1}] ORDER BY {2}",
                string.Join(", ", Columns.Select(c => "[" + c.Name + "]").ToArray()), Name,
                string.Join(", ", Columns.Take(KeyCount).Select(c => "[" + c.Name + "]").ToArray()));
        }

        /// <summary>
        /// Gets the WHERE clause that picks a row by its key, its values bound to @k0, @k1, ...
        /// </summary>
        public string KeyCondition()
        {
            return string.Join(" AND ", Columns.Take(KeyCount).Select((c, i) => string.Format("[{0}] = @k{1}", c.Name, i)).ToArray());
        }

        /// <summary>
        /// Converts a value the provider read from a column to the type of the property holding it:
        /// DBNull becomes null (or the default of a value type), and Guid, DateTime and number values
        /// given in another form are converted.
        /// </summary>
        public static object FromColumn(object value, Type propertyType)
        {
            var type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (value == null || value is DBNull)
                return type == propertyType && type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(Guid))
                return value is byte[] ? new Guid((byte[]) value) : new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
            if (type == typeof(DateTime) && value is string)
                return DateTime.Parse((string) value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A navigation property filled from a key: a reference to the object a foreign key names, or
    /// the list of the objects whose foreign key names the owner. User.Groups and Group.Users go
    /// through the UserGroup link table instead and are handled by the unit of work itself.
    /// </summary>
    internal sealed class Relation
    {
        /// <summary>
        /// Every relation. An eager one loads its target table whenever its owner's table is
        /// loaded, because the server reads it straight after loading; the others are filled when
        /// both tables have been loaded, or when asked for by GetAll(path) or LoadProperty.
        /// </summary>
        public static readonly Relation[] All =
        {
            new Relation(typeof(Session), "User", typeof(User), "UserId", false, true),
            new Relation(typeof(Document), "Owner", typeof(User), "OwnerId", false, true),
            new Relation(typeof(Document), "Cabinet", typeof(Cabinet), "CabinetId", false, true),
            new Relation(typeof(Document), "Metadata", typeof(DocumentMetadata), "DocumentId", true, true),
            new Relation(typeof(Document), "Permissions", typeof(DocumentPermission), "DocumentId", true, true),
            new Relation(typeof(MetadataField), "Choices", typeof(MetadataFieldChoice), "MetadataFieldId", true, true),
            new Relation(typeof(MetadataField), "Values", typeof(DocumentMetadata), "MetadataFieldId", true, false),
            new Relation(typeof(DocumentMetadata), "Document", typeof(Document), "DocumentId", false, false),
            new Relation(typeof(DocumentMetadata), "MetadataField", typeof(MetadataField), "MetadataFieldId", false, false),
            new Relation(typeof(DocumentPermission), "Document", typeof(Document), "DocumentId", false, false),
            new Relation(typeof(MetadataFieldChoice), "MetadataField", typeof(MetadataField), "MetadataFieldId", false, false),
            new Relation(typeof(Cabinet), "Documents", typeof(Document), "CabinetId", true, false),
            new Relation(typeof(Cabinet), "Statistics", typeof(CabinetStatistic), "CabinetId", true, false),
            new Relation(typeof(User), "Documents", typeof(Document), "OwnerId", true, false),
            new Relation(typeof(User), "Sessions", typeof(Session), "UserId", true, false),
            new Relation(typeof(User), "Tasks", typeof(Task), "InitiatorId", true, false)
        };

        private Relation(Type owner, string property, Type target, string foreignKey, bool isCollection, bool isEager)
        {
            Owner = owner;
            Property = owner.GetProperty(property);
            Target = target;
            IsCollection = isCollection;
            IsEager = isEager;
            ForeignKey = (isCollection ? target : owner).GetProperty(foreignKey);
        }

        /// <summary>
        /// Gets the class holding the navigation property.
        /// </summary>
        public Type Owner { get; private set; }

        /// <summary>
        /// Gets the navigation property.
        /// </summary>
        public PropertyInfo Property { get; private set; }

        /// <summary>
        /// Gets the class the property leads to (the element class of a list).
        /// </summary>
        public Type Target { get; private set; }

        /// <summary>
        /// Gets the foreign key: on the owner for a reference, on the target for a list.
        /// </summary>
        public PropertyInfo ForeignKey { get; private set; }

        /// <summary>
        /// Gets a flag indicating if the property is a list.
        /// </summary>
        public bool IsCollection { get; private set; }

        /// <summary>
        /// Gets a flag indicating if loading the owner's table loads the target's table too.
        /// </summary>
        public bool IsEager { get; private set; }

        /// <summary>
        /// Gets the relation of a navigation property, or null.
        /// </summary>
        public static Relation Find(Type owner, string property)
        {
            return All.FirstOrDefault(r => r.Owner == owner && r.Property.Name == property);
        }
    }
}
