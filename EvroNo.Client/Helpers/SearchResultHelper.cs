/*
 * Builds a runtime row type for search results and fills instances of it from result rows.
 * CreateSearchResultRowType emits a public subclass of SearchResultRowBase into a new in-memory
 * dynamic assembly, with one field-backed property for each displayable column, typed by column
 * name or by the matching metadata field's type. CreateSearchResultRowInstance copies the fixed
 * leading values into base members and assigns the remaining values to properties by position, so
 * property order and value order in each result have to line up. A caller-owned dictionary caches
 * file-type icons by extension across rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Windows.Media.Imaging;
using EvroNo.Client.General;
using EvroNo.Common;
using EvroNo.Common.Model;

namespace EvroNo.Client.Helpers
{
    using Constants = EvroNo.Common.Constants;

    public class SearchResultHelper
    {
        public static Type CreateSearchResultRowType(IEnumerable<MetadataField> metadataFields, string documentColumns)
        {
            // Null metadata yields no type rather than an exception.
            if (metadataFields == null) return null;

            // The column string decides which columns become properties, and in what order.
            List<GridColumn> columns = Helper.GetColumnsFromString(documentColumns);

            AssemblyName assemblyName = new AssemblyName { Name = EvroNo.Client.Constants.SearchResultRowAssemblyName };
            // AssemblyBuilderAccess.Run keeps the assembly in memory only; each call defines a new
            // assembly, so the type is rebuilt on every call rather than reused.
            AssemblyBuilder assemblyBuilder = Thread.GetDomain().DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
            ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule(EvroNo.Client.Constants.SearchResultRowModuleName);
            TypeBuilder typeBuilder = moduleBuilder.DefineType(EvroNo.Client.Constants.SearchResultRowTypeName, TypeAttributes.Public);
            // The base class holds the fixed members that the instance method assigns directly.
            typeBuilder.SetParent(typeof(SearchResultRowBase));

            foreach (GridColumn resultColumn in columns)
            {
                switch (resultColumn.Name)
                {
                    case Constants.ColumnNameSizeOnDisk: // Size on disk is a special fixed column
                        CreateProperty(typeBuilder, resultColumn.Name, typeof(long)); 
                        break;
                    // Date columns and the size column keep their names as given, unlike the text
                    // and tag columns, which go through RemoveWhitespace.
                    case Constants.ColumnNameDateAccessed:
                    case Constants.ColumnNameDateCreated:
                    case Constants.ColumnNameDateUploaded:
                        CreateProperty(typeBuilder, resultColumn.Name, typeof(DateTime)); 
                        break;
                    case Constants.ColumnNameTitle:
                    case Constants.ColumnNameOwnerName:
                    case Constants.ColumnNameCabinetName:
                    case Constants.ColumnNameCabinetSubPath:
                        // Whitespace is stripped so a multi-word column name becomes one property
                        // name, e.g. "Due Date" becomes DueDate.
                        CreateProperty(typeBuilder, Helper.RemoveWhitespace(resultColumn.Name), typeof(string)); 
                        break;
                    case Constants.ColumnNameDocumentId:
                    case Constants.ColumnNameServerFilename:
                    case Constants.ColumnNameOriginalFilename:
                    case Constants.ColumnNameDateModified:
                        // ignore, fixed columns
                        break;
                    default:
                        string resultColumnName = resultColumn.Name;
                        // Tag columns are matched to metadata fields by exact name; if names
                        // repeat, the first match wins.
                        MetadataField tagDisplayField = metadataFields.FirstOrDefault(m => m.MetadataFieldName == resultColumnName);
                        if (tagDisplayField == null) continue; // tag exists on document but not for user

                        // Tag properties are nullable so a document without the tag can hold null;
                        // field types other than integer, float, date or boolean fall back to
                        // string.
                        switch (tagDisplayField.FieldTypeEnum)
                        {
                            case MetadataFieldTypes.Integer:
                                CreateProperty(typeBuilder, Helper.RemoveWhitespace(resultColumn.Name), typeof(long?)); 
                                break;
                            case MetadataFieldTypes.Float:
                                CreateProperty(typeBuilder, Helper.RemoveWhitespace(resultColumn.Name), typeof(double?)); 
                                break;
                            case MetadataFieldTypes.DateTime:
                                CreateProperty(typeBuilder, Helper.RemoveWhitespace(resultColumn.Name), typeof(DateTime?)); 
                                break;
                            case MetadataFieldTypes.Boolean:
                                CreateProperty(typeBuilder, Helper.RemoveWhitespace(resultColumn.Name), typeof(bool?)); 
                                break;
                            default:
                                CreateProperty(typeBuilder, Helper.RemoveWhitespace(resultColumn.Name), typeof(string)); 
                                break;
                        }

                        break;
                }
            }

            // CreateType finalizes the builder, and no members can be added to it afterwards.
            return typeBuilder.CreateType();
        }



        /// <summary>
        /// Emits a private backing field named with a leading underscore, plus getter and setter IL
        /// that only load or store that field.
        /// </summary>
        private static void CreateProperty(TypeBuilder typeBuilder, string propertyName, Type propertyType)
        {
            FieldBuilder fieldBuilder = typeBuilder.DefineField("_" + propertyName, propertyType, FieldAttributes.Private);
            PropertyBuilder propertyBuilder = typeBuilder.DefineProperty(propertyName, PropertyAttributes.None, propertyType, new[] { propertyType });

            MethodBuilder getter = typeBuilder.DefineMethod("get_value", MethodAttributes.Public | MethodAttributes.HideBySig, propertyType, Type.EmptyTypes);
            ILGenerator getIL = getter.GetILGenerator();
            // ldarg.0 pushes this, ldfld reads the backing field, and ret returns it.
            getIL.Emit(OpCodes.Ldarg_0);
            getIL.Emit(OpCodes.Ldfld, fieldBuilder);
            getIL.Emit(OpCodes.Ret);
            MethodBuilder setter = typeBuilder.DefineMethod("set_value", MethodAttributes.Public | MethodAttributes.HideBySig, null, new[] { propertyType });
            ILGenerator setIL = setter.GetILGenerator();
            // ldarg.0 is this and ldarg.1 is the incoming value; stfld stores that value in the
            // field.
            setIL.Emit(OpCodes.Ldarg_0);
            setIL.Emit(OpCodes.Ldarg_1);
            setIL.Emit(OpCodes.Stfld, fieldBuilder);
            setIL.Emit(OpCodes.Ret);
            // Attaching the accessors makes the property readable and writable through reflection,
            // which the SetValue calls in the instance method rely on.
            propertyBuilder.SetGetMethod(getter);
            propertyBuilder.SetSetMethod(setter);
        }

        /// <summary>
        /// Returns null on any failure, such as a column-count mismatch, a value whose runtime type
        /// differs from a cast or property type, or an icon lookup error, so callers must check the
        /// result.
        /// </summary>
        public static SearchResultRowBase CreateSearchResultRowInstance(Type searchResultRowType, Dictionary<string, BitmapSource> fileTypeImages, SearchResultRow result)
        {
            try
            {
                // Activator needs a public parameterless constructor, which TypeBuilder adds by
                // default when no constructor is defined.
                SearchResultRowBase row = (SearchResultRowBase)Activator.CreateInstance(searchResultRowType);
                PropertyInfo[] properties = searchResultRowType.GetProperties();

                // Validate that the RowType class has the correct number of columns
                if (properties.Length != result.Values.Length + 2)
                {
                    // This throw is caught below and becomes a null return.
                    throw new InvalidOperationException("SearchResultRow class does not have the correct number of columns");
                }

                // Copy the fixed number of search result columns from the result into the current row
                row.DocumentId = (Guid)result.Values[Constants.ColumnIndexDocumentId];
                row.ServerFilename = (string)result.Values[Constants.ColumnIndexServerFilename];
                row.OriginalFilename = (string)result.Values[Constants.ColumnIndexOriginalFilename];
                row.DateModified = (DateTime)result.Values[Constants.ColumnIndexDateModified];
                row.IsOwner = (bool)result.Values[Constants.ColumnIndexIsOwner];
                // Each fixed slot is unboxed with an exact cast, so an int in the size slot would
                // throw and the row would come back null.
                row.Size = (long)result.Values[Constants.ColumnIndexSize];
                row.Flags = (DocumentFlags)result.Values[Constants.ColumnIndexFlags];

                // Cache the document icons for each extension
                string fileExtension = row.FileExtension;

                // The extension is the cache key, so each icon is extracted once for as long as
                // the caller keeps the dictionary, and this method adds to that dictionary.
                if (!fileTypeImages.ContainsKey(fileExtension))
                {
                    fileTypeImages.Add(fileExtension, GraphicsHelper.ConvertIconToBitmapSource(IconExtractor.GetIcon(fileExtension, false)));
                }

                row.FileTypeImage = fileTypeImages[fileExtension];

                // Copy the tag columns into the current row
                for (int columnIterator = Constants.FixedDocumentColumns; columnIterator < result.Values.Length; columnIterator++)
                {
                    // Values after the fixed block map to properties in order: with
                    // FixedDocumentColumns = F, value F goes to properties[0], F+1 to
                    // properties[1], and so on.
                    properties[columnIterator - Constants.FixedDocumentColumns].SetValue(row, result.Values[columnIterator], null);
                }

                return row;
            }
            catch (Exception)
            {
                return null;
            }            
        }
    }
}
