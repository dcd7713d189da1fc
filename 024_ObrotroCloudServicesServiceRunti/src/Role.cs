using System;
using System.Linq;

namespace Obrotro.CloudServices.ServiceRuntime
{
    /// <summary>
    /// Provide Role information from <see cref="IServiceRole"/> singleton instance
    /// </summary>
    public sealed class Role
    {
        private static readonly object _constructLock = new object();
        /// <summary>
        /// Volatile so the unlocked first null check in Instance never sees a partly constructed
        /// Role.
        /// </summary>
        private static volatile Role _roleInstance;
        private Type _serviceRoleResolverType;
        private IServiceRole _resolver;

        /// <summary>
        /// Role provider singleton instance
        /// </summary>
        public static Role Instance
        {
            get
            {
                if (_roleInstance == null)
                {
                    lock (_constructLock)
                    {
                        // Checked again under the lock so that two threads racing past the outer
                        // check create only one Role.
                        if (_roleInstance == null)
                        {
                            _roleInstance = new Role();
                        }
                    }
                }
                return _roleInstance;
            }
        }

        /// <summary>
        /// Role provider type
        /// </summary>
        public Type ServiceRoleResolverType
        {
            get { return _serviceRoleResolverType; }
            set
            {
                // Null is accepted and clears the type. Any other type must list IServiceRole
                // among its interfaces.
                if (value != null && !value.GetInterfaces().Contains(typeof(IServiceRole)))
                {
                    throw new ArgumentException("Type doesn't implements IServiceRole");
                }
                _serviceRoleResolverType = value;
            }
        }

        /// <summary>
        /// Provide Deployment Id in the Cloud Services deployment
        /// Null if Service Role Resolver Type is unset.
        /// </summary>
        public string DeploymentId
        {
            get
            {
                // Reading Resolver creates and caches the resolver on first use. Null means no
                // resolver type has been set.
                if (Resolver == null) return null;
                return _resolver.DeploymentId();
            }
        }

        /// <summary>
        /// Provide Role Id in the Cloud Services deployment
        /// Null if Service Role Resolver Type is unset.
        /// </summary>
        public string RoleId
        {
            get
            {
                if (Resolver == null) return null;
                return _resolver.RoleId();
            }
        }

        /// <summary>
        /// Provide Role name in the Cloud Services deployment
        /// Null if Service Role Resolver Type is unset.
        /// </summary>
        public string RoleName
        {
            get
            {
                if (Resolver == null) return null;
                return _resolver.RoleName();
            }
        }

        /// <summary>
        /// Provide state of the Environment: Exists, or not.
        /// Also return false if Service Role Resolver Type is unset.
        /// </summary>
        public bool EnvironmentExists
        {
            get
            {
                if (Resolver == null) return false;
                return _resolver.EnvironmentExists();
            }
        }
        private IServiceRole Resolver
        {
            // Once a resolver is created it is reused, so changing ServiceRoleResolverType
            // afterwards does not replace it.
            get { return _resolver ?? InitServiceRoleResolver(); }
        }

        private IServiceRole InitServiceRoleResolver()
        {
            if (ServiceRoleResolverType == null) return null;
            // This needs a public parameterless constructor. The "as" cast yields null rather than
            // throwing if the instance is not an IServiceRole.
            _resolver = Activator.CreateInstance(ServiceRoleResolverType) as IServiceRole;
            return _resolver;
        }
    }
}
