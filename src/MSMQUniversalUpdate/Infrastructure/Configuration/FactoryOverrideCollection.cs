using System.Configuration;

namespace Encore.BusinessAreas.Infrastructure.Contracts.Configuration
{
    /// <summary>
    /// Configuration collection of factory overrides
    /// </summary>
    public class FactoryOverrideCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Extends the factory method to create a new element of a factory override
        /// </summary>
        /// <returns>a new element</returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new FactoryOverride();
        }

        /// <summary>
        /// Extends the factory method to get the element key to locate an item in the collection
        /// </summary>
        /// <param name="element">the element to create a key for</param>
        /// <returns>the key of the element - combination of the Factory name and interface type</returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            var configItem = element as FactoryOverride;

            // An override that names a factory gets a key distinct from the global override for
            // the same interface, so both can coexist.
            if ( !string.IsNullOrEmpty(configItem.Factory) )
            {
                // The key has no separator, matching the lookup in BAFactoryBase.CheckOverride,
                // e.g. "Ns.MyFactory" + "Ns.IRepo" gives "Ns.MyFactoryNs.IRepo".
                return configItem.Factory + configItem.Interface;
            }

            return configItem.Interface;
        }

        /// <summary>
        /// Casts the result of the base get 
        /// </summary>
        /// <param name="key">the key of the element, using a key format from GetElementKey</param>
        /// <returns>the factory override type</returns>
        public FactoryOverride this[string key]
        {
            get
            {
                // BaseGet returns null for an unknown key, which CheckOverride uses to detect that
                // no override exists.
                return (FactoryOverride)BaseGet(key);
            }
        }
    }
}
