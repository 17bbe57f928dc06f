// Stand-in for the Ninject dependency container: a value for a constructor parameter, matched
// by the parameter's name.
namespace Ninject.Parameters
{
    /// <summary>
    /// Supplies the value of the constructor parameter with the given name.
    /// </summary>
    public class ConstructorArgument
    {
        /// <summary>
        /// Creates an argument for the parameter <paramref name="name"/>.
        /// </summary>
        public ConstructorArgument(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// The constructor parameter's name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The value passed for it.
        /// </summary>
        public object Value { get; }
    }
}
