// Stand-in for the Ninject dependency container: scope, name and constructor arguments of a
// binding.
namespace Ninject.Syntax
{
    /// <summary>
    /// Sets the options of a binding; each call returns the same syntax for chaining.
    /// </summary>
    public class BindingOptionsSyntax<T>
    {
        private readonly Binding _binding;

        internal BindingOptionsSyntax(Binding binding)
        {
            _binding = binding;
        }

        /// <summary>
        /// Builds one instance and hands it out to every request on this kernel.
        /// </summary>
        public BindingOptionsSyntax<T> InSingletonScope()
        {
            _binding.IsSingleton = true;
            return this;
        }

        /// <summary>
        /// Gives the binding a name.
        /// </summary>
        public BindingOptionsSyntax<T> Named(string name)
        {
            _binding.Name = name;
            return this;
        }

        /// <summary>
        /// Passes <paramref name="value"/> to the constructor parameter called
        /// <paramref name="name"/> whenever this binding builds an object.
        /// </summary>
        public BindingOptionsSyntax<T> WithConstructorArgument(string name, object value)
        {
            _binding.Arguments.Add(new Parameters.ConstructorArgument(name, value));
            return this;
        }
    }
}
