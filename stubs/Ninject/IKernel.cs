// Stand-in for the Ninject dependency container: the kernel interface the EvroNo programs keep
// in their static Kernel fields.
using Ninject.Parameters;
using Ninject.Syntax;

namespace Ninject
{
    /// <summary>
    /// A container that holds bindings and builds the objects asked for.
    /// </summary>
    public interface IKernel
    {
        /// <summary>
        /// Adds a binding for the service type <typeparamref name="T"/>.
        /// </summary>
        BindingToSyntax<T> Bind<T>();

        /// <summary>
        /// Removes every binding for the service type <typeparamref name="T"/>.
        /// </summary>
        void Unbind<T>();

        /// <summary>
        /// Returns an instance of <typeparamref name="T"/>, passing the given arguments to the
        /// constructor of the object built for the request.
        /// </summary>
        T Get<T>(params ConstructorArgument[] arguments);
    }
}
