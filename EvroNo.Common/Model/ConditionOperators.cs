/*
 * Comparison operators for conditions; declaration order fixes their values, with Equal as 0.
 */
namespace EvroNo.Common.Model {
    public enum ConditionOperators {
        Equal,
        NotEqual,
        GreaterThan,
        LessThan,
        GreaterThanOrEqual,
        LessThanOrEqual,
        Contains,
        In
    }
}
