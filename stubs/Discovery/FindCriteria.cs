// Stand-in for WCF Discovery (System.ServiceModel.Discovery): what a DiscoveryClient looks for,
// the service contract, and how long it waits for answers.
using System.Collections.Generic;
using System.ServiceModel.Description;

namespace System.ServiceModel.Discovery
{
    /// <summary>
    /// The contract to find endpoints for, and how long to wait for them.
    /// </summary>
    public class FindCriteria
    {
        /// <summary>
        /// Looks for endpoints of the given service contract.
        /// </summary>
        public FindCriteria(Type contractType)
        {
            ContractNames = new List<string> { DiscoveryProtocol.ContractName(ContractDescription.GetContract(contractType)) };
            Duration = TimeSpan.FromSeconds(20);
        }

        /// <summary>
        /// How long Find collects answers (20 seconds unless set).
        /// </summary>
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// The contracts looked for, as "{namespace}name".
        /// </summary>
        internal IList<string> ContractNames { get; }
    }
}
