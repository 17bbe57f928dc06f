/*
 * Value kinds a metadata field can hold; String is 0 and therefore the default.
 */
namespace EvroNo.Common.Model {
    public enum MetadataFieldTypes {
        String,
        Integer,
        DateTime,
        Boolean,
        Float
    }
}
