// Stand-in for the Ninject dependency container: the kernel. It builds objects by constructor
// injection through reflection, using the public constructor with the most parameters that can
// all be supplied.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Ninject.Modules;
using Ninject.Parameters;
using Ninject.Syntax;

namespace Ninject
{
    /// <summary>
    /// A kernel loaded with the given modules. A type with no binding is built as itself when it
    /// is a concrete class.
    /// </summary>
    public class StandardKernel : IKernel
    {
        private readonly List<Binding> _bindings = new List<Binding>();

        /// <summary>
        /// Creates the kernel and loads each module into it.
        /// </summary>
        public StandardKernel(params NinjectModule[] modules)
        {
            foreach (NinjectModule module in modules)
            {
                module.Kernel = this;
                module.Load();
            }
        }

        /// <summary>
        /// Adds a binding for the service type <typeparamref name="T"/>.
        /// </summary>
        public BindingToSyntax<T> Bind<T>()
        {
            var binding = new Binding(typeof(T));
            lock (_bindings)
            {
                _bindings.Add(binding);
            }
            return new BindingToSyntax<T>(binding);
        }

        /// <summary>
        /// Removes every binding for the service type <typeparamref name="T"/>, and with them
        /// any singleton they kept.
        /// </summary>
        public void Unbind<T>()
        {
            lock (_bindings)
            {
                _bindings.RemoveAll(b => b.Service == typeof(T));
            }
        }

        /// <summary>
        /// Returns an instance of <typeparamref name="T"/>. The arguments go to the constructor
        /// of the object built for this request only, not to its dependencies.
        /// </summary>
        public T Get<T>(params ConstructorArgument[] arguments)
        {
            return (T)Resolve(typeof(T), arguments ?? new ConstructorArgument[0]);
        }

        private Binding FindBinding(Type service)
        {
            lock (_bindings)
            {
                List<Binding> found = _bindings.Where(b => b.Service == service).ToList();
                if (found.Count > 1)
                    throw new InvalidOperationException("More than one binding is available for " + service.FullName + ".");
                return found.FirstOrDefault();
            }
        }

        private object Resolve(Type service, IList<ConstructorArgument> arguments)
        {
            Binding binding = FindBinding(service);
            if (binding == null)
            {
                if (!IsSelfBindable(service))
                    throw new InvalidOperationException("No binding is available for " + service.FullName + ", and it is not a concrete class.");
                return Create(service, arguments);
            }

            if (binding.HasConstant)
                return binding.Constant;

            List<ConstructorArgument> all = arguments.Concat(binding.Arguments).ToList();
            if (!binding.IsSingleton)
                return Create(binding.Implementation, all);

            lock (binding)
            {
                if (!binding.HasInstance)
                {
                    binding.Instance = Create(binding.Implementation, all);
                    binding.HasInstance = true;
                }
                return binding.Instance;
            }
        }

        private object Create(Type type, IList<ConstructorArgument> arguments)
        {
            ConstructorInfo constructor = ChooseConstructor(type, arguments, new HashSet<Type>());
            if (constructor == null)
                throw new InvalidOperationException("No public constructor of " + type.FullName + " can be supplied with all its parameters.");

            object[] values = constructor.GetParameters()
                .Select(p =>
                {
                    ConstructorArgument argument = FindArgument(arguments, p.Name);
                    return argument != null ? argument.Value : Resolve(p.ParameterType, new ConstructorArgument[0]);
                })
                .ToArray();

            try
            {
                return constructor.Invoke(values);
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                // Callers see the constructor's own exception, as if it had been called directly.
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// The public constructor with the most parameters that can all be supplied, or null.
        /// <paramref name="building"/> holds the types being checked further up, so a cycle
        /// counts as unresolvable.
        /// </summary>
        private ConstructorInfo ChooseConstructor(Type type, IList<ConstructorArgument> arguments, HashSet<Type> building)
        {
            if (!building.Add(type))
                return null;
            try
            {
                return type.GetConstructors()
                    .OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault(c => c.GetParameters().All(p =>
                        FindArgument(arguments, p.Name) != null || CanResolve(p.ParameterType, building)));
            }
            finally
            {
                building.Remove(type);
            }
        }

        private bool CanResolve(Type service, HashSet<Type> building)
        {
            Binding binding = FindBinding(service);
            if (binding == null)
                return IsSelfBindable(service) && ChooseConstructor(service, new ConstructorArgument[0], building) != null;
            if (binding.HasConstant || binding.HasInstance)
                return true;
            return ChooseConstructor(binding.Implementation, binding.Arguments, building) != null;
        }

        private static ConstructorArgument FindArgument(IList<ConstructorArgument> arguments, string name)
        {
            return arguments.FirstOrDefault(a => a.Name == name);
        }

        private static bool IsSelfBindable(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsArray && !type.ContainsGenericParameters
                && type != typeof(string);
        }
    }
}
