using System.Configuration;

namespace Encore.BusinessAreas.Infrastructure.Contracts.Configuration
{
    /// <summary>
    /// Configuration collection entry for factory overrides
    /// </summary>
    public class FactoryOverride : ConfigurationElement
    {
        /// <summary>
        /// The name of the interface type to register (Key, mandatory)
        /// </summary>
        [ConfigurationProperty("interface", IsRequired = true, IsKey = true)]
        public string Interface
        {
            get
            {
                // Must be the full type name of the interface, because lookups build their keys
                // from Type.FullName.
                return this["interface"].ToString();
            }

            set
            {
                this["interface"] = value;
            }
        }

        /// <summary>
        /// The name of the implementation class to register against the interface (mandatory)
        /// </summary>
        [ConfigurationProperty("class", IsRequired = true)]
        public string Class
        {
            get
            {
                // Passed to Assembly.GetType, so it needs the namespace-qualified class name.
                return this["class"].ToString();
            }

            set
            {
                this["class"] = value;
            }
        }

        /// <summary>
        /// The name of the assembly to load the type from (mandatory)
        /// </summary>
        [ConfigurationProperty("assembly", IsRequired = true)]
        public string Assembly
        {
            get
            {
                // Passed to Assembly.Load as the assembly name.
                return this["assembly"].ToString();
            }

            set
            {
                this["assembly"] = value;
            }
        }

        /// <summary>
        /// The name of the factory type if this override is to be applied selectively
        /// </summary>
        [ConfigurationProperty("factory", IsRequired = false)]
        public string Factory
        {
            get
            {
                // When set, must be the full type name of the factory class so that the combined
                // key matches the factory's lookup.
                return this["factory"].ToString();
            }

            set
            {
                this["factory"] = value;
            }
        }
    }
}
