// Stand-in for the Ninject dependency container: a module whose Load adds bindings to the
// kernel it is loaded into.
using Ninject.Syntax;

namespace Ninject.Modules
{
    /// <summary>
    /// A set of bindings, added to a kernel by <see cref="Load"/>.
    /// </summary>
    public abstract class NinjectModule
    {
        /// <summary>
        /// The kernel the module is being loaded into.
        /// </summary>
        internal IKernel Kernel { get; set; }

        /// <summary>
        /// Adds the module's bindings.
        /// </summary>
        public abstract void Load();

        /// <summary>
        /// Adds a binding for <typeparamref name="T"/> to the kernel.
        /// </summary>
        protected BindingToSyntax<T> Bind<T>()
        {
            return Kernel.Bind<T>();
        }
    }
}
