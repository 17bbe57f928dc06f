// Stand-in for the Ninject dependency container: one binding of a service type, as the fluent
// syntax fills it in.
using System;
using System.Collections.Generic;
using Ninject.Parameters;

namespace Ninject
{
    /// <summary>
    /// What the kernel hands out for one service type.
    /// </summary>
    internal sealed class Binding
    {
        public Binding(Type service)
        {
            Service = service;
            Implementation = service;
            Arguments = new List<ConstructorArgument>();
        }

        /// <summary>
        /// The type asked for.
        /// </summary>
        public Type Service { get; }

        /// <summary>
        /// The class built for the service (the service itself until To is called).
        /// </summary>
        public Type Implementation { get; set; }

        /// <summary>
        /// True when the binding hands out <see cref="Constant"/>.
        /// </summary>
        public bool HasConstant { get; set; }

        /// <summary>
        /// The object given to ToConstant.
        /// </summary>
        public object Constant { get; set; }

        /// <summary>
        /// True when one instance is built and kept for the kernel.
        /// </summary>
        public bool IsSingleton { get; set; }

        /// <summary>
        /// The name given to Named, or null.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Arguments given to WithConstructorArgument.
        /// </summary>
        public List<ConstructorArgument> Arguments { get; }

        /// <summary>
        /// True once the singleton instance has been built.
        /// </summary>
        public bool HasInstance { get; set; }

        /// <summary>
        /// The singleton instance.
        /// </summary>
        public object Instance { get; set; }
    }
}
