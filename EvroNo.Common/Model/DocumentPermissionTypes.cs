/*
 * Read, Write and Delete take the values 0, 1 and 2 in declaration order.
 */
namespace EvroNo.Common.Model {
    public enum DocumentPermissionTypes {
        Read,
        Write,
        Delete
    }
}
