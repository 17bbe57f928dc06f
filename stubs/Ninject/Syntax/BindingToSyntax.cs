// Stand-in for the Ninject dependency container: the first step of Bind<T>(), naming what is
// handed out.
namespace Ninject.Syntax
{
    /// <summary>
    /// Chooses what a new binding hands out.
    /// </summary>
    public class BindingToSyntax<T>
    {
        private readonly Binding _binding;

        internal BindingToSyntax(Binding binding)
        {
            _binding = binding;
        }

        /// <summary>
        /// Builds <typeparamref name="TImplementation"/> for the service.
        /// </summary>
        public BindingOptionsSyntax<T> To<TImplementation>() where TImplementation : T
        {
            _binding.Implementation = typeof(TImplementation);
            return new BindingOptionsSyntax<T>(_binding);
        }

        /// <summary>
        /// Hands out <paramref name="value"/> itself for the service.
        /// </summary>
        public BindingOptionsSyntax<T> ToConstant(T value)
        {
            _binding.HasConstant = true;
            _binding.Constant = value;
            return new BindingOptionsSyntax<T>(_binding);
        }
    }
}
