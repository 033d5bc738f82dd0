using System.Configuration;

namespace Encore.BusinessAreas.Infrastructure.Contracts.Configuration
{
    /// <summary>
    /// The extension of the configuration section - &lt;factoryOverrides&gt;
    /// </summary>
    public class FactoryOverrideSection : ConfigurationSection
    {
        /// <summary>
        /// Gets or sets the default collection of factory overrides
        /// </summary>
        [ConfigurationProperty("overrides", IsDefaultCollection = true)]
        public FactoryOverrideCollection Overrides
        {
            get
            {
                // As the default collection, add entries sit directly under the factoryOverrides
                // element.
                return (FactoryOverrideCollection)this["overrides"];
            }

            set
            {
                this["overrides"] = value;
            }
        }
    }
}
